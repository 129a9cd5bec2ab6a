using System.Collections.Generic;
using dIRca.Data.Settings;

namespace dIRca.Data.Services
{
    /// <summary>
    /// The recent connections, oldest first, at most the number given. Every change is stored at
    /// once.
    /// </summary>
    public class LastConnectionService : ILastConnectionService
    {
        private const string FileName = "LastConnections";
        private readonly DatabaseService _databaseService;
        private readonly int _maximum;

        public LastConnectionService(DatabaseService databaseService, int maximum)
        {
            _databaseService = databaseService;
            _maximum = maximum;
            ItemsList = _databaseService.Load<List<LastConnection>>(FileName) ?? new List<LastConnection>();
        }

        public List<LastConnection> ItemsList { get; private set; }

        /// <summary>
        /// Past the maximum the oldest entries are dropped.
        /// </summary>
        public void Add(LastConnection item)
        {
            ItemsList.Add(item);
            while (ItemsList.Count > _maximum)
                ItemsList.RemoveAt(0);
            _databaseService.Save(FileName, ItemsList);
        }

        public void Delete(LastConnection item)
        {
            ItemsList.Remove(item);
            _databaseService.Save(FileName, ItemsList);
        }
    }
}
