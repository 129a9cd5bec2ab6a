/*
 * The recent connections list and its changes; LastConnectionService implements it and stores
 * every change.
 */
using System.Collections.Generic;
using dIRca.Data.Settings;

namespace dIRca.Data.Services
{
    public interface ILastConnectionService
    {
        List<LastConnection> ItemsList { get; }

        void Add(LastConnection item);

        void Delete(LastConnection item);
    }
}
