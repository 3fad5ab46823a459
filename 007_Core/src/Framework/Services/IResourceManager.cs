/*
 * Loads resources addressed by a relative URI inside an assembly: raw streams, bitmaps, and keyed
 * objects from a resource dictionary. One GetBitmap overload takes no assembly name.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Core.Framework.Services
{
    public interface IResourceManager
    {
        Stream GetStream(string relativeUri, String assemblyName);
        BitmapImage GetBitmap(string relativeUri, String assemblyName);
        BitmapImage GetBitmap(string relativeUri);
        object GetResourceDictionaryObject(string relativeDictionaryUri, string assemblyName, String resourceName);
    }
}
