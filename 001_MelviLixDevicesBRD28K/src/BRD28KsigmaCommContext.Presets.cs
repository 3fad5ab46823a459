/*
 * Carries the outcome of reading a factory preset header: an integer result code and the
 * FactoryPresetHeaderInfo, both set once in the constructor through private setters.
 */
using MelviLix.Devices.BRD28K;
using System;
using MelviLix.Devices.BRD28K.Presets;
namespace MelviLix.Devices.BRD28K
{
	public class ReadFactoryPresetHeaderCompletedEventArgs : EventArgs
	{
		private int m_Result;
		public int Result
		{
			get { return m_Result; }
			private set { m_Result = value; }
		}

		private FactoryPresetHeaderInfo m_Header;
		public FactoryPresetHeaderInfo Header
		{
			get { return m_Header; }
			private set { m_Header = value; }
		}

		public ReadFactoryPresetHeaderCompletedEventArgs(int result, Guid tagid, FactoryPresetHeaderInfo header)
		{
			Result = result;
			Header = header;
		}
	}
}
