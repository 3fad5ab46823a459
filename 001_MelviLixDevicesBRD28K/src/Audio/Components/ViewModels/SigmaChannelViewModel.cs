/*
 * Channel view models whose Volume is backed by a SigmaParameterViewModel and which can be linked
 * to other channels. Setting Volume writes the parameter and reports the change through the base
 * class, while a change raised by the parameter itself only refreshes the binding. Linking a
 * channel links its filters pair by pair, by position, and links its volume parameter to the other
 * channel's. It also marks the other channel IsLinked and tracks through IsSomeOneLinedWhitMe
 * whether this channel still has partners. The output variant adds a polarity parameter and
 * inherits the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using MelviLix.Audio.Components;
using MelviLix.Audio.Components.ViewModels;

namespace MelviLix.Devices.BRD28K.Audio.Components.ViewModels
{
    public class SigmaChannelViewModel : ChannelViewModel , ILinkable<SigmaChannelViewModel>
    {
        /// <summary>
        /// Channels this one was linked to; Add accepts duplicates, and Unlink removes one
        /// occurrence per call.
        /// </summary>
        private List<SigmaChannelViewModel> m_LinkedEntities = new List<SigmaChannelViewModel>();

        public SigmaParameterViewModel ParamVolume
        {
            get;
            set;
        }

        public override double Volume
        {
            get
            {
                return ParamVolume.Value;
            }
            set
            {
                double oldVolume = ParamVolume.Value;

                // The cast to float can round the double, but OnVolumeChanged still receives the
                // uncast value.
                ParamVolume.Value = (float)value;

                OnVolumeChanged(oldVolume, value);
            }
        }

        public List<SigmaParameterViewModel> ChannelParameters
        {
            get;
            private set;
        }

        /// <summary>
        /// Filters are copied in the given order, which LinkWith and Unlink rely on to pair filters
        /// by index with the other channel.
        /// </summary>
        public SigmaChannelViewModel(SigmaParameterViewModel volumeParameter, IEnumerable<SigmaFilterViewModel> filters)
        {
            this.IsEnabled = true;
            this.ParamVolume = volumeParameter;
            this.Filters = new List<IFilter>(filters);

            ParamVolume.ValueChanged += ParamVolume_ValueChanged;
        }

        /**
         * Gestisce la segnalazione del cambio di messaggio per il volume
         * **/
        void ParamVolume_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<float> e)
        {
            // Only raises a property change; OnVolumeChanged runs only for sets made through
            // Volume.
            NotifyOfPropertyChange(() => Volume);

            
        }

        /// <summary>
        /// The other channel must have at least as many filters as this one, and each filter on
        /// both sides must be a SigmaFilterViewModel; otherwise ElementAt throws or the as cast
        /// gives null.
        /// </summary>
        public void LinkWith(SigmaChannelViewModel objectToLink)
        {
            m_LinkedEntities.Add(objectToLink);
            objectToLink.IsLinked = true;

            for (int i = 0; i < Filters.Count(); i++)
            {
                SigmaFilterViewModel thisFilter = Filters.ElementAt(i) as SigmaFilterViewModel;
                SigmaFilterViewModel linkedChannelFilter = objectToLink.Filters.ElementAt(i) as SigmaFilterViewModel;

                thisFilter.LinkWith(linkedChannelFilter);
            }

            ParamVolume.LinkWith(objectToLink.ParamVolume);

            // As in Unlink, a change notification is raised here for IsSomeOneLinedWhitMe.
            m_IsSomeOneLinedWhitMe = true;

            NotifyOfPropertyChange(() => IsSomeOneLinedWhitMe);
        }

        /// <summary>
        /// Undoes, for one partner, the filter and volume links made by LinkWith; with two
        /// partners, the first call returns at the count check, so IsSomeOneLinedWhitMe stays true
        /// until the last partner goes.
        /// </summary>
        public void Unlink(SigmaChannelViewModel objectToLink)
        {

            for (int i = 0; i < Filters.Count(); i++)
            {
                SigmaFilterViewModel thisFilter = Filters.ElementAt(i) as SigmaFilterViewModel;
                SigmaFilterViewModel linkedChannelFilter = objectToLink.Filters.ElementAt(i) as SigmaFilterViewModel;

                thisFilter.Unlink(linkedChannelFilter);
            }

            ParamVolume.Unlink(objectToLink.ParamVolume);

            m_LinkedEntities.Remove(objectToLink);
            objectToLink.IsLinked = false;

            if (m_LinkedEntities.Count > 0)
                return;

            m_IsSomeOneLinedWhitMe = false;

            NotifyOfPropertyChange(() => IsSomeOneLinedWhitMe);
        }

        /// <summary>
        /// Each filter and the volume parameter drop all their links through their own UnlinkAll,
        /// then every partner's IsLinked is reset; unlike Unlink, the notification is always
        /// raised.
        /// </summary>
        public void UnlinkAll()
        {
            for (int i = 0; i < Filters.Count(); i++)
            {
                SigmaFilterViewModel thisFilter = Filters.ElementAt(i) as SigmaFilterViewModel;

                thisFilter.UnlinkAll();
            }

            ParamVolume.UnlinkAll();

            m_LinkedEntities.ForEach(x => x.IsLinked = false);
            m_LinkedEntities.Clear();
            m_IsSomeOneLinedWhitMe = false;

            NotifyOfPropertyChange(() => IsSomeOneLinedWhitMe);
        }

        public IList<SigmaChannelViewModel> LinkedEntities
        {
            get { return m_LinkedEntities; }
        }

        private bool m_IsLinked = false;
        public bool IsLinked
        {
            get
            {
                return m_IsLinked;
            }
            set
            {
                m_IsLinked = value;
                NotifyOfPropertyChange(() => IsLinked);
            }
        }

        private bool m_IsSomeOneLinedWhitMe = false;
        public bool IsSomeOneLinedWhitMe
        {
            get
            {
                return m_IsSomeOneLinedWhitMe;
            }
        }
    }

    /// <summary>
    /// Same volume, filters and linking as the base, plus a polarity parameter that is stored but
    /// not linked by LinkWith.
    /// </summary>
    public class SigmaOutputChannelViewModel : SigmaChannelViewModel
    {
        public SigmaParameterViewModel Polarity
        {
            get;
            private set;
        }

        public SigmaOutputChannelViewModel(SigmaParameterViewModel volumeParameter, SigmaParameterViewModel polarityParameter, IEnumerable<SigmaFilterViewModel> filters)
            : base(volumeParameter, filters)
        {
            this.Polarity = polarityParameter;
        }
    }

}
