/*
 * Registers keyboard or mouse shortcuts that call a handler object. Each shortcut adds an
 * InputBindingTrigger to a view, which is the main window unless another view is given, and that
 * trigger's action calls the handler's Execute method through Caliburn.Micro.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Caliburn.Micro;
using System.ComponentModel.Composition;
using Action = Caliburn.Micro.Action;

namespace Core.Framework.Services
{
    [Export(typeof (IInputManager))]
    public class InputManager : IInputManager
    {
        private class TestTriggerAction : TriggerAction<FrameworkElement>
        {
            private readonly object _handler;

            public TestTriggerAction(object handler)
            {
                _handler = handler;
            }

            protected override void Invoke(object parameter)
            {
                // The handler is called by method name, so it must have a method named Execute.
                Action.Invoke(_handler, "Execute");
            }
        }

        public void SetShortcut(DependencyObject view, InputGesture gesture, object handler)
        {
            // The RoutedCommand is replaced when the trigger attaches, because OnAttached sets the
            // binding's command to the trigger itself.
            var inputBindingTrigger = new InputBindingTrigger
                                       {InputBinding = new InputBinding(new RoutedCommand(), gesture)};

            Interaction.GetTriggers(view).Add(inputBindingTrigger);

            inputBindingTrigger.Actions.Add(new TestTriggerAction(handler));
        }

        public void SetShortcut(InputGesture gesture, object handler)
        {
            SetShortcut(Application.Current.MainWindow, gesture, handler);
        }
    }
}
