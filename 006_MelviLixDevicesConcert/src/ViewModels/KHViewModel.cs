/*
 * A view model for a Concert device, created fresh for each import, that turns DSP parameters on
 * the device into user-facing sub-view models and keeps temperature and protection readouts
 * current. The constructor fills a voltage-to-temperature lookup table and creates the temperature
 * and protection components. SetModel then runs the base setup and builds the user input channel,
 * factory channel, crossovers, compressor chain, routing mutes, polarity and LED from fixed
 * parameter addresses on DspA and DspB. ADC read events are converted into temperatures by
 * interpolating in that table, or into protection flags by a threshold. Exported presets are
 * parsed to validate them before the raw bytes are written to disk.
 */
using Core.Framework.Services.Device;
using Core.Framework.Utility;
using MelviLix.Audio.Components;
using MelviLix.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K.Presets;
using MelviLix.Devices.Concert;
using MelviLix.Protocols.Zalsara;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MelviLix.Devices.Concert.ViewModels
{
    /// <summary>
    /// NonShared makes the MEF container build a separate instance for every import, so each device
    /// gets its own view model, lookup table and components.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(KHViewModel))]
    public class KHViewModel : KHViewModelBase
    {
        #region Private Consts

        /// <summary>
        /// Each address is an index into the Parameters of one particular DSP, and the same number
        /// can mean different things on DspA and DspB. For example, 12 is the AES 1 mute on DspB
        /// but the output 1 crossover filter 1 boost on DspA. Check which DSP a constant is read
        /// from in SetModel before reusing it.
        /// </summary>
        private static readonly int CONCERT_ROUTING_IN1_MUTE_ADDR = 6;
        private static readonly int CONCERT_ROUTING_IN2_MUTE_ADDR = 7;
        private static readonly int CONCERT_ROUTING_AES1_MUTE_ADDR = 12;
        private static readonly int CONCERT_ROUTING_AES2_MUTE_ADDR = 13;
        /// <summary>
        /// These FIR routing addresses, together with the input 1 and input 2 mutes at 6 and 7, are
        /// read from DspA. The AES and main mutes at 12, 13 and 14 are read from DspB.
        /// </summary>
        private static readonly int CONCERT_ROUTING_FIR1_MUTE_ADDR = 2;
        private static readonly int CONCERT_ROUTING_FIR2_MUTE_ADDR = 3;
        private static readonly int CONCERT_ROUTING_FIR1BYPASS_MUTE_ADDR = 4;
        private static readonly int CONCERT_ROUTING_FIR2BYPASS_MUTE_ADDR = 5;
        private static readonly int CONCERT_ROUTING_MAIN_MUTE_ADDR = 14;
        /// <summary>
        /// The factory block lives on DspB. Its six filters and four crossover filters use 50 to 79
        /// in steps of three. The level, delay, phase and compressor addresses follow at 93 to 104,
        /// with LEVEL1 placed last at 104.
        /// </summary>
        private static readonly int CONCERT_FACTORY_F1_FREQ_ADDR = 50;
        private static readonly int CONCERT_FACTORY_F1_BOOST_ADDR = 51;
        private static readonly int CONCERT_FACTORY_F1_Q_ADDR = 52;
        private static readonly int CONCERT_FACTORY_F2_FREQ_ADDR = 53;
        private static readonly int CONCERT_FACTORY_F2_BOOST_ADDR = 54;
        private static readonly int CONCERT_FACTORY_F2_Q_ADDR = 55;
        private static readonly int CONCERT_FACTORY_F3_FREQ_ADDR = 56;
        private static readonly int CONCERT_FACTORY_F3_BOOST_ADDR = 57;
        private static readonly int CONCERT_FACTORY_F3_Q_ADDR = 58;
        private static readonly int CONCERT_FACTORY_F4_FREQ_ADDR = 59;
        private static readonly int CONCERT_FACTORY_F4_BOOST_ADDR = 60;
        private static readonly int CONCERT_FACTORY_F4_Q_ADDR = 61;
        private static readonly int CONCERT_FACTORY_F5_FREQ_ADDR = 62;
        private static readonly int CONCERT_FACTORY_F5_BOOST_ADDR = 63;
        private static readonly int CONCERT_FACTORY_F5_Q_ADDR = 64;
        private static readonly int CONCERT_FACTORY_F6_FREQ_ADDR = 65;
        private static readonly int CONCERT_FACTORY_F6_BOOST_ADDR = 66;
        private static readonly int CONCERT_FACTORY_F6_Q_ADDR = 67;
        private static readonly int CONCERT_FACTORY_CROSS_F1_FREQ_ADDR = 68;
        private static readonly int CONCERT_FACTORY_CROSS_F1_BOOST_ADDR = 69;
        private static readonly int CONCERT_FACTORY_CROSS_F1_Q_ADDR = 70;
        private static readonly int CONCERT_FACTORY_CROSS_F2_FREQ_ADDR = 71;
        private static readonly int CONCERT_FACTORY_CROSS_F2_BOOST_ADDR = 72;
        private static readonly int CONCERT_FACTORY_CROSS_F2_Q_ADDR = 73;
        private static readonly int CONCERT_FACTORY_CROSS_F3_FREQ_ADDR = 74;
        private static readonly int CONCERT_FACTORY_CROSS_F3_BOOST_ADDR = 75;
        private static readonly int CONCERT_FACTORY_CROSS_F3_Q_ADDR = 76;
        private static readonly int CONCERT_FACTORY_CROSS_F4_FREQ_ADDR = 77;
        private static readonly int CONCERT_FACTORY_CROSS_F4_BOOST_ADDR = 78;
        private static readonly int CONCERT_FACTORY_CROSS_F4_Q_ADDR = 79;
        private static readonly int CONCERT_FACTORY_LEVEL1_ADDR = 104;
        private static readonly int CONCERT_FACTORY_DELAY1_ADDR = 93;
        private static readonly int CONCERT_FACTORY_PHASE1_ADDR = 94;
        private static readonly int CONCERT_FACTORY_HR_RMSTC_ADDR = 95;
        private static readonly int CONCERT_FACTORY_HR_HOLD_ADDR = 96;
        private static readonly int CONCERT_FACTORY_HR_DECAY_ADDR = 97;
        private static readonly int CONCERT_FACTORY_HR_CURVE_ADDR = 98;
        private static readonly int CONCERT_FACTORY_PK_HOLD_ADDR = 99;
        private static readonly int CONCERT_FACTORY_PK_DECAY_ADDR = 100;
        private static readonly int CONCERT_FACTORY_PK_CURVE_ADDR = 101;
        private static readonly int CONCERT_FACTORY_LEVEL2_ADDR = 102;
        private static readonly int CONCERT_FACTORY_LEVEL3_ADDR = 103;
        private static readonly int CONCERT_FACTORY_DSP = 1;
        /// <summary>
        /// The user input block on DspB runs from 20 to 49: eight frequency/boost/Q triples, then
        /// four RMS compressor values, a level and a phase. Only the triples, the level and the
        /// phase are read in SetModel.
        /// </summary>
        private static readonly int CONCERT_USER_F1_FREQ_ADDR = 20;
        private static readonly int CONCERT_USER_F1_BOOST_ADDR = 21;
        private static readonly int CONCERT_USER_F1_Q_ADDR = 22;
        private static readonly int CONCERT_USER_F2_FREQ_ADDR = 23;
        private static readonly int CONCERT_USER_F2_BOOST_ADDR = 24;
        private static readonly int CONCERT_USER_F2_Q_ADDR = 25;
        private static readonly int CONCERT_USER_F3_FREQ_ADDR = 26;
        private static readonly int CONCERT_USER_F3_BOOST_ADDR = 27;
        private static readonly int CONCERT_USER_F3_Q_ADDR = 28;
        private static readonly int CONCERT_USER_F4_FREQ_ADDR = 29;
        private static readonly int CONCERT_USER_F4_BOOST_ADDR = 30;
        private static readonly int CONCERT_USER_F4_Q_ADDR = 31;
        private static readonly int CONCERT_USER_F5_FREQ_ADDR = 32;
        private static readonly int CONCERT_USER_F5_BOOST_ADDR = 33;
        private static readonly int CONCERT_USER_F5_Q_ADDR = 34;
        private static readonly int CONCERT_USER_F6_FREQ_ADDR = 35;
        private static readonly int CONCERT_USER_F6_BOOST_ADDR = 36;
        private static readonly int CONCERT_USER_F6_Q_ADDR = 37;
        private static readonly int CONCERT_USER_F7_FREQ_ADDR = 38;
        private static readonly int CONCERT_USER_F7_BOOST_ADDR = 39;
        private static readonly int CONCERT_USER_F7_Q_ADDR = 40;
        private static readonly int CONCERT_USER_F8_FREQ_ADDR = 41;
        private static readonly int CONCERT_USER_F8_BOOST_ADDR = 42;
        private static readonly int CONCERT_USER_F8_Q_ADDR = 43;
        private static readonly int CONCERT_USER_HR_RMSTC_ADDR = 44;
        private static readonly int CONCERT_USER_HR_HOLD_ADDR = 45;
        private static readonly int CONCERT_USER_HR_DECAY_ADDR = 46;
        private static readonly int CONCERT_USER_HR_CURVE_ADDR = 47;
        private static readonly int CONCERT_USER_LEVEL1_ADDR = 48;
        private static readonly int CONCERT_USER_PHASE1_ADDR = 49;
        /// <summary>
        /// Output 3 crossover on DspB. The delay and filters 1 to 4 occupy 140 to 152, while
        /// filters 5 and 6 sit apart at 183 to 188, so the block is not contiguous.
        /// </summary>
        private static readonly int CONCERT_XOVERB1_DELAY_ADDR = 140;
        private static readonly int CONCERT_XOVERB1_F1_FREQ_ADDR = 141;
        private static readonly int CONCERT_XOVERB1_F1_BOOST_ADDR = 142;
        private static readonly int CONCERT_XOVERB1_F1_Q_ADDR = 143;
        private static readonly int CONCERT_XOVERB1_F2_FREQ_ADDR = 144;
        private static readonly int CONCERT_XOVERB1_F2_BOOST_ADDR = 145;
        private static readonly int CONCERT_XOVERB1_F2_Q_ADDR = 146;
        private static readonly int CONCERT_XOVERB1_F3_FREQ_ADDR = 147;
        private static readonly int CONCERT_XOVERB1_F3_BOOST_ADDR = 148;
        private static readonly int CONCERT_XOVERB1_F3_Q_ADDR = 149;
        private static readonly int CONCERT_XOVERB1_F4_FREQ_ADDR = 150;
        private static readonly int CONCERT_XOVERB1_F4_BOOST_ADDR = 151;
        private static readonly int CONCERT_XOVERB1_F4_Q_ADDR = 152;
        private static readonly int CONCERT_XOVERB1_F5_FREQ_ADDR = 183;
        private static readonly int CONCERT_XOVERB1_F5_BOOST_ADDR = 184;
        private static readonly int CONCERT_XOVERB1_F5_Q_ADDR = 185;
        private static readonly int CONCERT_XOVERB1_F6_FREQ_ADDR = 186;
        private static readonly int CONCERT_XOVERB1_F6_BOOST_ADDR = 187;
        private static readonly int CONCERT_XOVERB1_F6_Q_ADDR = 188;
        /// <summary>
        /// Output 4 crossover on DspB. Delay and filters 1 to 4 use 170 to 182, and filters 5 and 6
        /// use 195 to 200.
        /// </summary>
        private static readonly int CONCERT_XOVERB2_DELAY_ADDR = 170;
        private static readonly int CONCERT_XOVERB2_F1_FREQ_ADDR = 171;
        private static readonly int CONCERT_XOVERB2_F1_BOOST_ADDR = 172;
        private static readonly int CONCERT_XOVERB2_F1_Q_ADDR = 173;
        private static readonly int CONCERT_XOVERB2_F2_FREQ_ADDR = 174;
        private static readonly int CONCERT_XOVERB2_F2_BOOST_ADDR = 175;
        private static readonly int CONCERT_XOVERB2_F2_Q_ADDR = 176;
        private static readonly int CONCERT_XOVERB2_F3_FREQ_ADDR = 177;
        private static readonly int CONCERT_XOVERB2_F3_BOOST_ADDR = 178;
        private static readonly int CONCERT_XOVERB2_F3_Q_ADDR = 179;
        private static readonly int CONCERT_XOVERB2_F4_FREQ_ADDR = 180;
        private static readonly int CONCERT_XOVERB2_F4_BOOST_ADDR = 181;
        private static readonly int CONCERT_XOVERB2_F4_Q_ADDR = 182;
        private static readonly int CONCERT_XOVERB2_F5_FREQ_ADDR = 195;
        private static readonly int CONCERT_XOVERB2_F5_BOOST_ADDR = 196;
        private static readonly int CONCERT_XOVERB2_F5_Q_ADDR = 197;
        private static readonly int CONCERT_XOVERB2_F6_FREQ_ADDR = 198;
        private static readonly int CONCERT_XOVERB2_F6_BOOST_ADDR = 199;
        private static readonly int CONCERT_XOVERB2_F6_Q_ADDR = 200;
        /// <summary>
        /// Output 1 crossover on DspA. Delay and filters 1 to 4 use 10 to 22, and filters 5 and 6
        /// use 36 to 41. These numbers overlap the DspB user block but address a different DSP.
        /// </summary>
        private static readonly int CONCERT_XOVERA1_DELAY_ADDR = 10;
        private static readonly int CONCERT_XOVERA1_F1_FREQ_ADDR = 11;
        private static readonly int CONCERT_XOVERA1_F1_BOOST_ADDR = 12;
        private static readonly int CONCERT_XOVERA1_F1_Q_ADDR = 13;
        private static readonly int CONCERT_XOVERA1_F2_FREQ_ADDR = 14;
        private static readonly int CONCERT_XOVERA1_F2_BOOST_ADDR = 15;
        private static readonly int CONCERT_XOVERA1_F2_Q_ADDR = 16;
        private static readonly int CONCERT_XOVERA1_F3_FREQ_ADDR = 17;
        private static readonly int CONCERT_XOVERA1_F3_BOOST_ADDR = 18;
        private static readonly int CONCERT_XOVERA1_F3_Q_ADDR = 19;
        private static readonly int CONCERT_XOVERA1_F4_FREQ_ADDR = 20;
        private static readonly int CONCERT_XOVERA1_F4_BOOST_ADDR = 21;
        private static readonly int CONCERT_XOVERA1_F4_Q_ADDR = 22;
        private static readonly int CONCERT_XOVERA1_F5_FREQ_ADDR = 36;
        private static readonly int CONCERT_XOVERA1_F5_BOOST_ADDR = 37;
        private static readonly int CONCERT_XOVERA1_F5_Q_ADDR = 38;
        private static readonly int CONCERT_XOVERA1_F6_FREQ_ADDR = 39;
        private static readonly int CONCERT_XOVERA1_F6_BOOST_ADDR = 40;
        private static readonly int CONCERT_XOVERA1_F6_Q_ADDR = 41;
        /// <summary>
        /// Output 2 crossover on DspA. Delay and filters 1 to 4 use 23 to 35, and filters 5 and 6
        /// use 42 to 47, interleaving with the output 1 block.
        /// </summary>
        private static readonly int CONCERT_XOVERA2_DELAY_ADDR = 23;
        private static readonly int CONCERT_XOVERA2_F1_FREQ_ADDR = 24;
        private static readonly int CONCERT_XOVERA2_F1_BOOST_ADDR = 25;
        private static readonly int CONCERT_XOVERA2_F1_Q_ADDR = 26;
        private static readonly int CONCERT_XOVERA2_F2_FREQ_ADDR = 27;
        private static readonly int CONCERT_XOVERA2_F2_BOOST_ADDR = 28;
        private static readonly int CONCERT_XOVERA2_F2_Q_ADDR = 29;
        private static readonly int CONCERT_XOVERA2_F3_FREQ_ADDR = 30;
        private static readonly int CONCERT_XOVERA2_F3_BOOST_ADDR = 31;
        private static readonly int CONCERT_XOVERA2_F3_Q_ADDR = 32;
        private static readonly int CONCERT_XOVERA2_F4_FREQ_ADDR = 33;
        private static readonly int CONCERT_XOVERA2_F4_BOOST_ADDR = 34;
        private static readonly int CONCERT_XOVERA2_F4_Q_ADDR = 35;
        private static readonly int CONCERT_XOVERA2_F5_FREQ_ADDR = 42;
        private static readonly int CONCERT_XOVERA2_F5_BOOST_ADDR = 43;
        private static readonly int CONCERT_XOVERA2_F5_Q_ADDR = 44;
        private static readonly int CONCERT_XOVERA2_F6_FREQ_ADDR = 45;
        private static readonly int CONCERT_XOVERA2_F6_BOOST_ADDR = 46;
        private static readonly int CONCERT_XOVERA2_F6_Q_ADDR = 47;
        /// <summary>
        /// Compressor chain on DspB: three filter triples at 110 to 118, then the level and four
        /// RMS compressor values at 134 to 138.
        /// </summary>
        private static readonly int CONCERT_COMPCHAIN_F1_FREQ_ADDR = 110;
        private static readonly int CONCERT_COMPCHAIN_F1_BOOST_ADDR = 111;
        private static readonly int CONCERT_COMPCHAIN_F1_Q_ADDR = 112;
        private static readonly int CONCERT_COMPCHAIN_F2_FREQ_ADDR = 113;
        private static readonly int CONCERT_COMPCHAIN_F2_BOOST_ADDR = 114;
        private static readonly int CONCERT_COMPCHAIN_F2_Q_ADDR = 115;
        private static readonly int CONCERT_COMPCHAIN_F3_FREQ_ADDR = 116;
        private static readonly int CONCERT_COMPCHAIN_F3_BOOST_ADDR = 117;
        private static readonly int CONCERT_COMPCHAIN_F3_Q_ADDR = 118;
        private static readonly int CONCERT_COMPCHAIN_LEVEL1_ADDR = 134;
        private static readonly int CONCERT_COMPCHAIN_HR_RMSTC_ADDR = 135;
        private static readonly int CONCERT_COMPCHAIN_HR_HOLD_ADDR = 136;
        private static readonly int CONCERT_COMPCHAIN_HR_DECAY_ADDR = 137;
        private static readonly int CONCERT_COMPCHAIN_HR_CURVE_ADDR = 138; 

        #endregion //Private Consts

        #region Public Properties

        #region UserInput
        /// <summary>
        /// Gets the user input channel viewmodel
        /// </summary>
        public SigmaChannelViewModel UserInput { get; private set; }
        #endregion //UserInput

        #region Factory
        /// <summary>
        /// Gets the factory channel viewmodel
        /// </summary>
        public SigmaFactoryChannelViewModel Factory { get; private set; }
        #endregion //Factory

        #region XOverOut1

        /// <summary>
        /// Gets the crossover viewmodel of output 1
        /// </summary>
        public KHXOverViewModel XOverOut1 { get; private set; }

        #endregion //XOverOut1

        #region XOverOut2

        /// <summary>
        /// Gets the crossover viewmodel of output 2
        /// </summary>
        public KHViewModelBase.KHXOverViewModel XOverOut2 { get; private set; }

        #endregion //XOverOut2

        #region XOverOut3

        /// <summary>
        /// Gets the crossover viewmodel of output 3
        /// </summary>
        public KHViewModelBase.KHXOverViewModel XOverOut3 { get; private set; }

        #endregion //XOverOut3

        #region XOverOut4

        /// <summary>
        /// Gets the crossover viewmodel of output 4
        /// </summary>
        public KHViewModelBase.KHXOverViewModel XOverOut4 { get; private set; }

        #endregion //XOverOut4

        #region CompressorChain

        /// <summary>
        /// Gets the compressor chain viewmodel
        /// </summary>
        public KHViewModelBase.CompChainViewModel CompressorChain { get; private set; }

        #endregion //CompressorChain

        #region OutATemp

        /// <summary>
        /// Gets the temperature of output A
        /// </summary>
        public RemoteComponent<double> OutATemp { get; private set; }

        #endregion //OutATemp

        #region OutBTemp

        /// <summary>
        /// Gets the temperature of output B
        /// </summary>
        public RemoteComponent<double> OutBTemp { get; private set; }

        #endregion //OutBTemp

        #region A1Protection

        /// <summary>
        /// Gets the protection state of A1
        /// </summary>
        public RemoteComponent<bool> A1Protection { get; private set; }

        #endregion //A1Protection

        #region A2Protection

        /// <summary>
        /// Gets the protection state of A2
        /// </summary>
        public RemoteComponent<bool> A2Protection { get; private set; }

        #endregion //A2Protection

        #region B1Protection

        /// <summary>
        /// Gets the protection state of B1
        /// </summary>
        public RemoteComponent<bool> B1Protection { get; private set; }

        #endregion //B1Protection

        #region B2Protection

        /// <summary>
        /// Gets the protection state of B2
        /// </summary>
        public RemoteComponent<bool> B2Protection { get; private set; }

        #endregion //B2Protection

        #region Mute

        /// <summary>
        /// Gets the main mute parameter
        /// </summary>
        public SigmaParameterViewModel Mute { get; private set; }

        #endregion //Mute

        #region In1Mute

        /// <summary>
        /// Gets the input 1 mute parameter
        /// </summary>
        public SigmaParameterViewModel In1Mute { get; private set; }

        #endregion //In1Mute

        #region In2Mute

        /// <summary>
        /// Gets the input 2 mute parameter
        /// </summary>
        public SigmaParameterViewModel In2Mute { get; private set; }

        #endregion //In2Mute

        #region AES1Mute

        /// <summary>
        /// Gets the AES 1 mute parameter
        /// </summary>
        public SigmaParameterViewModel AES1Mute { get; private set; }

        #endregion //AES1Mute

        #region AES2Mute

        /// <summary>
        /// Gets the AES 2 mute parameter
        /// </summary>
        public SigmaParameterViewModel AES2Mute { get; private set; }

        #endregion //AES2Mute

        #region FIR1Mute

        /// <summary>
        /// Gets the FIR 1 mute parameter
        /// </summary>
        public SigmaParameterViewModel FIR1Mute { get; private set; }

        #endregion //FIR1Mute

        #region FIR2Mute

        /// <summary>
        /// Gets the FIR 2 mute parameter
        /// </summary>
        public SigmaParameterViewModel FIR2Mute { get; private set; }

        #endregion //FIR2Mute

        #region FIR1BypassMute

        /// <summary>
        /// Gets the FIR 1 bypass mute parameter
        /// </summary>
        public SigmaParameterViewModel FIR1BypassMute { get; private set; }

        #endregion //FIR1BypassMute

        #region FIR2BypassMute

        /// <summary>
        /// Gets the FIR 2 bypass mute parameter
        /// </summary>
        public SigmaParameterViewModel FIR2BypassMute { get; private set; }

        #endregion //FIR2BypassMute

        #region Led

        /// <summary>
        /// Gets the LED component
        /// </summary>
        public RemotableComponent<bool> Led { get; private set; }

        #endregion //Led

        #region MainPolarity

        /// <summary>
        /// Gets the main polarity parameter
        /// </summary>
        public SigmaParameterViewModel MainPolarity { get; private set; }
        #endregion //MainPolarity 
        #endregion //Public Properties

        #region Private Members

        /// <summary>
        /// Maps a temperature key, in steps of 5 from 0 to 95, to a voltage that falls as the key
        /// rises. The ADC handler interpolates between neighbouring entries, and it depends on the
        /// entries staying in this descending-voltage order.
        /// </summary>
        private Dictionary<int, float> m_TempVoltTable;

        #endregion //Private Members

        #region Constructors


        /// <summary>
        /// The temperature and protection components are created here, before SetModel runs,
        /// because SetModel wraps them in display view models and the ADC handler updates them.
        /// Both steps need the instances to exist already.
        /// </summary>
        public KHViewModel()
            : base()
        {
            // There are twenty entries, added in ascending key order. The lookup reads them back
            // through ToList and relies on that insertion order, so a new point must be inserted
            // in its sorted position, not appended at the end.
            m_TempVoltTable = new Dictionary<int, float>();
            m_TempVoltTable.Add(0, 3.86f);
            m_TempVoltTable.Add(5, 3.66f);
            m_TempVoltTable.Add(10, 3.43f);
            m_TempVoltTable.Add(15, 3.20f);
            m_TempVoltTable.Add(20, 2.96f);
            m_TempVoltTable.Add(25, 2.71f);
            m_TempVoltTable.Add(30, 2.47f);
            m_TempVoltTable.Add(35, 2.24f);
            m_TempVoltTable.Add(40, 2.02f);
            m_TempVoltTable.Add(45, 1.82f);
            m_TempVoltTable.Add(50, 1.63f);
            m_TempVoltTable.Add(55, 1.46f);
            m_TempVoltTable.Add(60, 1.30f);
            m_TempVoltTable.Add(65, 1.16f);
            m_TempVoltTable.Add(70, 1.04f);
            m_TempVoltTable.Add(75, 0.93f);
            m_TempVoltTable.Add(80, 0.83f);
            m_TempVoltTable.Add(85, 0.75f);
            m_TempVoltTable.Add(90, 0.67f);
            m_TempVoltTable.Add(95, 0.61f);

            // All four protection components are created even when SetModel later shows only A1
            // and A2. This lets ADC channels 5 and 6 update them without a null check.
            OutATemp = new RemoteComponent<Double>();
            OutBTemp = new RemoteComponent<Double>();
            A1Protection = new RemoteComponent<bool>();
            A2Protection = new RemoteComponent<bool>();
            B1Protection = new RemoteComponent<bool>();
            B2Protection = new RemoteComponent<bool>();
        }
        #endregion //Constructors

        #region Overrides
        /// <summary>
        /// Only delegates to the base class; there is no extra setup for this device.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        /// <summary>
        /// Only delegates to the base class; there is no device-specific cleanup.
        /// </summary>
        public override void TryClose()
        {
            base.TryClose();
        }

        /// <summary>
        /// Builds every sub-view model from the device's DSP parameters. The order is user input,
        /// factory, crossovers, compressor chain, routing, channel lists, polarity, LED and
        /// monitoring entries. Every filter receives ChangeFilterTypeHelper as its type-change
        /// callback. Crossover and compressor chain filters are also given Colors.White, while the
        /// user and factory filters are not.
        /// </summary>
        public override void SetModel(IDevice device)
        {
            // Runs before any parameter lookup, because everything below reads DspA, DspB and
            // m_device from the base class.
            base.SetModel(device);

            // Eight user filters, each built from a frequency, boost and Q parameter on DspB. They
            // are listed in address order, F1 to F8.
            var filtersA1 = new List<SigmaFilterViewModel>
            {
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_USER_F1_FREQ_ADDR], DspB.Parameters[CONCERT_USER_F1_BOOST_ADDR],
                     DspB.Parameters[CONCERT_USER_F1_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y)),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_USER_F2_FREQ_ADDR], DspB.Parameters[CONCERT_USER_F2_BOOST_ADDR],
                     DspB.Parameters[CONCERT_USER_F2_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y)),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_USER_F3_FREQ_ADDR], DspB.Parameters[CONCERT_USER_F3_BOOST_ADDR],
                     DspB.Parameters[CONCERT_USER_F3_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y)),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_USER_F4_FREQ_ADDR], DspB.Parameters[CONCERT_USER_F4_BOOST_ADDR],
                     DspB.Parameters[CONCERT_USER_F4_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y)),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_USER_F5_FREQ_ADDR], DspB.Parameters[CONCERT_USER_F5_BOOST_ADDR],
                     DspB.Parameters[CONCERT_USER_F5_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y)),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_USER_F6_FREQ_ADDR], DspB.Parameters[CONCERT_USER_F6_BOOST_ADDR],
                     DspB.Parameters[CONCERT_USER_F6_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y)),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_USER_F7_FREQ_ADDR], DspB.Parameters[CONCERT_USER_F7_BOOST_ADDR],
                     DspB.Parameters[CONCERT_USER_F7_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y)),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_USER_F8_FREQ_ADDR], DspB.Parameters[CONCERT_USER_F8_BOOST_ADDR],
                     DspB.Parameters[CONCERT_USER_F8_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y))
            };
            // The user channel pairs the level parameter at 48 with the eight filters. The Name
            // set next is the label the view model carries.
            UserInput = new SigmaChannelViewModel(DspB.Parameters[CONCERT_USER_LEVEL1_ADDR], filtersA1);
            UserInput.Name = "User Input";
            // Ten factory filters: the six regular ones followed by the four crossover filters,
            // all from DspB, all passed to one channel.
            var factoryFilters = new List<SigmaFilterViewModel>
            {
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_FACTORY_F1_FREQ_ADDR], DspB.Parameters[CONCERT_FACTORY_F1_BOOST_ADDR],
                     DspB.Parameters[CONCERT_FACTORY_F1_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y)),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_FACTORY_F2_FREQ_ADDR], DspB.Parameters[CONCERT_FACTORY_F2_BOOST_ADDR],
                     DspB.Parameters[CONCERT_FACTORY_F2_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y)),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_FACTORY_F3_FREQ_ADDR], DspB.Parameters[CONCERT_FACTORY_F3_BOOST_ADDR],
                     DspB.Parameters[CONCERT_FACTORY_F3_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y)),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_FACTORY_F4_FREQ_ADDR], DspB.Parameters[CONCERT_FACTORY_F4_BOOST_ADDR],
                     DspB.Parameters[CONCERT_FACTORY_F4_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y)),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_FACTORY_F5_FREQ_ADDR], DspB.Parameters[CONCERT_FACTORY_F5_BOOST_ADDR],
                     DspB.Parameters[CONCERT_FACTORY_F5_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y)),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_FACTORY_F6_FREQ_ADDR], DspB.Parameters[CONCERT_FACTORY_F6_BOOST_ADDR],
                     DspB.Parameters[CONCERT_FACTORY_F6_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y)),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_FACTORY_CROSS_F1_FREQ_ADDR], DspB.Parameters[CONCERT_FACTORY_CROSS_F1_BOOST_ADDR],
                      DspB.Parameters[CONCERT_FACTORY_CROSS_F1_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y)),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_FACTORY_CROSS_F2_FREQ_ADDR], DspB.Parameters[CONCERT_FACTORY_CROSS_F2_BOOST_ADDR],
                      DspB.Parameters[CONCERT_FACTORY_CROSS_F2_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y)),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_FACTORY_CROSS_F3_FREQ_ADDR], DspB.Parameters[CONCERT_FACTORY_CROSS_F3_BOOST_ADDR],
                      DspB.Parameters[CONCERT_FACTORY_CROSS_F3_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y)),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_FACTORY_CROSS_F4_FREQ_ADDR], DspB.Parameters[CONCERT_FACTORY_CROSS_F4_BOOST_ADDR],
                     DspB.Parameters[CONCERT_FACTORY_CROSS_F4_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y))
            };
            // The peak compressor takes hold, decay and curve, with no RMS time constant, unlike
            // the RMS compressor below.
            var peakCompressor = new SigmaPeakCompressorViewModel(DspB.Parameters[CONCERT_FACTORY_PK_HOLD_ADDR],
                                 DspB.Parameters[CONCERT_FACTORY_PK_DECAY_ADDR], DspB.Parameters[CONCERT_FACTORY_PK_CURVE_ADDR]);
            // The RMS compressor takes a time constant, hold, decay and curve, in that argument
            // order.
            var rmsCompressor = new SigmaRMSCompressorViewModel(DspB.Parameters[CONCERT_FACTORY_HR_RMSTC_ADDR],
                                 DspB.Parameters[CONCERT_FACTORY_HR_HOLD_ADDR], DspB.Parameters[CONCERT_FACTORY_HR_DECAY_ADDR],
                                 DspB.Parameters[CONCERT_FACTORY_HR_CURVE_ADDR]);
            // The argument order is level 1, filters, RMS compressor, peak compressor, level 2,
            // level 3, delay, phase. Note that the compressors appear in the opposite order to
            // their construction above.
            Factory = new SigmaFactoryChannelViewModel(DspB.Parameters[CONCERT_FACTORY_LEVEL1_ADDR], factoryFilters,
                        rmsCompressor, peakCompressor,
                        DspB.Parameters[CONCERT_FACTORY_LEVEL2_ADDR], DspB.Parameters[CONCERT_FACTORY_LEVEL3_ADDR],
                        DspB.Parameters[CONCERT_FACTORY_DELAY1_ADDR], DspB.Parameters[CONCERT_FACTORY_PHASE1_ADDR]);
            Factory.Name = "Factory";

            // Output 1 crossover filters come from DspA, with filters 5 and 6 taken from their
            // separate address range.
            var f1CrossRight = new List<SigmaFilterViewModel>
            {
                 new SigmaFilterViewModel(DspA.Parameters[CONCERT_XOVERA1_F1_FREQ_ADDR], DspA.Parameters[CONCERT_XOVERA1_F1_BOOST_ADDR],
                     DspA.Parameters[CONCERT_XOVERA1_F1_Q_ADDR], (x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                 new SigmaFilterViewModel(DspA.Parameters[CONCERT_XOVERA1_F2_FREQ_ADDR], DspA.Parameters[CONCERT_XOVERA1_F2_BOOST_ADDR],
                     DspA.Parameters[CONCERT_XOVERA1_F2_Q_ADDR], (x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                 new SigmaFilterViewModel(DspA.Parameters[CONCERT_XOVERA1_F3_FREQ_ADDR], DspA.Parameters[CONCERT_XOVERA1_F3_BOOST_ADDR],
                     DspA.Parameters[CONCERT_XOVERA1_F3_Q_ADDR], (x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                 new SigmaFilterViewModel(DspA.Parameters[CONCERT_XOVERA1_F4_FREQ_ADDR], DspA.Parameters[CONCERT_XOVERA1_F4_BOOST_ADDR],
                     DspA.Parameters[CONCERT_XOVERA1_F4_Q_ADDR], (x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                 new SigmaFilterViewModel(DspA.Parameters[CONCERT_XOVERA1_F5_FREQ_ADDR], DspA.Parameters[CONCERT_XOVERA1_F5_BOOST_ADDR],
                     DspA.Parameters[CONCERT_XOVERA1_F5_Q_ADDR], (x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                 new SigmaFilterViewModel(DspA.Parameters[CONCERT_XOVERA1_F6_FREQ_ADDR], DspA.Parameters[CONCERT_XOVERA1_F6_BOOST_ADDR],
                     DspA.Parameters[CONCERT_XOVERA1_F6_Q_ADDR], (x,y)=>ChangeFilterTypeHelper(x,y), Colors.White)
            };

            // The crossover view model pairs the six filters with the delay parameter at DspA
            // address 10.
            XOverOut1 = new KHViewModelBase.KHXOverViewModel(f1CrossRight, DspA.Parameters[CONCERT_XOVERA1_DELAY_ADDR]);

             // Output 2 mirrors output 1 on DspA, using the address block that starts at 23.
             var f2CrossRight = new List<SigmaFilterViewModel>
            {
                new SigmaFilterViewModel(DspA.Parameters[CONCERT_XOVERA2_F1_FREQ_ADDR], DspA.Parameters[CONCERT_XOVERA2_F1_BOOST_ADDR],
                     DspA.Parameters[CONCERT_XOVERA2_F1_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                new SigmaFilterViewModel(DspA.Parameters[CONCERT_XOVERA2_F2_FREQ_ADDR], DspA.Parameters[CONCERT_XOVERA2_F2_BOOST_ADDR],
                     DspA.Parameters[CONCERT_XOVERA2_F2_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                new SigmaFilterViewModel(DspA.Parameters[CONCERT_XOVERA2_F3_FREQ_ADDR], DspA.Parameters[CONCERT_XOVERA2_F3_BOOST_ADDR],
                     DspA.Parameters[CONCERT_XOVERA2_F3_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                new SigmaFilterViewModel(DspA.Parameters[CONCERT_XOVERA2_F4_FREQ_ADDR], DspA.Parameters[CONCERT_XOVERA2_F4_BOOST_ADDR],
                     DspA.Parameters[CONCERT_XOVERA2_F4_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                new SigmaFilterViewModel(DspA.Parameters[CONCERT_XOVERA2_F5_FREQ_ADDR], DspA.Parameters[CONCERT_XOVERA2_F5_BOOST_ADDR],
                     DspA.Parameters[CONCERT_XOVERA2_F5_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                new SigmaFilterViewModel(DspA.Parameters[CONCERT_XOVERA2_F6_FREQ_ADDR], DspA.Parameters[CONCERT_XOVERA2_F6_BOOST_ADDR],
                     DspA.Parameters[CONCERT_XOVERA2_F6_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y), Colors.White)
            };

            XOverOut2 = new KHViewModelBase.KHXOverViewModel(f2CrossRight, DspA.Parameters[CONCERT_XOVERA2_DELAY_ADDR]);

            // Outputs 3 and 4 are built only when the device is a KH5Model. For any other device,
            // XOverOut3 and XOverOut4 stay null, so bindings and code using them must allow for
            // that.
            if ((device as KH5Model) != null)
            {
                var f3CrossRight = new List<SigmaFilterViewModel>
                {
                      new SigmaFilterViewModel(DspB.Parameters[CONCERT_XOVERB1_F1_FREQ_ADDR], DspB.Parameters[CONCERT_XOVERB1_F1_BOOST_ADDR],
                     DspB.Parameters[CONCERT_XOVERB1_F1_Q_ADDR], (x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                    new SigmaFilterViewModel(DspB.Parameters[CONCERT_XOVERB1_F2_FREQ_ADDR], DspB.Parameters[CONCERT_XOVERB1_F2_BOOST_ADDR],
                     DspB.Parameters[CONCERT_XOVERB1_F2_Q_ADDR], (x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                    new SigmaFilterViewModel(DspB.Parameters[CONCERT_XOVERB1_F3_FREQ_ADDR], DspB.Parameters[CONCERT_XOVERB1_F3_BOOST_ADDR],
                     DspB.Parameters[CONCERT_XOVERB1_F3_Q_ADDR], (x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                    new SigmaFilterViewModel(DspB.Parameters[CONCERT_XOVERB1_F4_FREQ_ADDR], DspB.Parameters[CONCERT_XOVERB1_F4_BOOST_ADDR],
                     DspB.Parameters[CONCERT_XOVERB1_F4_Q_ADDR], (x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                    new SigmaFilterViewModel(DspB.Parameters[CONCERT_XOVERB1_F5_FREQ_ADDR], DspB.Parameters[CONCERT_XOVERB1_F5_BOOST_ADDR],
                     DspB.Parameters[CONCERT_XOVERB1_F5_Q_ADDR], (x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                    new SigmaFilterViewModel(DspB.Parameters[CONCERT_XOVERB1_F6_FREQ_ADDR], DspB.Parameters[CONCERT_XOVERB1_F6_BOOST_ADDR],
                     DspB.Parameters[CONCERT_XOVERB1_F6_Q_ADDR], (x,y)=>ChangeFilterTypeHelper(x,y), Colors.White)
                };

                // The output 3 crossover is built from the DspB block, with its delay at 140.
                XOverOut3 = new KHViewModelBase.KHXOverViewModel(f3CrossRight, DspB.Parameters[CONCERT_XOVERB1_DELAY_ADDR]);

                var f4CrossRight = new List<SigmaFilterViewModel>
                {
                     new SigmaFilterViewModel(DspB.Parameters[CONCERT_XOVERB2_F1_FREQ_ADDR], DspB.Parameters[CONCERT_XOVERB2_F1_BOOST_ADDR],
                     DspB.Parameters[CONCERT_XOVERB2_F1_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                    new SigmaFilterViewModel(DspB.Parameters[CONCERT_XOVERB2_F2_FREQ_ADDR], DspB.Parameters[CONCERT_XOVERB2_F2_BOOST_ADDR],
                     DspB.Parameters[CONCERT_XOVERB2_F2_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                    new SigmaFilterViewModel(DspB.Parameters[CONCERT_XOVERB2_F3_FREQ_ADDR], DspB.Parameters[CONCERT_XOVERB2_F3_BOOST_ADDR],
                     DspB.Parameters[CONCERT_XOVERB2_F3_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                    new SigmaFilterViewModel(DspB.Parameters[CONCERT_XOVERB2_F4_FREQ_ADDR], DspB.Parameters[CONCERT_XOVERB2_F4_BOOST_ADDR],
                     DspB.Parameters[CONCERT_XOVERB2_F4_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                    new SigmaFilterViewModel(DspB.Parameters[CONCERT_XOVERB2_F5_FREQ_ADDR], DspB.Parameters[CONCERT_XOVERB2_F5_BOOST_ADDR],
                     DspB.Parameters[CONCERT_XOVERB2_F5_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                    new SigmaFilterViewModel(DspB.Parameters[CONCERT_XOVERB2_F6_FREQ_ADDR], DspB.Parameters[CONCERT_XOVERB2_F6_BOOST_ADDR],
                     DspB.Parameters[CONCERT_XOVERB2_F6_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y), Colors.White)
                };

                // The output 4 crossover is built from the DspB block, with its delay at 170.
                XOverOut4 = new KHViewModelBase.KHXOverViewModel(f4CrossRight, DspB.Parameters[CONCERT_XOVERB2_DELAY_ADDR]);
            }

            // The compressor chain has only three filters, all on DspB.
            var filtersCompressorIn = new List<SigmaFilterViewModel>
            {
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_COMPCHAIN_F1_FREQ_ADDR], DspB.Parameters[CONCERT_COMPCHAIN_F1_BOOST_ADDR],
                     DspB.Parameters[CONCERT_COMPCHAIN_F1_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_COMPCHAIN_F2_FREQ_ADDR], DspB.Parameters[CONCERT_COMPCHAIN_F2_BOOST_ADDR],
                     DspB.Parameters[CONCERT_COMPCHAIN_F2_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y), Colors.White),
                new SigmaFilterViewModel(DspB.Parameters[CONCERT_COMPCHAIN_F3_FREQ_ADDR], DspB.Parameters[CONCERT_COMPCHAIN_F3_BOOST_ADDR],
                     DspB.Parameters[CONCERT_COMPCHAIN_F3_Q_ADDR],(x,y)=>ChangeFilterTypeHelper(x,y), Colors.White)
            };
            // A second RMS compressor, separate from the factory one, built on the compressor
            // chain addresses 135 to 138.
            var rmsCompressorCompressor = new SigmaRMSCompressorViewModel(DspB.Parameters[CONCERT_COMPCHAIN_HR_RMSTC_ADDR],
                                 DspB.Parameters[CONCERT_COMPCHAIN_HR_HOLD_ADDR], DspB.Parameters[CONCERT_COMPCHAIN_HR_DECAY_ADDR],
                                 DspB.Parameters[CONCERT_COMPCHAIN_HR_CURVE_ADDR]);

            // The chain combines the filters, the level parameter at 134 and its own RMS
            // compressor.
            CompressorChain = new KHViewModelBase.CompChainViewModel(filtersCompressorIn,
                DspB.Parameters[CONCERT_COMPCHAIN_LEVEL1_ADDR],rmsCompressorCompressor);

            //Routing
            In1Mute = DspA.Parameters[CONCERT_ROUTING_IN1_MUTE_ADDR];
            In2Mute = DspA.Parameters[CONCERT_ROUTING_IN2_MUTE_ADDR];
            // The AES mutes are taken from DspB, while the analog input and FIR mutes around them
            // come from DspA, even though their address constants sit side by side.
            AES1Mute = DspB.Parameters[CONCERT_ROUTING_AES1_MUTE_ADDR];
            AES2Mute = DspB.Parameters[CONCERT_ROUTING_AES2_MUTE_ADDR];
            FIR2Mute = DspA.Parameters[CONCERT_ROUTING_FIR1_MUTE_ADDR];
            FIR1Mute = DspA.Parameters[CONCERT_ROUTING_FIR2_MUTE_ADDR];
            FIR2BypassMute = DspA.Parameters[CONCERT_ROUTING_FIR1BYPASS_MUTE_ADDR];
            FIR1BypassMute = DspA.Parameters[CONCERT_ROUTING_FIR2BYPASS_MUTE_ADDR];
            // The main mute is the parameter at address 14 on DspB.
            Mute = DspB.Parameters[CONCERT_ROUTING_MAIN_MUTE_ADDR];
            // UserInput and Factory are registered both in their role-specific lists and in the
            // general Channels list, in that order.
            InputChannels.Add(UserInput);
            FactoryChannels.Add(Factory);
            Channels.Add(UserInput);
            Channels.Add(Factory);
            // Main polarity reuses the user channel's phase parameter at DspB address 49. No
            // separate polarity address exists in the constants.
            MainPolarity = this.DspB.Parameters[CONCERT_USER_PHASE1_ADDR];

            // The LED callback casts m_device to ConcertBaseModel each time it fires, so a device
            // of another type makes the cast throw. True sends LedValue.Good and false sends
            // LedValue.Off.
            Led = new RemotableComponent<bool>((x) => ((ConcertBaseModel)this.m_device).SetLedValue(x ? LedValue.Good : LedValue.Off));

             // Types 13, 14 and 15 get one temperature and two protection entries. Every other
             // type gets two temperatures and four protections. In both branches the "A1/A2"
             // temperature shows OutBTemp, which ADC channel 1 feeds.
             if (device.Type == 14 ||
                 device.Type == 13 ||
                 device.Type == 15)
            {
                this.Temperatures.Add(new BRD28K.BRD28KViewModelBase.TemperatureViewModel("A1/A2", this.OutBTemp));
                this.Protections.Add(new BRD28K.BRD28KViewModelBase.ProtectionViewModel("A1", this.A1Protection));
                this.Protections.Add(new BRD28K.BRD28KViewModelBase.ProtectionViewModel("A2", this.A2Protection));
            }
            else
            {
                this.Temperatures.Add(new BRD28K.BRD28KViewModelBase.TemperatureViewModel("A1/A2", this.OutBTemp));
                this.Temperatures.Add(new BRD28K.BRD28KViewModelBase.TemperatureViewModel("B1/B2", this.OutATemp));
                this.Protections.Add(new BRD28K.BRD28KViewModelBase.ProtectionViewModel("A1", this.A1Protection));
                this.Protections.Add(new BRD28K.BRD28KViewModelBase.ProtectionViewModel("A2", this.A2Protection));
                this.Protections.Add(new BRD28K.BRD28KViewModelBase.ProtectionViewModel("B1", this.B1Protection));
                this.Protections.Add(new BRD28K.BRD28KViewModelBase.ProtectionViewModel("B2", this.B2Protection));
            }

        }

        /// <summary>
        /// The single delay value is passed as both arguments of SetV1000Delay. As an async void
        /// override, its caller cannot await completion or catch its exceptions.
        /// </summary>
        protected async override void SetV1000DelayAHelper(int delay)
        {
            await ((BRD28KBaseModel)this.m_device).SetV1000Delay(delay, delay);
        }

        /// <summary>
        /// The base handler runs first. Channels 1 and 2 are converted to temperatures, channels 3
        /// to 6 to protection flags, and any other channel number is ignored.
        /// </summary>
        protected override void model_ReadAdcCompleted(AdcReadCompletedEventArgs e)
        {
            base.model_ReadAdcCompleted(e);
            switch (e.Channel)
            {
                case 1: //Out B <--
                    {
                        // The first call pairs the 12-bit range 0 to 4095 with 0 to 3.3. Read as a
                        // linear scale, a count of 2048 becomes about 1.65.
                        double adc = Utilits.map(4095, 0, 3.3, 0, ((double)(e.Value)));
                        // Rescales by 4.82 over 3.91, so 1.65 becomes about 2.034. This is the
                        // value compared against the table voltages.
                        double temp5V = Utilits.map(3.91f, 0, 4.82f, 0, adc);
                        // A list copy is taken so neighbours can be reached by index. Entry i
                        // holds the higher voltage and entry i+1 the lower one.
                        var tmpList = m_TempVoltTable.ToList();
                        // Finds the first entry whose voltage band strictly contains temp5V. With
                        // 2.034, entry 35 (2.24) is chosen, because 2.02 < 2.034 < 2.24. The last
                        // entry is skipped, since it has no lower neighbour.
                        var firstOrDefault = tmpList.FirstOrDefault(x =>
                        {
                            var index = tmpList.IndexOf(x);
                            if (index < tmpList.Count - 1)
                            {
                                if (temp5V > tmpList[index + 1].Value && temp5V < tmpList[index].Value)
                                {
                                    return true;
                                }
                            }
                            return false;
                        });
                        // When nothing matches, FirstOrDefault returns the default pair (0, 0),
                        // and no update is made. This covers readings above 3.86, below 0.61 or
                        // exactly equal to a table voltage, where the strict comparisons fail. The
                        // matched entry for key 0 still differs from the default, because its
                        // voltage is 3.86, not 0.
                        if (!firstOrDefault.Equals(new KeyValuePair<Int32, float>()))
                        {
                            // Interpolates between the two neighbouring entries, pairing the lower
                            // voltage with the higher key. For 2.034: 35 + (2.034 − 2.24)/(2.02 −
                            // 2.24) × 5 ≈ 39.7.
                            OutBTemp.Update(Utilits.map(tmpList[tmpList.IndexOf(firstOrDefault) + 1].Value, tmpList[tmpList.IndexOf(firstOrDefault)].Value,
                                tmpList[tmpList.IndexOf(firstOrDefault) + 1].Key, tmpList[tmpList.IndexOf(firstOrDefault)].Key, temp5V));
                        }
                    }
                    break;
                case 2: //Out A <--
                    {
                        // This is the same voltage conversion as channel 1, feeding the output A
                        // temperature instead.
                        var adc = Utilits.map(4095, 0, 3.3, 0, ((double)(e.Value)));
                        var temp5V = Utilits.map(3.91f, 0, 4.82, 0, adc);
                        var tmpList = m_TempVoltTable.ToList();
                        var firstOrDefault = tmpList.FirstOrDefault(x =>
                        {
                            var index = tmpList.IndexOf(x);
                            if (index < tmpList.Count - 1)
                            {
                                if (temp5V > tmpList[index + 1].Value && temp5V < tmpList[index].Value)
                                {
                                    return true;
                                }
                            }
                            return false;
                        });
                        // This is the same no-match guard as channel 1. When no band contains the
                        // voltage, both OutATemp and MainTemp keep their previous values.
                        if (!firstOrDefault.Equals(new KeyValuePair<int, float>()))
                        {
                            OutATemp.Update(Utilits.map(tmpList[tmpList.IndexOf(firstOrDefault) + 1].Value, tmpList[tmpList.IndexOf(firstOrDefault)].Value,
                                tmpList[tmpList.IndexOf(firstOrDefault) + 1].Key, tmpList[tmpList.IndexOf(firstOrDefault)].Key, temp5V));
                            // Only channel 2 updates MainTemp, so the main temperature follows
                            // output A and never output B.
                            this.MainTemp.Update(OutATemp.Value);
                        }
                    }
                    break;
                case 3: //A1 protection
                    {
                        // A raw count above 4000 clears the flag, and 4000 or below sets it. So
                        // 4095 gives false and 100 gives true. The same threshold applies to A2,
                        // B1 and B2.
                        this.A1Protection.Update(e.Value > 4000 ? false : true);
                    }
                    break;
                case 4: //A2 protection
                    {
                        this.A2Protection.Update(e.Value > 4000 ? false : true);
                    }
                    break;
                case 5: //B1 protection
                    {
                        this.B1Protection.Update(e.Value > 4000 ? false : true);
                    }
                    break;
                case 6: //B2 protection
                    {
                        this.B2Protection.Update(e.Value > 4000 ? false : true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles the raw preset bytes that the device reports after an export. Parsing them with
        /// the view model's Type and FirmVersion acts as a validity check before anything is
        /// written.
        /// </summary>
        protected override void model_ExportPresetCompleted(ExportPresetCompletedEventArgs e)
        {
            // ToArray is called separately for parsing and for writing. Both calls read the same
            // PresetRawData from the event arguments.
            var preset = DevicePresetMarshaller.FromBinaryToPresetInfo<Brd28KPresetInfo>(e.PresetRawData.ToArray(), this.Type, this.FirmVersion);
            // A null result from the marshaller is the only failure path shown. In that case no
            // file is written and a warning box is shown instead.
            if (preset != null)
            {
                preset.FilePath = e.FileName;
                // The original raw bytes are written, not a re-serialised preset, overwriting any
                // existing file at FileName. Exceptions from WriteAllBytes are not caught in this
                // handler.
                System.IO.File.WriteAllBytes(e.FileName, e.PresetRawData.ToArray());
                // The success box is shown only after WriteAllBytes has returned.
                MessageBox.Show("Preset Exported", "K-framework", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                // Shown when the bytes could not be parsed for this device type and firmware
                // version.
                MessageBox.Show("Error exporting preset", "K-framework", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion //Overrides
    }
}
