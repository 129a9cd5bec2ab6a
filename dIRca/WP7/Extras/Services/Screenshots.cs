/*
 * Renders a page element into a bitmap, encodes it as JPEG and adds it to the phone's media
 * library under the given name. The element and name are fixed at construction, so each Save call
 * takes a fresh picture of the same element.
 */
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework.Media;

namespace dIRca.WP7.Extras.Services
{
    /// <summary>
    /// Saves a picture of a page's element to the phone's picture library.
    /// </summary>
    public class Screenshots
    {
        private readonly FrameworkElement _element;
        private readonly string _name;

        public Screenshots(FrameworkElement element, string name)
        {
            _element = element;
            _name = name;
        }

        public void Save()
        {
            // A null transform renders the element as it is laid out now.
            var bitmap = new WriteableBitmap(_element, null);
            using (var stream = new MemoryStream())
            {
                // Full pixel size, orientation 0 and quality 85 out of 100.
                bitmap.SaveJpeg(stream, bitmap.PixelWidth, bitmap.PixelHeight, 0, 85);
                // After writing, the position is at the end; rewinding lets the library read the
                // whole JPEG.
                stream.Seek(0, SeekOrigin.Begin);
                new MediaLibrary().SavePicture(_name, stream);
            }
        }
    }
}
