// Stand-in for Caliburn.Micro 1.x: cal:Message.Attach ("[Event E] = [Action M(args)]; ..."): an event of the element calls a model method.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;

namespace Caliburn.Micro
{
    /// <summary>
    /// When the element raises E, calls M on the nearest DataContext (from the element up) that has it.
    /// Arguments: $eventArgs, $source (the element), $view (the target's view), $dataContext, an element's name or name.Property, or a literal.
    /// </summary>
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        public static string GetAttach(DependencyObject d) { return (string)d.GetValue(AttachProperty); }

        public static void SetAttach(DependencyObject d, string value) { d.SetValue(AttachProperty, value); }

        private static readonly Regex s_message = new Regex(@"\[\s*Event\s+(\w+)\s*\]\s*=\s*\[\s*Action\s+(\w+)\s*(?:\((.*?)\))?\s*\]");

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var source = d as FrameworkElement;
            // A later value is ignored here; Caliburn.Micro removes the old triggers and attaches
            // the new ones.
            if (source == null || e.OldValue != null || e.NewValue == null) return;
            // Only the long "[Event E] = [Action M]" form is read; Caliburn.Micro also takes a
            // bare method name, hooked to the element's default event, which matches nothing here.
            foreach (Match match in s_message.Matches((string)e.NewValue))
            {
                var eventInfo = source.GetType().GetEvent(match.Groups[1].Value);
                if (eventInfo == null)
                    throw new ArgumentException(source.GetType() + " has no event " + match.Groups[1].Value + ".");
                var parameters = match.Groups[3].Value.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();
                var handler = new Handler(source, match.Groups[2].Value, parameters);
                eventInfo.AddEventHandler(source, Delegate.CreateDelegate(eventInfo.EventHandlerType, handler, typeof(Handler).GetMethod("Raise")));
            }
        }

        private sealed class Handler
        {
            private readonly FrameworkElement m_source;
            private readonly string m_method;
            private readonly string[] m_parameters;

            public Handler(FrameworkElement source, string method, string[] parameters)
            {
                m_source = source;
                m_method = method;
                m_parameters = parameters;
            }

            public void Raise(object sender, EventArgs args)
            {
                object target = null;
                for (DependencyObject current = m_source; current != null && target == null;
                     current = (current is Visual ? VisualTreeHelper.GetParent(current) : null) ?? LogicalTreeHelper.GetParent(current))
                {
                    var context = (current as FrameworkElement)?.DataContext;
                    if (context != null && context.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                            .Any(m => m.Name == m_method && m.GetParameters().Length == m_parameters.Length))
                        target = context;
                }
                // With no target the event is dropped silently; Caliburn.Micro throws an exception
                // naming the method.
                if (target == null) return;
                var view = (target as IViewAware)?.GetView() as DependencyObject ?? m_source;
                var values = m_parameters.Select(p =>
                    p == "$eventArgs" ? args : p == "$source" ? m_source : p == "$view" ? view : p == "$dataContext" ? m_source.DataContext : Parameter(p)).ToArray();
                Action.Invoke(target, m_method, view, m_source, args, values);
            }

            // "name" or "name.Property" of an element in the source's name scope; anything else is a literal.
            private object Parameter(string parameter)
            {
                var parts = parameter.Split('.');
                var element = m_source.FindName(parts[0]) as FrameworkElement;
                if (element == null) return parameter;
                return parts.Length == 1 ? ViewModelBinder.ElementValue(element) : element.GetType().GetProperty(parts[1])?.GetValue(element);
            }
        }
    }
}
