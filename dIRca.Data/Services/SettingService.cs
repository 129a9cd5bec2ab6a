using dIRca.Data.Settings;

namespace dIRca.Data.Services
{
    /// <summary>
    /// Keeps the client settings. Every reader gets the same object, so the main page and the
    /// settings page share one set of settings until RestoreDefault replaces it.
    /// </summary>
    public class SettingService : ISettingService
    {
        private const string FileName = "Settings";
        private readonly DatabaseService _databaseService;
        private Client _settings;

        public SettingService(DatabaseService databaseService)
        {
            _databaseService = databaseService;
        }

        /// <summary>
        /// The stored settings, or the defaults while none are stored.
        /// </summary>
        public Client Settings
        {
            get { return _settings ?? (_settings = _databaseService.Load<Client>(FileName) ?? Factory.Create()); }
        }

        public void Save(Client client)
        {
            _settings = client;
            _databaseService.Save(FileName, client);
        }

        public void RestoreDefault()
        {
            Save(Factory.Create());
        }
    }
}
