using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Ionic.Zip;

namespace Core.Framework.Utility
{
    /// <summary>
    /// Shared static helpers. Every member is static, and the random generator below is shared by
    /// all callers.
    /// </summary>
    public static class Utilits
    {

        /// <summary>
        /// One generator for the whole process, so calls made in quick succession do not start from
        /// the same time-based seed.
        /// </summary>
        private static readonly Random _rng = new Random();
        private const string _chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
      
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        private static BitmapSource loadBitmap(System.Drawing.Bitmap source)
        {
            var ip = source.GetHbitmap();
            BitmapSource bs = null;
            try
            {
                bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }

            finally
            {
                DeleteObject(ip);
            }
            return bs;
        }



        /// <summary>
        /// Copies each row of 2-byte pixels into a row twice as wide and leaves the extra bytes
        /// zero. For example, 320 columns give a source stride of 640 and a target stride of 1280,
        /// so 240 rows produce 307200 bytes. bytes must hold at least rows * columns * 2 bytes.
        /// </summary>
        private static byte[] PadLines(byte[] bytes, int rows, int columns)
        {
            int currentStride = columns * 2; // 2 bytes per pixel
            int newStride = columns * 4; // 4 bytes per pixel
            byte[] newBytes = new byte[newStride * rows];
            for (int i = 0; i < rows; ++i)
                Buffer.BlockCopy(bytes, currentStride * i, newBytes, newStride * i, currentStride);
            return newBytes;
        }

     

/// <summary>
        /// Method to generate a bitmap from raw byte stream
        /// </summary>
        public static System.Windows.Media.ImageSource RawByteToImageSource(Byte[] payload, int width, int height, int channel)
        {
            Bitmap bitmap = RawByteToBitmap(payload, width, height, channel, "");
            return loadBitmap(bitmap);
        }
         /// <summary>
        /// Method to generate a bitmap from raw byte stream
        /// </summary>
        public static  Bitmap RawByteToBitmap(Byte[] payload, int width, int height, int channel, String filepathWhereSave = "" )
        {
            Bitmap bitmap = null;
            int widtha = width;
            int heighta = height;
            int bytesPerPixel = 2;
            Byte[] rawImage = payload;

            // Copies the first width * height * 2 bytes (153600 for 320 x 240). A shorter payload
            // makes Array.Copy throw ArgumentException.
            Byte[] rawImage_cloned = new Byte[widtha * heighta * bytesPerPixel];
            Array.Copy(rawImage, 0, rawImage_cloned, 0, widtha * heighta * bytesPerPixel);
            Byte[] rawImagePadded = PadLines(rawImage, heighta, widtha);
            unsafe
            {
                // The Bitmap reads pixels straight from this pointer and does not copy them, so
                // the array must stay pinned until the image is disposed. That is why the using
                // block sits inside the fixed block.
                fixed (byte* ptr = rawImagePadded)
                {

                    using (Bitmap image = new Bitmap(widtha, heighta, widtha * 4,
                        System.Drawing.Imaging.PixelFormat.Format32bppRgb, new IntPtr(ptr)))
                    {
                        // A null or empty path skips saving.
                        if (!String.IsNullOrEmpty(filepathWhereSave)  || !String.IsNullOrWhiteSpace(filepathWhereSave) )
                            image.Save(filepathWhereSave);
                        bitmap = new Bitmap(image);
                    }
                }

            }

            return bitmap;

        }

        /// <summary>
        /// Used only for the side effect of writing the file.
        /// </summary>
        public static void RawByteToBitmapSaver(Byte[] payload, int width, int height, int channel, String filepathWhereSave="")
        {
            RawByteToBitmap(payload, width, height, channel, filepathWhereSave);
        }

        /// <summary>
        /// This method is equal to a map from arduino
        /// It can be used to map a float from a range to another different range
        /// </summary>
        /// <param name="rifMax">Max of the input rift</param>
        /// <param name="rifMin">Min of the input rift</param>
        /// <param name="Max">Max of the output rift</param>
        /// <param name="Min">Min of the output rift</param>
        /// <param name="rifX">the number to convert</param>
        /// <returns>return the value converted in the range input map to output range</returns>
        public static double map(double rifMax, double rifMin, double Max, double Min, double rifX)
        {

            // Linear interpolation with no clamping, so values outside the input range
            // extrapolate. Note that each max comes before its min. map(10, 0, 100, 0, 2.5) = 25.
            // When rifMax equals rifMin the division gives Infinity or NaN.
            return (rifX - rifMin) * (Max - Min) / (rifMax - rifMin) + Min;


        }
        /// <summary>
        /// This function create a logaritmic scale, based on the input data and a double base.
        /// It can be used to scale directly a logaritmic parameter, to visualization propose for example
        /// </summary>
        /// <param name="Max">Max of the input data, example 160 in Audio Signal</param>
        /// <param name="Min">Min of the input data, example 0 in Audio Signal</param>
        /// <param name="value">value of the input data in the euristic range (example between 0 and 160)</param>
        /// <param name="Base">the Log Base (example 10 in Audio Signal)</param>
        /// <param name="NewMaxScale">the Max of the output in this range</param>
        /// <param name="NewMinScale">the Min of the output in this range</param>
        /// <returns>the Scaled value</returns>
        public static double GetLogaritmic(double Max, double Min, double value, double Base, double NewMaxScale, double NewMinScale)
        {
            // The input is first spread over a fixed 0..160 range. With Base 10, the curve runs
            // from 20 * 10^0 = 20 up to 20 * 10^8 = 2e9. The midpoint 80 gives 20 * 10^4 = 200000,
            // which is still very close to NewMinScale once mapped.
            double BuildinMax = 160;
            double BuildinMin = 0;
            double linearvalue = map(Max, Min, BuildinMax, BuildinMin, value);
            // This is the inverse of x = 20 * log_Base(v / 20), the decibel form, so 0 maps to 20.
            double newvalue = 20 * Math.Pow(Base, linearvalue / 20);
            double NewMax = 20 * Math.Pow(Base, BuildinMax / 20);
            double NewMin = 20 * Math.Pow(Base, BuildinMin / 20);
            return map(NewMax, NewMin, NewMaxScale, NewMinScale, newvalue);
        }
        /// <summary>
        /// This function create a linear scale over your logaritmic data
        /// It can be used to scale back a parameter to linear scale
        /// </summary>
        /// <param name="Max">Max of the output data, example 160 in Audio Signal</param>
        /// <param name="Min">Min of the output data, example 0 in Audio Signal</param>
        /// <param name="value">value of the input data in the non-linear range</param>
        /// <param name="Base">the Log Base (example 10 in Audio Signal)</param>
        /// <param name="NewMaxScale">the Max of the input data, for example the max of the slider</param>
        /// <param name="NewMinScale">the MIn of the input data, for example the min of the slider</param>
        /// <returns>the Scaled value</returns>
        public static double GetLinearFromLog(double Max, double Min, double value, double Base, double NewMaxScale, double NewMinScale)
        {
            double BuildinMax = 160;
            double BuildinMin = 0;

            double NewMax = 0;
            double NewMin = 0;

            NewMax = 20 * Math.Pow(Base, BuildinMax / 20);
            NewMin = 20 * Math.Pow(Base, BuildinMin / 20);

            // This undoes the last step of GetLogaritmic, mapping the output scale back onto
            // 20..20 * Base^8. A value at or below the point that maps to 0 makes the log below
            // -Infinity or NaN.
            double logvalue = map(NewMaxScale, NewMinScale, NewMax, NewMin, value);
            double linearvalue = 20 * Math.Log(logvalue / 20, Base);

            return map(BuildinMax, BuildinMin, Max, Min, linearvalue);
        }


        /// <summary>
        /// Uses uppercase A-Z only. A size of 0 gives an empty string, and a negative size makes
        /// the array allocation throw OverflowException.
        /// </summary>
        public static string RandomString(int size)
        {
            var buffer = new char[size];

            for (var i = 0; i < size; i++)
            {
                buffer[i] = _chars[_rng.Next(_chars.Length)];
            }

            return new string(buffer);
        }

        public static void Compress(string dirPath, String zipFilePath)
        {
            using (ZipFile zip = new ZipFile())
            {
                zip.AddDirectory(dirPath);
                zip.Save(zipFilePath);
            }
        }

        public static void Decompress(string zipFilePath, string dirToDecompress)
        {
            if (!Directory.Exists(dirToDecompress))
                Directory.CreateDirectory(dirToDecompress);
            // The trailing separator keeps the prefix check from accepting a sibling folder, such
            // as "out2" when the base is "out".
            string baseDir = Path.GetFullPath(dirToDecompress);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;
            using (ZipFile zip = Ionic.Zip.ZipFile.Read(zipFilePath))
            {
                foreach (var entry in zip)
                {
                    // GetFullPath resolves ".." segments before the comparison. An entry that
                    // leaves the base throws, but entries already extracted stay on disk.
                    string targetPath = Path.GetFullPath(Path.Combine(baseDir, entry.FileName));
                    if (!targetPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                        throw new InvalidDataException("Zip entry '" + entry.FileName + "' is outside the target directory.");
                    entry.Extract(dirToDecompress, ExtractExistingFileAction.OverwriteSilently);

                }
            }

        }

        public static T ByteArrayToStructure<T>(byte[] bytes) where T : struct
        {
            // Pinning stops the collector from moving the array while it is read. bytes must hold
            // at least Marshal.SizeOf(typeof(T)) bytes.
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            var stuff = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            handle.Free();
            return stuff;
        }
        public static byte[] StructureToByteArray<T>(T msg) where T : struct
        {
            // This is the marshalled size, which follows the struct's layout attributes and can
            // differ from the managed size.
            int rawsize = Marshal.SizeOf(typeof(T));
            byte[] rawdata = new byte[rawsize];

            IntPtr ptr = Marshal.AllocHGlobal(rawsize);
            Marshal.StructureToPtr(msg, ptr, false);
            Marshal.Copy(ptr, rawdata, 0, rawsize);
            Marshal.FreeHGlobal(ptr);
            return rawdata;
        }

        public static System.Windows.Media.Imaging.BitmapImage ImageFromBytes(byte[] bytes)
        {

            MemoryStream ms = new MemoryStream(bytes);
            // Create a BitmapImage and set the source.
            BitmapImage bi = new BitmapImage();
            ms = new MemoryStream(bytes);

            // Create a BitmapImage and set the source.
            bi = new BitmapImage();
            bi.BeginInit();
            // The stream is not disposed here. With the default cache option the image may still
            // read from it after EndInit.
            bi.StreamSource = ms;
            bi.EndInit();
            return bi;

        }

        public static byte[] FileToByteArray(String _FileName)
        {
            byte[] _Buffer = null;

            // Any failure, such as a missing file or denied access, returns null instead of
            // throwing.
            try
            {
                // Open file for reading
                System.IO.FileStream _FileStream = new System.IO.FileStream(_FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);

                // attach filestream to binary reader
                System.IO.BinaryReader _BinaryReader = new System.IO.BinaryReader(_FileStream);

                // get total byte length of the file
                long _TotalBytes = new System.IO.FileInfo(_FileName).Length;

                // read entire file into buffer
                _Buffer = _BinaryReader.ReadBytes((Int32)_TotalBytes);

                // close file reader
                _FileStream.Close();
                _FileStream.Dispose();
                _BinaryReader.Close();
            }
            catch
            {
                return null;
            }

            return _Buffer;
        }
        public static byte[] BufferFromImage(BitmapImage imageSource)
        {
            byte[] data = null;
            if (imageSource != null)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    // Re-encodes as JPEG, so the bytes are lossy and do not match the original
                    // file.
                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(imageSource));
                    encoder.Save(stream);
                    data = stream.ToArray();
                }
            }
            else
                if (imageSource != null && imageSource.BaseUri != null)
            {

                data = Utilits.FileToByteArray(imageSource.BaseUri.LocalPath);


            }
            return data;
        }
      

        /// <summary>
        /// Efficiently converts an entire stream to a byte buffer. 
        /// </summary>
        public static byte[] StreamToBytes(Stream stream)
        {
            long currentPosition = 0;

            // Seekable streams are read from the start and their position is restored in finally.
            // Non-seekable streams are read from wherever they are.
            if (stream.CanSeek)
            {
                currentPosition = stream.Position;
                stream.Position = 0;
            }

            try
            {
                byte[] buffer = new byte[4096];
                int bytesReadTotal = 0; // total number of bytes read from the stream so far
                int bytesRead;          // number of bytes read from the last Stream.Read

                // Each read fills only the free space after the bytes already read.
                while ((bytesRead = stream.Read(buffer, bytesReadTotal, buffer.Length - bytesReadTotal)) > 0)
                {
                    bytesReadTotal += bytesRead;

                    // When the buffer is full, one extra byte is read to tell end of stream from
                    // more data. A 4096-byte stream is therefore returned without any copy. A
                    // 5000-byte stream grows the buffer to 8192 and is then trimmed to 5000.
                    if (bytesReadTotal == buffer.Length)
                    {
                        int nextByte = stream.ReadByte();
                        if (nextByte == -1)
                            break;

                        // Buffer is now too small, so create another and copy this one into it
                        byte[] newBuffer = new byte[buffer.Length * 2];
                        System.Buffer.BlockCopy(buffer, 0, newBuffer, 0, buffer.Length);

                        newBuffer.SetValue((byte)nextByte, bytesReadTotal);
                        buffer = newBuffer;

                        bytesReadTotal++;
                    }
                }

                // The buffer is now too big if it’s not exactly the size of the file. 
                byte[] returnBuffer = buffer;

                if (buffer.Length != bytesReadTotal)
                {
                    returnBuffer = new byte[bytesReadTotal];
                    System.Buffer.BlockCopy(buffer, 0, returnBuffer, 0, bytesReadTotal);
                }

                return returnBuffer;
            }
            finally
            {
                if (stream.CanSeek)
                {
                    stream.Position = currentPosition;
                }
            }

        }

        /// <summary>
        /// Reads the whole file eagerly into a list. A missing file yields an empty sequence, and
        /// the last chunk may be shorter. For example, 10 bytes with chunkSize 4 give chunks of 4,
        /// 4 and 2. chunkSize must be positive, because with 0 the position never advances.
        /// </summary>
        public static IEnumerable<byte[]> FileChunker(string filepath, int chunkSize)
        {
            List<byte[]> fileChunks = new List<byte[]>();
            if (File.Exists(filepath))
            {
                using (FileStream fileStream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
                using (BinaryReader binReader = new BinaryReader(fileStream, Encoding.Unicode))
                {
                    while (fileStream.Position < fileStream.Length)
                    {
                        byte[] buffer;
                        if (fileStream.Length - fileStream.Position < chunkSize)
                            buffer = binReader.ReadBytes((int)(fileStream.Length - fileStream.Position));
                        else
                            buffer = binReader.ReadBytes(chunkSize);
                        fileChunks.Add(buffer);
                    }
                }
            }
            return fileChunks;
        }


        /// <summary>
        /// sizeofT must equal the element size. Buffer.BlockCopy accepts only arrays of primitives
        /// and throws ArgumentException otherwise. Three ints with size 4 give 12 bytes.
        /// </summary>
        public static byte[] GetBytes<T>(T[] values, int sizeofT)
        {
            byte[] r = new byte[values.Length * sizeofT];
            System.Buffer.BlockCopy(values, 0, r, 0, r.Length);
            return r;
        }

        public static double[] GetDoubles<T>(byte[] values, int sizeofT)
        {
            double[] r = new double[values.Length / sizeofT];
            System.Buffer.BlockCopy(values, 0, r, 0, r.Length * sizeofT);
            return r;
        }


       
    }
}
