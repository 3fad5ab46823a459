/*
 * Templated WPF control that shows one IChannel and tracks which of its filters is selected.
 * Setting Channel, or loading the control, attaches filter_SelectionChanged to every filter of the
 * channel, paints them white and enables the first. Changing Channel or unloading undoes this for
 * the old channel. A filter whose selection turns on becomes CurrentFilter. One flag allows one
 * set of subscriptions at a time, so the old channel must be unregistered before another is
 * registered.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using MelviLix.Audio.Components;
using Caliburn.Micro;

namespace UIControl
{
    [TemplatePart(Name = "PART_CHANNELS", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "PART_FILTERS", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "PART_BOOST", Type = typeof(KSpinControl))]
    [TemplatePart(Name = "PART_Q", Type = typeof(KSpinControl))]
    [TemplatePart(Name = "PART_TYPE", Type = typeof(ComboBox))]
    [TemplatePart(Name = "PART_FREQ", Type = typeof(KSpinControl))]
    [TemplatePart(Name = "PART_VOLUME", Type = typeof(VolumeControl))]
    [TemplatePart(Name = "PART_EQ", Type = typeof(AudioFilterControl))]
    public class ChannelsController : Control
    {
        /// <summary>
        /// Template parts fetched in OnApplyTemplate; each stays null when the template has no part
        /// of that name or the part has another type.
        /// </summary>
        private VolumeControl m_Volume = null;
        private AudioFilterControl m_AudioControl = null;

        private ItemsControl m_Channels = null;

        private KSpinControl m_Frequency = null;
        private KSpinControl m_Boost = null;
        private KSpinControl m_Q = null;

        private ComboBox m_Type = null;

        /// <summary>
        /// True while the handler is attached to a channel's filters; one flag serves whichever
        /// channel is current, so a second register call is skipped until an unregister clears it.
        /// </summary>
        private bool m_IsHandlerRegistred = false;

        private ILog m_log;

        #region Channel
        public static readonly DependencyProperty ChannelProperty = DependencyProperty.Register("Channel", typeof(IChannel),
                                    typeof(ChannelsController), new PropertyMetadata(OnChannelPropertyChanged));

        public IChannel Channel
        {
            get { return (IChannel)GetValue(ChannelProperty); }
            set { SetValue(ChannelProperty, value); }
        }

        /// <summary>
        /// Unregisters the old channel before registering the new one; in the reverse order the
        /// flag would still be set and the new filters would get no handler. Setting null only
        /// releases the old channel.
        /// </summary>
        private static void OnChannelPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ChannelsController _sender = sender as ChannelsController;
            if (_sender != null)
            {
                if (e.OldValue != null)
                {
                    IChannel _oldChanne = e.OldValue as IChannel;
                    if (_oldChanne != null)
                        _sender.UnRegisterFilterHandlerHelper(_oldChanne);
                }

                if (e.NewValue != null)
                {
                    IChannel _newChanne = e.NewValue as IChannel;
                    if (_newChanne != null)
                        _sender.RegisterFilterHandlerHelper(_newChanne);
                }
            }
        } 
        #endregion

        #region CurrentFilter
        public static readonly DependencyProperty CurrentFilterProperty = DependencyProperty.Register("CurrentFilter",
                                    typeof(IFilter), typeof(ChannelsController),
                                                            new PropertyMetadata(OnCurrentFilterPropertyChanged));

        public IFilter CurrentFilter
        {
            get { return (IFilter)GetValue(CurrentFilterProperty); }
            set { SetValue(CurrentFilterProperty, value); }
        }

        private static void OnCurrentFilterPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ChannelsController _sender = sender as ChannelsController;
            if (_sender != null)
            {
                
            }
        } 
        #endregion
        /// <summary>
        /// Points the default style key at this type, so the control takes its template from the
        /// style keyed by ChannelsController.
        /// </summary>
        static ChannelsController()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ChannelsController), new FrameworkPropertyMetadata(typeof(ChannelsController)));
        }

        public override void OnApplyTemplate()
        {
            // Empties the previous template's combo box before the field is pointed at the new
            // part, so re-applying a template leaves no stale entries.
            if (m_Type != null)
                m_Type.Items.Clear();

            m_Volume = Template.FindName("PART_VOLUME", this) as VolumeControl;
            m_AudioControl = Template.FindName("PART_EQ", this) as AudioFilterControl;
            m_Channels = Template.FindName("PART_CHANNELS", this) as ItemsControl;
            m_Frequency = Template.FindName("PART_FREQ", this) as KSpinControl;
            m_Boost = Template.FindName("PART_BOOST", this) as KSpinControl;
            m_Q = Template.FindName("PART_Q", this) as KSpinControl;
            m_Type = Template.FindName("PART_TYPE", this) as ComboBox;

            if(m_Type != null)
            {
                m_Type.Items.Add(FilterType.LoCut);
                m_Type.Items.Add(FilterType.HiCut);
                m_Type.Items.Add(FilterType.LowPass);
                m_Type.Items.Add(FilterType.BandPass);
                m_Type.Items.Add(FilterType.HighPass);
                m_Type.Items.Add(FilterType.Peaking);
                m_Type.Items.Add(FilterType.Notch);
            }

            m_log = LogManager.GetLog(this.GetType());
            

            // Loaded and Unloaded attach and detach handlers alongside the Channel callback; the
            // flag prevents a double subscription when both run for the same channel.
            Loaded += ChannelsController_Loaded;
            Unloaded += ChannelsController_Unloaded;
            

        }


        /// <summary>
        /// Only a change from false to true makes the sending filter CurrentFilter, so deselecting
        /// a filter leaves CurrentFilter unchanged; a sender that is not an IFilter is ignored.
        /// </summary>
        private void filter_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            if(e.OldValue == false
                && e.NewValue == true)
            {
                IFilter _filter = sender as IFilter;
                if(_filter != null)
                {
                    CurrentFilter = _filter;
                }
            }
        }

        private void ChannelsController_Loaded(object sender, RoutedEventArgs e)
        {
            if (Channel != null)
                RegisterFilterHandlerHelper(Channel);

            
        }

        private void ChannelsController_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Channel != null)
                UnRegisterFilterHandlerHelper(Channel);
            
        }

        /// <summary>
        /// Attaches the handler to every filter, resets each colour to white and enables only the
        /// first; an empty Filters collection just sets the flag.
        /// </summary>
        private void RegisterFilterHandlerHelper(IChannel channel)
        {
            if(m_IsHandlerRegistred == false && channel != null)
            {
                foreach(IFilter _filter in channel.Filters)
                {
                    _filter.SelectionChanged += filter_SelectionChanged;

                    _filter.FilterColor = Colors.White;
                }

                IFilter _firstFilter = channel.Filters.FirstOrDefault();
                if (_firstFilter != null)
                    _firstFilter.IsEnable = true;
                
                
                m_IsHandlerRegistred = true;
            }
        }

        /// <summary>
        /// Detaches the handler and disables every filter, then clears the flag so a later register
        /// call runs again.
        /// </summary>
        private void UnRegisterFilterHandlerHelper(IChannel channel)
        {
            if(m_IsHandlerRegistred == true && channel != null)
            {
                foreach(IFilter _filter in channel.Filters)
                {
                    _filter.SelectionChanged -= filter_SelectionChanged;
                    _filter.IsEnable = false;
                }

                
                m_IsHandlerRegistred = false;
            }
        }
    }
}
