/*
 * Carries the outcome of reading a factory preset: an integer result code, the parsed
 * FactoryPresetInfo and, optionally, the raw bytes. All three are fixed at construction through
 * private setters.
 */
using System;
using System.Collections.Generic;
using MelviLix.Devices.BRD28K.Presets;

namespace MelviLix.Devices.BRD28K
{
	public class ReadFactoryPresetCompletedEventArgs : EventArgs
	{
		private int m_Result;
		public int Result
		{
			get { return m_Result; }
			private set { m_Result = value; }
		}

		private FactoryPresetInfo m_Preset;
		public FactoryPresetInfo Preset
		{
			get { return m_Preset; }
			private set { m_Preset = value; }
		}

		private List<byte> m_PresetRawData = null;
		public List<byte> PresetRawData{
			get { return m_PresetRawData; }
			private set { m_PresetRawData = value; }
		}

		/// <summary>
		/// PresetRawData stays null with this constructor, so consumers must check it before use.
		/// </summary>
		public ReadFactoryPresetCompletedEventArgs(int result, FactoryPresetInfo preset)
		{
			Result = result;
			Preset = preset;
		}

		public ReadFactoryPresetCompletedEventArgs(int result, FactoryPresetInfo preset, List<byte> presetRawData)
		{
			Result = result;
			Preset = preset;
			PresetRawData = presetRawData;
		}
	}
}
