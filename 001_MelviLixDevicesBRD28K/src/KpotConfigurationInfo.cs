/*
 * Plain settings for a KPot configuration: a Min/Max range and a list of managed parameters, each
 * holding an enable flag and a selected KPots value.
 */
using System.Collections.Generic;

namespace MelviLix.Devices.BRD28K
{
    public class KpotConfigurationInfo
    {
        List<KpotManagedParameter> m_ManagedParameters;
        float m_Min;
        float m_Max;

        public List<KpotManagedParameter> ManagedParameters
        {
            get
            {
                return m_ManagedParameters;
            }
            private set
            {
                m_ManagedParameters = value;
            }
        }

        /// <summary>
        /// Min and Max are stored as given; nothing here checks that Min is below Max.
        /// </summary>
        public float Min
        {
            get
            {
                return m_Min;
            }
            set
            {
                m_Min = value;
            }
        }

        public float Max
        {
            get
            {
                return m_Max;
            }
            set
            {
                m_Max = value;
            }
        }
    
        /// <summary>
        /// Construction always yields exactly eight entries, each with IsEnable false and
        /// SelectedKPot at the default value of KPots. The list itself stays mutable, so the count
        /// of eight is not enforced afterwards.
        /// </summary>
        public KpotConfigurationInfo()
        {
            ManagedParameters = new List<KpotManagedParameter>(8);
            for (int i = 0; i < 8; i++)
                ManagedParameters.Add(new KpotManagedParameter());
        }

    }

    public class KpotManagedParameter
    {
        bool m_IsEnable;
        KPots m_SelectedKPot;

        public bool IsEnable
        {
            get
            {
                return m_IsEnable;
            }
            set
            {
                m_IsEnable = value;
            }
        }

        public KPots SelectedKPot
        {
            get
            {
                return m_SelectedKPot;
            }
            set
            {
                m_SelectedKPot = value;
            }
        }
    }
}
