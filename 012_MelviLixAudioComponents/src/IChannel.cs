/*
 * Contract for one audio channel: its filter list, name, selection, volume and polarity.
 * Selection, volume and polarity have typed change events, and Update is left to implementers.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace MelviLix.Audio.Components
{
    public interface IChannel
    {
	    IList<IFilter> Filters { get; set;}
        String Name { get; set; }
        bool IsSelected { get; set; }
        double Volume { get; set; }
        bool Polarity { get; set; }

        event EventHandler<RoutedPropertyChangedEventArgs<bool>> SelectionChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<double>> VolumeChanged;
        event EventHandler<RoutedPropertyChangedEventArgs<bool>> PolarityChanged;
        void Update();

    }
}
