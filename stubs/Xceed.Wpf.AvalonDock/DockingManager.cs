// Stand-in for Xceed AvalonDock 2.x: DockingManager shows DocumentsSource items as tabs and AnchorablesSource items in a side panel.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock
{
    /// <summary>
    /// Documents are tabs (header: the item's DisplayName), tool panes stack on the right; both show the item
    /// through LayoutItemTemplate. The selected document is written to ActiveContent; setting ActiveContent selects it.
    /// </summary>
    [ContentProperty("Layout")]
    public class DockingManager : Control
    {
        /// <summary>
        /// The layout is only stored and no panes are built from it, whereas AvalonDock arranges
        /// its content by the LayoutRoot.
        /// </summary>
        public static readonly DependencyProperty LayoutProperty =
            DependencyProperty.Register("Layout", typeof(LayoutRoot), typeof(DockingManager));

        public static readonly DependencyProperty DocumentsSourceProperty =
            DependencyProperty.Register("DocumentsSource", typeof(IEnumerable), typeof(DockingManager),
                new PropertyMetadata(null, (d, e) => ((DockingManager)d).m_documents.ItemsSource = (IEnumerable)e.NewValue));

        public static readonly DependencyProperty AnchorablesSourceProperty =
            DependencyProperty.Register("AnchorablesSource", typeof(IEnumerable), typeof(DockingManager),
                new PropertyMetadata(null, (d, e) => ((DockingManager)d).m_anchorables.ItemsSource = (IEnumerable)e.NewValue));

        public static readonly DependencyProperty ActiveContentProperty =
            DependencyProperty.Register("ActiveContent", typeof(object), typeof(DockingManager),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DockingManager)d).OnActiveContentChanged(e.NewValue)));

        public static readonly DependencyProperty LayoutItemTemplateProperty =
            DependencyProperty.Register("LayoutItemTemplate", typeof(DataTemplate), typeof(DockingManager),
                new PropertyMetadata(null, (d, e) => ((DockingManager)d).OnLayoutItemTemplateChanged((DataTemplate)e.NewValue)));

        private readonly DockPanel m_root = new DockPanel();
        private readonly TabControl m_documents = new TabControl();
        private readonly ItemsControl m_anchorables = new ItemsControl { Width = 250 };

        public DockingManager()
        {
            var header = new FrameworkElementFactory(typeof(TextBlock));
            header.SetBinding(TextBlock.TextProperty, new Binding("DisplayName"));
            m_documents.ItemTemplate = new DataTemplate { VisualTree = header };
            m_documents.SelectionChanged += (s, e) =>
            {
                if (ReferenceEquals(e.OriginalSource, m_documents) && m_documents.SelectedItem != null)
                    ActiveContent = m_documents.SelectedItem;
            };
            DockPanel.SetDock(m_anchorables, Dock.Right);
            m_root.Children.Add(m_anchorables);
            m_root.Children.Add(m_documents);
            AddVisualChild(m_root);
        }

        public LayoutRoot Layout
        {
            get { return (LayoutRoot)GetValue(LayoutProperty); }
            set { SetValue(LayoutProperty, value); }
        }

        public IEnumerable DocumentsSource
        {
            get { return (IEnumerable)GetValue(DocumentsSourceProperty); }
            set { SetValue(DocumentsSourceProperty, value); }
        }

        public IEnumerable AnchorablesSource
        {
            get { return (IEnumerable)GetValue(AnchorablesSourceProperty); }
            set { SetValue(AnchorablesSourceProperty, value); }
        }

        public object ActiveContent
        {
            get { return GetValue(ActiveContentProperty); }
            set { SetValue(ActiveContentProperty, value); }
        }

        /// <summary>Template of a document's or tool pane's content (the item is its DataContext).</summary>
        public DataTemplate LayoutItemTemplate
        {
            get { return (DataTemplate)GetValue(LayoutItemTemplateProperty); }
            set { SetValue(LayoutItemTemplateProperty, value); }
        }

        private void OnActiveContentChanged(object content)
        {
            // Content that is not a document, such as a tool pane, is ignored here; AvalonDock
            // also activates anchorables set as ActiveContent.
            if (content != null && m_documents.Items.Contains(content))
                m_documents.SelectedItem = content;
        }

        private void OnLayoutItemTemplateChanged(DataTemplate template)
        {
            m_documents.ContentTemplate = template;
            m_anchorables.ItemTemplate = template;
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => m_root;

        protected override Size MeasureOverride(Size constraint)
        {
            m_root.Measure(constraint);
            return m_root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            m_root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}
