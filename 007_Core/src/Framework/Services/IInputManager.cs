/*
 * Binds a WPF input gesture to a handler, either scoped to a given view or without a view.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Core.Framework.Services
{
    public interface IInputManager
    {
        void SetShortcut(DependencyObject view, InputGesture gesture, Object handler);
        void SetShortcut(InputGesture gesture, Object handler);
    }
}
