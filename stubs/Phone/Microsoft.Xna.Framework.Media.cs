// Stand-in for the phone's picture library: SavePicture writes the picture into a Pictures folder
// in the working directory.
using System.IO;

namespace Microsoft.Xna.Framework.Media
{
    public class MediaLibrary
    {
        public void SavePicture(string name, Stream source)
        {
            Directory.CreateDirectory("Pictures");
            using (var file = File.Create(Path.Combine("Pictures", name + ".jpg")))
            {
                source.CopyTo(file);
            }
        }
    }
}
