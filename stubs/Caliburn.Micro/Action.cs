// Stand-in for Caliburn.Micro 1.x: the static Action class (invokes a named method on a target, running returned results as a coroutine).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Caliburn.Micro
{
    public static class Action
    {
        public static void Invoke(object target, string methodName, DependencyObject view = null, FrameworkElement source = null, object eventArgs = null, object[] parameters = null)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            var args = parameters ?? new object[0];
            // Non-public methods are found too, and overloads are told apart by argument count,
            // whereas Caliburn.Micro looks the method up by name among public ones only.
            var method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
                throw new MissingMethodException(target.GetType().FullName, methodName);
            var types = method.GetParameters().Select(p => p.ParameterType).ToArray();
            args = args.Select((a, i) => a == null || types[i].IsInstanceOfType(a) || !(a is IConvertible) ? a : Convert.ChangeType(a, types[i])).ToArray();
            var returned = method.Invoke(target, args);
            var context = new ActionExecutionContext { Target = target, Method = method, View = view, Source = source, EventArgs = eventArgs };
            if (returned is IResult result)
                returned = new[] { result };
            if (returned is IEnumerable<IResult> results)
                Coroutine.BeginExecute(results.GetEnumerator(), context);
            else if (returned is IEnumerator<IResult> enumerator)
                Coroutine.BeginExecute(enumerator, context);
        }
    }
}
