/*
 * Carries the outcome of a Kpot configuration read: an integer result code and the
 * KpotConfigurationInfo that was read, both fixed at construction and read-only afterwards.
 */
using MelviLix.Devices.BRD28K;
using System;
namespace MelviLix.Devices.BRD28K
{
	public class ReadKpotConfigCompletedEventArgs : EventArgs
	{
		private int m_Result;
		public int Result
		{
			get { return m_Result; }
			private set { m_Result = value; }
		}

		private KpotConfigurationInfo m_Data;
		public KpotConfigurationInfo Data
		{
			get { return m_Data; }
			private set { m_Data = value; }
		}

		public ReadKpotConfigCompletedEventArgs(int result, Guid tagid, KpotConfigurationInfo data)
		{
			m_Data = data;
			m_Result = result;
		}
	}
}
