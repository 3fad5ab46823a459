/*
 * Extends the generic float parameter with a DSP id, a parameter id and integer Type and SubType
 * fields. Assigning Type raises TypeChanged with the old and new values on every assignment, even
 * when they are equal, and then the property notification; SubType only notifies. Constructors
 * without ids set both ids to 0, and those taking a callback hand it to the base class.
 */
using System;
using System.Windows;
using MelviLix.Audio.Components.ViewModels;
using MelviLix.Audio.Components;

namespace MelviLix.Devices.BRD28K.Audio.Components.ViewModels
{
	public class SigmaParameterViewModel : ParameterViewModel<float>
	{
		private int m_Type;
		private int m_SubType;
		private int m_DspID;
		private int m_ParamId;

		public event EventHandler<RoutedPropertyChangedEventArgs<int>> TypeChanged;

		protected virtual void OnTypeChanged(int oldValue, int newValue)
		{
			if (TypeChanged != null)
			{
				TypeChanged(this, new RoutedPropertyChangedEventArgs<int>(oldValue, newValue));
			}
		}

		public int DspID
		{
			get { return m_DspID; }
			set { m_DspID = value; }
		}

		public int ParamId
		{
			get { return m_ParamId; }
			set { m_ParamId = value; }
		}

		public int Type 
		{
			get { return m_Type; }
			// TypeChanged fires before NotifyOfPropertyChange, so listeners such as a filter's
			// handler run before bindings refresh.
			set { int oldvalue = m_Type; m_Type = value; OnTypeChanged(oldvalue, value); NotifyOfPropertyChange(() => Type); }
		}
		public int SubType 
		{
			get { return m_SubType; }
			set {m_SubType = value; NotifyOfPropertyChange(() => SubType);}
		}
		
		public SigmaParameterViewModel(int dspid, int paramid) 
		{
			 m_DspID = dspid;
			 m_ParamId = paramid;
		}

		public SigmaParameterViewModel(int dspid, int paramid, Action<IParameter, float> actionOnValueChanged)
			: base(actionOnValueChanged)
		{
			m_DspID = dspid;
			m_ParamId = paramid;
		}

		public SigmaParameterViewModel(Action<IParameter, float> actionOnValueChanged)
			: base(actionOnValueChanged)
		{
			m_DspID = 0;
			m_ParamId = 0;
		}

		public SigmaParameterViewModel() 
		{
			m_DspID = 0;
			m_ParamId = 0;
		}
		
	}
}
