/*
 * A named network in the client settings; only its name is kept.
 */
namespace dIRca.Data.Settings
{
    public class Network
    {
        public string Name { get; set; }
    }
}
