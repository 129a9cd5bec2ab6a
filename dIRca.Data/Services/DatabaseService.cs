using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;

namespace dIRca.Data.Services
{
    /// <summary>
    /// The app's store: each kept object is an XML file in the application's isolated storage.
    /// </summary>
    public class DatabaseService
    {
        /// <summary>
        /// The object stored under the name, or null while none is.
        /// </summary>
        public T Load<T>(string name) where T : class
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(name + ".xml")) return null;
                using (var stream = store.OpenFile(name + ".xml", FileMode.Open))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
        }

        public void Save<T>(string name, T value)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.CreateFile(name + ".xml"))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
            }
        }
    }
}
