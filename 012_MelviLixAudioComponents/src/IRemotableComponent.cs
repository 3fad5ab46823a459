/*
 * Contract for a settable value with changing and changed events. The generic form hides the
 * object value and events with typed versions, so an implementer of it must provide both sets.
 */
using System;
using System.Windows;

namespace MelviLix.Audio.Components
{
    public interface IRemotableComponent
    {
        object Value { get; set; }

        event EventHandler<RoutedPropertyChangedEventArgs<object>> ValueChanged;

        event EventHandler<RoutedPropertyChangedEventArgs<object>> ValueChanging;
    }

    public interface IRemotableComponent<T> : IRemotableComponent
    {
        T Value { get; set; }

        event EventHandler<RoutedPropertyChangedEventArgs<T>> ValueChanged;

        event EventHandler<RoutedPropertyChangedEventArgs<T>> ValueChanging;
    }
}
