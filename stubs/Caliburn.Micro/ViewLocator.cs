// Stand-in for Caliburn.Micro 1.x: AssemblySource and ViewLocator (finds a model's view by name in the known assemblies).
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    public static class AssemblySource
    {
        /// <summary>The assemblies searched for views; the bootstrapper fills it from SelectAssemblies.</summary>
        public static readonly IObservableCollection<Assembly> Instance = new BindableCollection<Assembly>();
    }

    public static class ViewLocator
    {
        /// <summary>
        /// N.ViewModels.FooViewModel -> N.Views.FooView, N.FooViewModel -> N.FooView;
        /// with a context, N.Views.Foo.Context (N.Foo.Context).
        /// </summary>
        public static string TransformName(string modelTypeName, object context)
        {
            var dot = modelTypeName.LastIndexOf('.');
            var ns = dot < 0 ? string.Empty : modelTypeName.Substring(0, dot + 1);
            var name = modelTypeName.Substring(dot + 1);
            ns = string.Join(".", ns.Split('.').Select(x => x == "ViewModels" ? "Views" : x));
            var root = name.EndsWith("ViewModel") ? name.Substring(0, name.Length - "ViewModel".Length) : name;
            return context == null ? ns + root + "View" : ns + root + "." + context;
        }

        public static Type LocateTypeForModelType(Type modelType, object context)
        {
            var modelName = modelType.FullName;
            if (modelName.IndexOf('`') >= 0) modelName = modelName.Substring(0, modelName.IndexOf('`'));
            var viewName = TransformName(modelName, context);
            return AssemblySource.Instance.Concat(new[] { modelType.Assembly }).Distinct()
                .Select(a => a.GetType(viewName, false))
                .FirstOrDefault(t => t != null && typeof(UIElement).IsAssignableFrom(t));
        }

        public static UIElement LocateForModelType(Type modelType, DependencyObject displayLocation, object context)
        {
            var viewType = LocateTypeForModelType(modelType, context);
            if (viewType == null)
                return new TextBlock { Text = "Cannot find view for " + modelType + "." };
            var view = (UIElement)Activator.CreateInstance(viewType);
            (view as FrameworkElement)?.InitializeComponentIfPossible();
            return view;
        }

        /// <summary>Reuses the model's view for this context when it is free (not shown elsewhere and not a window); else makes a new one.</summary>
        public static UIElement LocateForModel(object model, DependencyObject displayLocation, object context)
        {
            if (model is UIElement element) return element;
            if (model is IViewAware aware && aware.GetView(context) is FrameworkElement cached && !(cached is Window) && cached.Parent == null)
                return cached;
            return LocateForModelType(model.GetType(), displayLocation, context);
        }

        private static void InitializeComponentIfPossible(this FrameworkElement view)
        {
            // Views made from XAML call InitializeComponent in their constructor; this covers views whose constructor does not.
            if (view.IsInitialized) return;
            view.GetType().GetMethod("InitializeComponent", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null)?.Invoke(view, null);
        }
    }
}
