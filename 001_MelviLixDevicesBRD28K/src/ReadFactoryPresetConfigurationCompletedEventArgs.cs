/*
 * Carries the outcome of reading a factory preset user configuration: an integer result code, the
 * FactoryPresetUserConfigurationInfo and an int Id passed alongside it, all set once in the
 * constructor.
 */
using System;
using MelviLix.Devices.BRD28K.Presets;

namespace MelviLix.Devices.BRD28K
{
	public class ReadFactoryPresetConfigurationCompletedEventArgs : EventArgs
	{
		private int m_Result;
		public int Result
		{
			get { return m_Result; }
			private set { m_Result = value; }
		}

		private FactoryPresetUserConfigurationInfo m_Configuration;
		public FactoryPresetUserConfigurationInfo Configuration
		{
			get { return m_Configuration; }
			private set { m_Configuration = value; }
		}

		/// <summary>
		/// Id is stored exactly as passed; nothing here checks it against the configuration.
		/// </summary>
		private int m_Id;
		public int Id
		{
			get { return m_Id; }
			private set { m_Id = value; }
		}

		public ReadFactoryPresetConfigurationCompletedEventArgs(int result, Guid tagid, FactoryPresetUserConfigurationInfo configuration, int id)
		{
			Result = result;
			Configuration = configuration;
			Id = id;
		}
	}
}
