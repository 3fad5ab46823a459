/*
 * Holds the attributes of one preset as plain get/set properties with no validation;
 * FactoryOutputConfigurationViewModel reads Pow, ImpLow, ImpHi and Type to pick impedances,
 * quantities and pairing partners.
 */
using System;
using Core.Framework.Utility;

namespace MelviLix.Devices.BRD28K.Presets
{
    /// <summary>
    /// Describes the attributes of a factory preset
    /// </summary>
    public class FactoryPresetAttributeInfo
    {
        /// <summary>
        /// The field widths bound the values: Pow and Pf range from 0 to 65535, and the byte fields
        /// from 0 to 255.
        /// </summary>
        ushort m_Pow;
        /// <summary>
        /// ImpLow is a divisor in FactoryOutputConfigurationViewModel's impedance rule, where 0
        /// produces an infinite float quotient.
        /// </summary>
        byte m_ImpLow;
        byte m_ImpHi;
        /// <summary>
        /// Presets whose Type differs from the chosen speaker's are the ones offered as pairing
        /// partners.
        /// </summary>
        byte m_Type;
        ushort m_Pf;
        byte m_Sensibility;
        float m_AdjustamentFactor;
        string m_DummyData;

        public ushort Pow
        {
            get
            {
                return m_Pow;
            }
            set
            {
                m_Pow = value;
            }
        }

        public byte ImpLow
        {
            get
            {
                return m_ImpLow;
            }
            set
            {
                m_ImpLow = value;
            }
        }

        public byte ImpHi
        {
            get
            {
                return m_ImpHi;
            }
            set
            {
                m_ImpHi = value;
            }
        }

        public byte Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }

        public ushort Pf
        {
            get
            {
                return m_Pf;
            }
            set
            {
                m_Pf = value;
            }
        }

        public byte Sensibility
        {
            get
            {
                return m_Sensibility;
            }
            set
            {
                m_Sensibility = value;
            }
        }

        public float AdjustamentFactor
        {
            get
            {
                return m_AdjustamentFactor;
            }
            set
            {
                m_AdjustamentFactor = value;
            }
        }

        public string DummyData
        {
            get
            {
                return m_DummyData;
            }
            set
            {
                m_DummyData = value;
            }
        }

        /// <summary>
        /// DummyData starts as an empty string rather than null; every other property starts at its
        /// type's zero value.
        /// </summary>
        public FactoryPresetAttributeInfo()
        {
            DummyData = string.Empty;
        }
    }
}
