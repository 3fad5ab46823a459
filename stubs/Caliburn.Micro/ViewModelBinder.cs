// Stand-in for Caliburn.Micro 1.x: the view side (View.Model/View.Context attached properties, ViewModelBinder with the name conventions, closing a model's window).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]

namespace Caliburn.Micro
{
    /// <summary>cal:View.Model shows the view of the model set on it (for cal:View.Context, the context view), bound to that model.</summary>
    public static class View
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View), new PropertyMetadata(null, OnChanged));

        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.RegisterAttached("Context", typeof(object), typeof(View), new PropertyMetadata(null, OnChanged));

        public static object GetModel(DependencyObject d) { return d.GetValue(ModelProperty); }

        public static void SetModel(DependencyObject d, object value) { d.SetValue(ModelProperty, value); }

        public static object GetContext(DependencyObject d) { return d.GetValue(ContextProperty); }

        public static void SetContext(DependencyObject d, object value) { d.SetValue(ContextProperty, value); }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (Equals(e.OldValue, e.NewValue)) return;
            var model = GetModel(d);
            var context = GetContext(d);
            UIElement view = null;
            if (model != null)
            {
                view = ViewLocator.LocateForModel(model, d, context);
                ViewModelBinder.Bind(model, view, context);
            }
            // Only a ContentControl, ContentPresenter or Border receives the view here;
            // Caliburn.Micro sets the property named by the element's ContentPropertyAttribute, so
            // other hosts also show it.
            if (d is ContentControl contentControl) contentControl.Content = view;
            else if (d is ContentPresenter presenter) presenter.Content = view;
            else if (d is Border border) border.Child = view;
        }
    }

    public static class ViewModelBinder
    {
        // Set on a view once it has been bound: a view shown again (the model's cached view) keeps its conventions and Loaded report.
        private static readonly DependencyProperty BoundProperty =
            DependencyProperty.RegisterAttached("Bound", typeof(bool), typeof(ViewModelBinder), new PropertyMetadata(false));

        /// <summary>Sets the view's DataContext, applies the name conventions once, attaches the view to the model and reports its first Loaded.</summary>
        public static void Bind(object model, DependencyObject view, object context)
        {
            var element = view as FrameworkElement;
            if (element == null) return;
            var firstBind = !(bool)element.GetValue(BoundProperty);
            element.SetValue(BoundProperty, true);
            if (!ReferenceEquals(element, model))
            {
                element.DataContext = model;
                if (firstBind) ApplyConventions(model, element);
            }
            (model as IViewAware)?.AttachView(view, context);
            if (firstBind && model is ViewAware aware)
            {
                if (element.IsLoaded) aware.RaiseViewLoaded(view);
                else
                {
                    RoutedEventHandler onLoaded = null;
                    onLoaded = (s, e) => { element.Loaded -= onLoaded; aware.RaiseViewLoaded(view); };
                    element.Loaded += onLoaded;
                }
            }
        }

        private static void ApplyConventions(object model, FrameworkElement root)
        {
            var type = model.GetType();
            foreach (var element in NamedElements(root))
            {
                var name = element.Name;
                // Methods are matched only to named buttons, on Click; Caliburn.Micro matches them
                // to a named element of any type that has an element convention, on that
                // convention's default event.
                var method = element is ButtonBase
                    ? type.GetMethods().Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length).FirstOrDefault()
                    : null;
                if (method != null)
                {
                    BindAction(model, (ButtonBase)element, method, root);
                    continue;
                }
                // Names are matched to top-level properties only; Caliburn.Micro also reads an
                // underscore in a name as a path step, so Customer_Name binds Customer.Name.
                var property = PublicProperty(type, name);
                if (property != null)
                    BindProperty(type, element, property);
            }
        }

        // The named elements of this view; other views (UserControls, Windows) inside it bind their own names.
        private static IEnumerable<FrameworkElement> NamedElements(FrameworkElement root)
        {
            var pending = new Stack<object>(new object[] { root });
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                var element = current as FrameworkElement;
                if (element == null) continue;
                if (!ReferenceEquals(element, root))
                {
                    if (!string.IsNullOrEmpty(element.Name)) yield return element;
                    if (element is UserControl || element is Window) continue;
                }
                foreach (var child in LogicalTreeHelper.GetChildren(element)) pending.Push(child);
            }
        }

        private static PropertyInfo PublicProperty(Type type, string name)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
        }

        // A method's parameters are taken, by name, from the elements of the view that carry those names.
        private static void BindAction(object model, ButtonBase button, MethodInfo method, FrameworkElement root)
        {
            var names = method.GetParameters().Select(p => p.Name).ToArray();
            button.Click += (s, e) => Action.Invoke(model, method.Name, root, button, e,
                names.Select(n => ElementValue(NamedElements(root).FirstOrDefault(x => string.Equals(x.Name, n, StringComparison.OrdinalIgnoreCase)))).ToArray());
            var guard = PublicProperty(model.GetType(), "Can" + method.Name);
            if (guard != null && !BindingOperations.IsDataBound(button, UIElement.IsEnabledProperty))
                button.SetBinding(UIElement.IsEnabledProperty, new Binding(guard.Name) { Mode = BindingMode.OneWay });
        }

        private static void BindProperty(Type modelType, FrameworkElement element, PropertyInfo property)
        {
            // Bindings made here never set ValidatesOnDataErrors; Caliburn.Micro sets it when the
            // model type implements IDataErrorInfo.
            var path = property.Name;
            var twoWay = property.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay;
            if (element is TabControl tabs)
            {
                if (!Set(tabs, ItemsControl.ItemsSourceProperty, new Binding(path))) return;
                if (path == "Items" && PublicProperty(modelType, "ActiveItem") != null)
                    Set(tabs, Selector.SelectedItemProperty, new Binding("ActiveItem") { Mode = BindingMode.TwoWay });
                if (tabs.ItemTemplate == null && string.IsNullOrEmpty(tabs.DisplayMemberPath))
                    tabs.ItemTemplate = Template(typeof(TextBlock), TextBlock.TextProperty, new Binding("DisplayName"));
                if (tabs.ContentTemplate == null)
                    tabs.ContentTemplate = ModelTemplate();
            }
            else if (element is ItemsControl items)
            {
                if (Set(items, ItemsControl.ItemsSourceProperty, new Binding(path))
                    && items.ItemTemplate == null && string.IsNullOrEmpty(items.DisplayMemberPath) && HoldsModels(property.PropertyType))
                    items.ItemTemplate = ModelTemplate();
            }
            else if (element is ToggleButton toggle)
                Set(toggle, ToggleButton.IsCheckedProperty, new Binding(path) { Mode = twoWay });
            else if (element is TextBox text)
                Set(text, TextBox.TextProperty, new Binding(path) { Mode = twoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            else if (element is TextBlock block)
                Set(block, TextBlock.TextProperty, new Binding(path) { Mode = BindingMode.OneWay });
            else if (element is ContentControl content && !(element is ButtonBase))
                Set(content, View.ModelProperty, new Binding(path));
        }

        // The value an element stands for as an action parameter.
        internal static object ElementValue(FrameworkElement element)
        {
            if (element is TextBox text) return text.Text;
            if (element is ToggleButton toggle) return toggle.IsChecked;
            if (element is Selector selector) return selector.SelectedItem;
            if (element is RangeBase range) return range.Value;
            if (element is TextBlock block) return block.Text;
            if (element is ContentControl content) return content.Content;
            return element?.DataContext;
        }

        // Binds unless the XAML already binds that property; true when bound here.
        private static bool Set(FrameworkElement element, DependencyProperty property, Binding binding)
        {
            if (BindingOperations.IsDataBound(element, property)) return false;
            element.SetBinding(property, binding);
            return true;
        }

        private static bool HoldsModels(Type collectionType)
        {
            var itemType = collectionType.GetInterfaces().Concat(new[] { collectionType })
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                .Select(i => i.GetGenericArguments()[0]).FirstOrDefault();
            return itemType != null && !itemType.IsValueType && itemType != typeof(string);
        }

        private static DataTemplate ModelTemplate()
        {
            return Template(typeof(ContentControl), View.ModelProperty, new Binding());
        }

        private static DataTemplate Template(Type elementType, DependencyProperty property, Binding binding)
        {
            var factory = new FrameworkElementFactory(elementType);
            factory.SetBinding(property, binding);
            var template = new DataTemplate { VisualTree = factory };
            template.Seal();
            return template;
        }
    }

    // Closes the window that shows a model (used by Screen.TryClose when no conductor owns the screen).
    internal static class ViewCloser
    {
        internal static bool TryClose(object view, object model)
        {
            var window = view as Window ?? (view is DependencyObject d ? Window.GetWindow(d) : null);
            if (window == null || !ReferenceEquals(window.DataContext, model)) return false;
            window.Close();
            return true;
        }
    }
}
