/*
 * Contract for a single equalizer filter: type as an int code, frequency, boost, Q, maximum boost,
 * colour and enable state, each with a change event. The Calculate methods take a precision and
 * return nothing, so results come back only through state such as ModuleList and FaseList.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Windows.Media;
namespace MelviLix.Audio.Components
{
    /// <summary>
    /// FilterChanged carries FilterChangedEventArgs, while FilterVisibilityChanged passes only the
    /// sender.
    /// </summary>
    public delegate void FilterChangedEventHandler(object sender,FilterChangedEventArgs e);
    public delegate void SingleFilterChangedEventHandler(object sender);

    public interface IFilter
    {
        event FilterChangedEventHandler FilterChanged;
        event SingleFilterChangedEventHandler FilterVisibilityChanged;
        event EventHandler<System.Windows.RoutedPropertyChangedEventArgs<float>> FrequencyChanged;
        event EventHandler<System.Windows.RoutedPropertyChangedEventArgs<float>> BoostChanged;
        event EventHandler<System.Windows.RoutedPropertyChangedEventArgs<float>> QChanged;
        event EventHandler<System.Windows.RoutedPropertyChangedEventArgs<int>> TypeChanged;
        event EventHandler<System.Windows.RoutedPropertyChangedEventArgs<System.Windows.Media.Color>> ColorChanged;
        event EventHandler<System.Windows.RoutedPropertyChangedEventArgs<bool>> SelectionChanged;

        List<double> ModuleList { get; }
        List<double> FaseList {get;}
        Color FilterColor { get; set; }
        bool IsEnable { get; set; }
        bool IsChanged { get; set; }
        string Name { get; set; }
        /// <summary>
        /// Type is an int, so FilterType values must be cast when they are assigned or compared.
        /// </summary>
        int Type { get; set; }
        float Freq { get; set; }
         float Boost{get;set;}
        float Q{get;set;}
        float MaxBoost { get; set; }
        /// <summary>
        /// Takes frequency, boost and Q together, in that order.
        /// </summary>
        void SetFilterParamter(float freq, float boost, float q);
        void CalculateFilterFase(double precision);
        void CalculateFilterFaseRad(double precision);
        void CalculateFilterModule(double precision);
    }
}
