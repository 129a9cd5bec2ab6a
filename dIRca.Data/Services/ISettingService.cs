/*
 * Read, save and reset the client settings; SettingService implements it.
 */
using dIRca.Data.Settings;

namespace dIRca.Data.Services
{
    public interface ISettingService
    {
        Client Settings { get; }

        void Save(Client client);

        void RestoreDefault();
    }
}
