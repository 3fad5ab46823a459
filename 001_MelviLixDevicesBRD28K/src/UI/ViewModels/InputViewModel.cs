/*
 * A non-shared MEF-exported view model for the "Input" screen that selects an input channel and
 * pastes one channel's filter and volume settings onto another. It differs from the channels
 * screen in how paste is enabled. Every change of CurrentChannel recomputes CanPaste, which is
 * true only when something was copied and a different channel is now selected. Paste copies each
 * filter's type through the device model, then its frequency, boost and Q, then the volume.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using MelviLix.Audio.Components;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;

namespace MelviLix.Devices.BRD28K.UI.ViewModels
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export(typeof(InputViewModel))]
	public class InputViewModel : Brd28kUIViewModelBase
	{
		#region FIELDS

		private object m_currentChannel;
		private SigmaChannelViewModel m_ClipBoard;
		private bool m_canPaste;

		#endregion

		#region PROPERTIES

		public object CurrentChannel
		{
			get { return m_currentChannel; }
			set
			{
				m_currentChannel = value;
				// Example: copy channel A gives false; selecting B gives true; selecting A again
				// gives false.
				if (m_ClipBoard == null || m_ClipBoard == value)
					CanPaste = false;
				else
					CanPaste = true;
				NotifyOfPropertyChange(() => CanPaste);
				NotifyOfPropertyChange(() => CurrentChannel);
			}
		}

		public bool CanPaste
		{
			get
			{
				return m_canPaste;
			}

			private set
			{
				m_canPaste = value;
			}
		}

		#endregion

		#region OVERRIDED METHODS

		public override uint UIGuid
		{
			get { return 0x1C; }
		}

		public override string Name
		{
			get { return "Input"; }
		}

		#endregion

		#region EVENT HANDLERS
		#endregion

		#region SUPPORT ROUTINES

		protected override void OnInitialize()
		{
			CurrentChannel = ViewModel.InputChannels.FirstOrDefault();

			base.OnInitialize();
		}

		protected override void OnActivate()
		{
			var chan = CurrentChannel;

			// Passing through null and back reruns the CanPaste check and re-raises both
			// notifications for the restored channel.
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
			m_ClipBoard = CurrentChannel as SigmaChannelViewModel;
			// Paste stays disabled right after copying and becomes available only once a different
			// channel is selected.
			CanPaste = false;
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
				// Each filter's type change on the model is awaited before its other values are
				// written, so filters are updated strictly one after another.
				await m.ChangeFilterType(df.ParamFrequency.DspID, df.ParamFrequency.ParamId, (FilterType)m_ClipBoard.Filters[i].Type);
				dest.Filters[i].Freq = m_ClipBoard.Filters[i].Freq;
				dest.Filters[i].Boost = m_ClipBoard.Filters[i].Boost;
				dest.Filters[i].Q = m_ClipBoard.Filters[i].Q;
			}

			// Volume is copied last, after every filter has been processed.
			dest.Volume = m_ClipBoard.Volume;
		}

		#endregion

	}
}
