// Stand-in for Xceed AvalonDock 2.x: the layout elements (held as written in XAML; the stand-in DockingManager does not lay panes out by them).
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock.Layout")]

namespace Xceed.Wpf.AvalonDock.Layout
{
    public abstract class LayoutElement : DependencyObject
    {
    }

    [ContentProperty("RootPanel")]
    public class LayoutRoot : LayoutElement
    {
        public LayoutPanel RootPanel { get; set; }
    }

    [ContentProperty("Children")]
    public class LayoutPanel : LayoutElement
    {
        public Orientation Orientation { get; set; }

        public ObservableCollection<LayoutElement> Children { get; } = new ObservableCollection<LayoutElement>();
    }

    [ContentProperty("Children")]
    public class LayoutDocumentPane : LayoutElement
    {
        public ObservableCollection<LayoutElement> Children { get; } = new ObservableCollection<LayoutElement>();
    }
}
