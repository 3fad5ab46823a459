/*
 * Implements an instrument around an execute delegate; its name and enabled flag raise change
 * notifications. The With methods set the icon and return the same instance, so calls can be
 * chained. The icon is either a bitmap resource loaded through the IResourceManager service or a
 * Geometry drawn into a frozen DrawingImage. The enabled flag is set directly or, after the second
 * constructor, through a callback handed back to the caller.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Reflection;
using Core.Framework.Services;

namespace Core.Framework.Instruments
{
    public class StandardInstrument : InstrumentBase
    {
        private ImageSource _icon;
        private Geometry _geometryIcon;
        private string _name;
        private bool _canExecute;

        private readonly Func<IEnumerable<IResult>> _execute;

        public StandardInstrument(string text, Func<IEnumerable<IResult>> execute)
        {
            _name = text;
            _execute = execute;
            CanExecute = true;
        }

        /// <summary>
        /// Writes a callback into the caller's variable so the owner can toggle CanExecute later;
        /// unlike the first constructor, this one leaves CanExecute false at the start.
        /// </summary>
        public StandardInstrument(string text, Func<IEnumerable<IResult>> execute, ref Action<bool> canExecute)
        {
            _name = text;
            _execute = execute;
            canExecute = _canExecuteChaged;
        }

        /// <summary>
        /// The CanExecute setter already notifies on a real change, and this raises one more
        /// notification regardless.
        /// </summary>
        void _canExecuteChaged(bool value)
        {
            CanExecute = value;
            NotifyOfPropertyChange(() => CanExecute);
        }

        #region Overrides of InstrumentBase

        public override ImageSource Icon {
            get
            {
                return _icon;
            }
    
            protected set {
                _icon = value;
                NotifyOfPropertyChange(() => Icon);
            }
        }

        public Geometry GeometryIcon
        {
            get { return _geometryIcon; }
        }

        public override string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }

        public override bool CanExecute
        {
            get { return _canExecute; }
            set
            {
                if (_canExecute != value)
                {
                    _canExecute = value;
                    NotifyOfPropertyChange(() => CanExecute);
                }
            }
        }

        public override IEnumerable<IResult> Execute()
        {
            // A null delegate gives an empty array rather than null.
            return _execute != null ? _execute() : new IResult[0];
        }

        /// <summary>
        /// Resolves the name under Resources/Icons in the assembly that called this overload, as
        /// reported by Assembly.GetCallingAssembly.
        /// </summary>
        public StandardInstrument WithIcon(string IconResourceName)
        {
            return WithIcon(Assembly.GetCallingAssembly(), string.Format("Resources/Icons/{0}", IconResourceName),
                            16, 16);
        }

        /// <summary>
        /// A null source leaves Icon as it was and still returns this, so a chain of calls goes on.
        /// </summary>
        public StandardInstrument WithIcon(Assembly source, string path)
        {
            var service = IoC.Get<IResourceManager>();
            if (source != null)
            {
                var bitmap = service.GetBitmap(path, source.GetAssemblyName());
                Icon = bitmap;
            }
            return this;
        }

        public StandardInstrument WithIcon(Assembly source, string path, double Width, double Height)
        {
            var service = IoC.Get<IResourceManager>();
            if (source != null)
            {
                var bitmap = service.GetBitmap(path, source.GetAssemblyName());

                // Rebuilds the bitmap at 96 DPI so its displayed size in device-independent units
                // equals its pixel count; a 32 by 32 pixel image stored at 192 DPI would otherwise
                // show as 16 by 16.
                double dpiToGenerate = 96;
                int width = bitmap.PixelWidth;
                int height = bitmap.PixelHeight;
                int stride = width * bitmap.Format.BitsPerPixel;
                byte[] bits = new byte[stride * height];
                bitmap.CopyPixels(bits, stride, 0);
                Icon = BitmapSource.Create(width, height, dpiToGenerate, dpiToGenerate, bitmap.Format, null, bits,
                                           stride);
            }
            return this;
        }

        /// <summary>
        /// Looks up the key in the Resources/Resources.xaml dictionary of the calling assembly; an
        /// object that is not a Geometry makes the cast throw InvalidCastException.
        /// </summary>
        public StandardInstrument WhitGeometry(string GeometryResourceName)
        {
            var service = IoC.Get<IResourceManager>();
            var geometry = (Geometry)service.GetResourceDictionaryObject("Resources/Resources.xaml", Assembly.GetCallingAssembly().GetAssemblyName(), GeometryResourceName);

            return WithGeometry(geometry);
        }

        public StandardInstrument WithGeometry(Geometry geo)
        {
            // With a transparent fill and a zero-width pen this drawing shows nothing, and the raw
            // geometry is kept in GeometryIcon.
            var image = new DrawingImage(new GeometryDrawing
            {
                Geometry = geo,
                Brush = new SolidColorBrush(System.Windows.Media.Colors.Transparent),
                Pen = new Pen(Brushes.White, 0),
            });
            // Freezing makes the image immutable and usable from threads other than the one that
            // created it.
            image.Freeze();
            // Writes the field and bypasses the Icon setter, so bindings that already read Icon
            // get no change notification.
            _icon = image;
            _geometryIcon = geo;
            return this;
        }

        public StandardInstrument WithGeometry(Geometry geo, Brush brush)
        {
            // Works like the overload above, except that the given brush fills the geometry, so
            // the shape is visible in that brush.
            var image = new DrawingImage(new GeometryDrawing
            {
                Geometry = geo,
                Brush = brush,
                Pen =
                    new Pen(Brushes.White, 0),
            });
            image.Freeze();
            _icon = image;
            _geometryIcon = geo;
            return this;
        }
        #endregion

    }
}
