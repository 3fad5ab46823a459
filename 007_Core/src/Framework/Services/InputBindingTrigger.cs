/*
 * Interactivity trigger that fires its actions when an input gesture occurs on the attached
 * element. It serves as the command of its own InputBinding, so the gesture calls Execute, which
 * invokes the actions with the command parameter.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Core.Framework.Services
{
    public class InputBindingTrigger : TriggerBase<FrameworkElement>, ICommand
    {
        public static readonly DependencyProperty InputBindingProperty =
            DependencyProperty.Register(
                 "InputBinding",
                 typeof (InputBinding),
                 typeof (InputBindingTrigger),
                 new UIPropertyMetadata(null));

        public InputBinding InputBinding
        {
            get { return (InputBinding) GetValue(InputBindingProperty); }
            set { SetValue(InputBindingProperty, value); }
        }

        protected override void OnAttached()
        {
            // The binding is read only when the trigger attaches, so it must be set beforehand;
            // without one the trigger never fires.
            if (InputBinding != null)
            {
                InputBinding.Command = this;
                AssociatedObject.InputBindings.Add(InputBinding);
            }

            base.OnAttached();
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // Always executable, so the gesture is never disabled.
            return true;
        }

        public event EventHandler CanExecuteChanged = delegate { };

        public void Execute(object parameter)
        {
            InvokeActions(parameter);
        }

        #endregion
    }
}
