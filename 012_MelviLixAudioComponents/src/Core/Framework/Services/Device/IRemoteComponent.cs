/*
 * Contract for a read-only value with changing and changed events. The generic form hides the
 * object-typed value and events with typed versions, so an implementer supplies both.
 */
using System;
using System.Windows;

namespace Core.Framework.Services.Device
{
    internal interface IRemoteComponent
    {
        object Value { get; }

        event EventHandler<RoutedPropertyChangedEventArgs<object>> ValueChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<object>> ValueChanging;

    }

    internal interface IRemoteComponent<T> : IRemoteComponent
    {
        T Value { get; }
        event EventHandler<RoutedPropertyChangedEventArgs<T>> ValueChanged;

        event EventHandler<RoutedPropertyChangedEventArgs<T>> ValueChanging;
    }
}
