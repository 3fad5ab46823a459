/*
 * A non-shared MEF-exported view model for the "Channels" screen that tracks which input channel
 * is selected and copies one channel's filter and volume settings onto another. Initialization
 * selects the first input channel. Copy remembers the current channel and enables pasting. Paste
 * walks the remembered channel's filters by index, asking the device model to change each
 * destination filter's type before copying its frequency, boost and Q, then copies the volume.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;

using MelviLix.Audio.Components;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;

namespace MelviLix.Devices.BRD28K.UI.ViewModels
{
	[Export(typeof(ChannelsViewModel))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class ChannelsViewModel : Brd28kUIViewModelBase
	{
		#region FIELDS

		private object m_currentChannel;
		private SigmaChannelViewModel m_ClipBoard;
		private bool m_CanPaste;

		#endregion

		#region PROPERTIES

		public object CurrentChannel
		{
			get { return m_currentChannel; }
			set
			{
				m_currentChannel = value;
				NotifyOfPropertyChange(() => CurrentChannel);
			}
		}

		public bool CanPaste
		{
			get
			{
				return m_CanPaste;
			}

			private set
			{
				m_CanPaste = value;
			}
		}

		#endregion

		#region OVERRIDED METHODS

		public override uint UIGuid
		{
			get { return 0x1E; }
		}

		public override string Name
		{
			get { return "Channels"; }
		}

		#endregion

		#region EVENT HANDLERS
		#endregion

		#region SUPPORT ROUTINES

		protected override void OnInitialize()
		{
			// FirstOrDefault yields null when there are no input channels, leaving nothing
			// selected.
			CurrentChannel = ViewModel.InputChannels.FirstOrDefault();

			base.OnInitialize();
		}

		protected override void OnActivate()
		{
			var chan = CurrentChannel;

			// Clearing and restoring the selection makes bound selectors see a change and show the
			// channel again on reactivation.
			CurrentChannel = null;
			CurrentChannel = chan;

			NotifyOfPropertyChange(() => CurrentChannel);

			base.OnActivate();
		}

		protected override void OnDeactivate(bool close)
		{
			base.OnDeactivate(close);
		}

		#endregion

		#region ACTIONS

		public void Copy()
		{
			// A selection that is not a SigmaChannelViewModel leaves the clipboard null, so Paste
			// returns early even though CanPaste is true.
			m_ClipBoard = CurrentChannel as SigmaChannelViewModel;
			CanPaste = true;
			NotifyOfPropertyChange(() => CanPaste);
		}

		public async void Paste()
		{
			var dest = CurrentChannel as SigmaChannelViewModel;
			if (m_ClipBoard == null)
				return;

			var m = ViewModel.GetModel() as BRD28KBaseModel;
			// Filters are paired by index, so the destination needs at least as many filters as
			// the copied channel.
			for (int i = 0; i < m_ClipBoard.Filters.Count; i++)
			{
				var df = dest.Filters[i] as SigmaFilterViewModel;
				// The type change is awaited before Freq, Boost and Q are set, so those values
				// land on the filter after its new type is applied.
				await m.ChangeFilterType(df.ParamFrequency.DspID, df.ParamFrequency.ParamId, (FilterType)m_ClipBoard.Filters[i].Type);
				dest.Filters[i].Freq = m_ClipBoard.Filters[i].Freq;
				dest.Filters[i].Boost = m_ClipBoard.Filters[i].Boost;
				dest.Filters[i].Q = m_ClipBoard.Filters[i].Q;
			}

			dest.Volume = m_ClipBoard.Volume;
		}

		#endregion

	}
}
