/*
 * Carries the outcome of reading a factory preset attribute: an integer result code and the
 * FactoryPresetAttributeInfo, set once by the constructor and read-only to consumers.
 */
using System;
using MelviLix.Devices.BRD28K.Presets;

namespace MelviLix.Devices.BRD28K
{
	public class ReadFactoryPresetAttributeCompletedEventArgs : EventArgs
	{
		private int m_Result;
		public int Result
		{
			get { return m_Result; }
			private set { m_Result = value; }
		}

		private FactoryPresetAttributeInfo m_Attribute;
		public FactoryPresetAttributeInfo Attribute
		{
			get { return m_Attribute; }
			private set { m_Attribute = value; }
		}

		public ReadFactoryPresetAttributeCompletedEventArgs(int result, Guid tagid, FactoryPresetAttributeInfo attribute)
		{
			Result = result;
			Attribute = attribute;
		}
		
	}
	
}
