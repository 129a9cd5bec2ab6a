/*
 * Checks that SettingService and LastConnectionService persist through DatabaseService into the
 * application's isolated store. A restart is represented by building a fresh service over a new
 * DatabaseService. The constructor wipes the store's files before each test, and the Store
 * collection stops these tests from running in parallel on that shared store.
 */
using System;
using System.IO.IsolatedStorage;
using dIRca.Data.Services;
using dIRca.Data.Settings;
using Xunit;

namespace dIRca.Tests
{
    /// <summary>
    /// The tests that use the application's store run one at a time.
    /// </summary>
    [CollectionDefinition("Store", DisableParallelization = true)]
    public class StoreCollection
    {
        /// <summary>
        /// GetFileNames with "*" lists only the files at the store's root, so directories are left
        /// in place.
        /// </summary>
        internal static void Clear()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (var file in store.GetFileNames("*"))
                    store.DeleteFile(file);
            }
        }
    }

    [Collection("Store")]
    public class StorageTests
    {
        public StorageTests()
        {
            StoreCollection.Clear();
        }

        [Fact]
        public void SettingsAreKeptAcrossRestartsUntilRestored()
        {
            var settings = new SettingService(new DatabaseService());
            var client = settings.Settings;
            // Settings returns the same object on repeated reads, so the edit made to client is
            // what Save writes.
            Assert.Same(client, settings.Settings);
            client.NickName = "renamed";
            settings.Save(client);

            var restarted = new SettingService(new DatabaseService());
            Assert.Equal("renamed", restarted.Settings.NickName);
            // The first server's host name is expected to still be localhost after the reload.
            Assert.Equal("localhost", restarted.Settings.Servers[0].HostName);

            // RestoreDefault is expected to reset both the in-memory values and the stored ones,
            // which is why the third, separate service must also see the Factory default.
            restarted.RestoreDefault();
            Assert.Equal(Factory.Create().NickName, restarted.Settings.NickName);
            Assert.Equal(Factory.Create().NickName, new SettingService(new DatabaseService()).Settings.NickName);
        }

        [Fact]
        public void RecentConnectionsKeepTheNewest25()
        {
            // With a limit of 25, adding 26 entries drops the oldest: host1 goes and host2 becomes
            // first.
            var connections = new LastConnectionService(new DatabaseService(), 25);
            for (var i = 1; i <= 26; i++)
                connections.Add(new LastConnection { HostName = "host" + i, Port = 6667, Date = DateTime.Now });
            Assert.Equal(25, connections.ItemsList.Count);
            Assert.Equal("host2", connections.ItemsList[0].HostName);

            // After the drop, index 3 is host5 (host2, host3, host4, host5). Deleting it leaves 24
            // entries, with host26 last at index 23.
            connections.Delete(connections.ItemsList[3]);

            var restarted = new LastConnectionService(new DatabaseService(), 25);
            Assert.Equal(24, restarted.ItemsList.Count);
            Assert.DoesNotContain(restarted.ItemsList, c => c.HostName == "host5");
            Assert.Equal("host26", restarted.ItemsList[23].HostName);
        }
    }
}
