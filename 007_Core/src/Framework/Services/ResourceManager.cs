/*
 * Loads embedded resources from a named assembly through relative URIs of the form
 * "assembly;component/path". It returns raw streams, frozen bitmaps and single entries from
 * resource dictionaries, and bitmap loading builds on the stream lookup.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Resources;

namespace Core.Framework.Services
{
    [Export(typeof(IResourceManager))]
    public class ResourceManager : IResourceManager
    {

        /// <summary>
        /// Gets the stream.
        /// </summary>
        /// <param name="relativeUri">The relative path.</param>
        /// <param name="assemblyName">Name of the assembly.</param>
        public Stream GetStream(string relativeUri, string assemblyName)
        {
            try
            {
                // For assembly "Core" and path "Images/a.png", the URI is
                // "Core;component/Images/a.png". Any exception, such as one from a missing
                // resource or a malformed path, is caught and turned into null.
                StreamResourceInfo rs = Application.GetResourceStream(new Uri(assemblyName + ";component/" + relativeUri, UriKind.Relative));

                if (rs != null)
                    return rs.Stream;
                return null;
            }
            catch
            {
                return null;
            }
        }

        public BitmapImage GetBitmap(string relativeUri, string assemblyName)
        {
            Stream stream = GetStream(relativeUri, assemblyName);
            if (stream == null)
                return null;

            using (stream)
            {
                var bitmap = new BitmapImage();

                bitmap.BeginInit();
                // OnLoad decodes the whole image during EndInit, which is what lets the using
                // block dispose the stream right after.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();

                // Make sure bitmap is available independent from the stream
                bitmap.Freeze();

                return bitmap;
            }
        }

        /// <summary>
        /// Gets the bitmap.
        /// </summary>
        /// <param name="relativeUri">The relative path.</param>
        public BitmapImage GetBitmap(string relativeUri)
        {
            // The executing assembly is the one that contains ResourceManager, not the caller's
            // assembly.
            return GetBitmap(relativeUri, ExtensionMethods.GetExecutingAssemblyName());
        }

        public object GetResourceDictionaryObject(string relativeDictionaryUri, string assemblyName, string resourceName)
        {
            // Setting Source loads the dictionary at once, so each call parses it again; a key
            // missing from it yields null.
            var dictionary = new ResourceDictionary
            {
                Source =
                    new Uri(assemblyName + ";component/" + relativeDictionaryUri,
                            UriKind.Relative)
            };

            return dictionary[resourceName];
        }
    }
}
