/*
 * Builds the view model for a device with two DSPs. When SetModel receives a device, it looks up
 * parameters by fixed address in DspA or DspB. It wraps them into four input channels, three
 * output channels, three factory channels, three output delays and twelve per-input routing
 * parameters. Every filter it creates gets the same callback into ChangeFilterTypeHelper. All ten
 * channels are appended to Channels, but only the inputs go to InputChannels and only the outputs
 * to OutputChannels. The class also handles finished preset exports by decoding them and passing
 * them to PresetProvider.Save, forwards delay values to the device, and lets the whole view model
 * be dragged.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using MelviLix.Audio.Components;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;
using MelviLix.Protocols.Zalsara;
using System.ComponentModel.Composition;
using MelviLix.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K.Presets;

#endregion

namespace MelviLix.Devices.RedLineV2.ViewModels
{
    /// <summary>
    /// MEF exports the class under its own type. NonShared means each import or GetExport request
    /// receives a new instance, so the state that SetModel builds belongs to a single consumer.
    /// </summary>
    [Export(typeof(PELRITOViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PELRITOViewModel : BRD28KViewModelBase
    {
        #region Private members

        /// <summary>
        /// Addresses are indexes into DspA.Parameters or DspB.Parameters, and SetModel alone
        /// decides which DSP a constant is used with, so one number can mean different parameters.
        /// Inputs 1 and 2 and outputs 1 and 2 read DspA; inputs 3 and 4 and output 3 read DspB. For
        /// example, 26 is input 2's volume on DspA but input 4's third-band Q on DspB.
        /// </summary>
        private const int CH1_VOLUME_ADDR = 13;
        private const int CH2_VOLUME_ADDR = 26;
        private const int CH3_VOLUME_ADDR = 14;
        private const int CH4_VOLUME_ADDR = 27;

        /// <summary>
        /// Each filter band takes three consecutive addresses in the order frequency, boost, Q.
        /// Input 1's band 1 is at 4, 5, 6 and its band 3 at 10, 11, 12, which leaves 13 for the
        /// channel volume just above.
        /// </summary>
        private const int CH1_F1_FREQ_ADDR = 4;
        private const int CH1_F1_BOOST_ADDR = 5;
        private const int CH1_F1_Q_ADDR = 6;
        private const int CH1_F2_FREQ_ADDR = 7;
        private const int CH1_F2_BOOST_ADDR = 8;
        private const int CH1_F2_Q_ADDR = 9;
        private const int CH1_F3_FREQ_ADDR = 10;
        private const int CH1_F3_BOOST_ADDR = 11;
        private const int CH1_F3_Q_ADDR = 12;

        /// <summary>
        /// Input 2's three bands run from 17 to 25 on DspA, directly followed by its volume at 26.
        /// </summary>
        private const int CH2_F1_FREQ_ADDR = 17;
        private const int CH2_F1_BOOST_ADDR = 18;
        private const int CH2_F1_Q_ADDR = 19;
        private const int CH2_F2_FREQ_ADDR = 20;
        private const int CH2_F2_BOOST_ADDR = 21;
        private const int CH2_F2_Q_ADDR = 22;
        private const int CH2_F3_FREQ_ADDR = 23;
        private const int CH2_F3_BOOST_ADDR = 24;
        private const int CH2_F3_Q_ADDR = 25;

        /// <summary>
        /// Input 3's bands sit on DspB at 5 to 13, one address above input 1's layout on DspA, with
        /// its volume at 14.
        /// </summary>
        private const int CH3_F1_FREQ_ADDR = 5;
        private const int CH3_F1_BOOST_ADDR = 6;
        private const int CH3_F1_Q_ADDR = 7;
        private const int CH3_F2_FREQ_ADDR = 8;
        private const int CH3_F2_BOOST_ADDR = 9;
        private const int CH3_F2_Q_ADDR = 10;
        private const int CH3_F3_FREQ_ADDR = 11;
        private const int CH3_F3_BOOST_ADDR = 12;
        private const int CH3_F3_Q_ADDR = 13;

        /// <summary>
        /// Input 4 mirrors input 2 shifted up by one on DspB: bands at 18 to 26, volume at 27.
        /// </summary>
        private const int CH4_F1_FREQ_ADDR = 18;
        private const int CH4_F1_BOOST_ADDR = 19;
        private const int CH4_F1_Q_ADDR = 20;
        private const int CH4_F2_FREQ_ADDR = 21;
        private const int CH4_F2_BOOST_ADDR = 22;
        private const int CH4_F2_Q_ADDR = 23;
        private const int CH4_F3_FREQ_ADDR = 24;
        private const int CH4_F3_BOOST_ADDR = 25;
        private const int CH4_F3_Q_ADDR = 26;

        /// <summary>
        /// Volumes for outputs 1 and 2 are on DspA and output 3's is on DspB. The phase addresses
        /// below follow the same split, and output 3's phase at 99 sits two steps past its volume
        /// at 97 rather than one.
        /// </summary>
        private const int OUT1_VOLUME_ADDR = 81;
        private const int OUT2_VOLUME_ADDR = 82;
        private const int OUT3_VOLUME_ADDR = 97;

        private const int OUT1_FASE_ADDR = 83;
        private const int OUT2_FASE_ADDR = 84;
        private const int OUT3_FASE_ADDR = 99;

        /// <summary>
        /// Output 1's six bands fill 45 to 62 on DspA, and output 2's bands continue without a gap
        /// from 63 to 80, just before the output volumes at 81 and 82.
        /// </summary>
        private const int OUT1_F1_FREQ_ADDR = 45;
        private const int OUT1_F1_BOOST_ADDR = 46;
        private const int OUT1_F1_Q_ADDR = 47;
        private const int OUT1_F2_FREQ_ADDR = 48;
        private const int OUT1_F2_BOOST_ADDR = 49;
        private const int OUT1_F2_Q_ADDR = 50;
        private const int OUT1_F3_FREQ_ADDR = 51;
        private const int OUT1_F3_BOOST_ADDR = 52;
        private const int OUT1_F3_Q_ADDR = 53;
        private const int OUT1_F4_FREQ_ADDR = 54;
        private const int OUT1_F4_BOOST_ADDR = 55;
        private const int OUT1_F4_Q_ADDR = 56;
        private const int OUT1_F5_FREQ_ADDR = 57;
        private const int OUT1_F5_BOOST_ADDR = 58;
        private const int OUT1_F5_Q_ADDR = 59;
        private const int OUT1_F6_FREQ_ADDR = 60;
        private const int OUT1_F6_BOOST_ADDR = 61;
        private const int OUT1_F6_Q_ADDR = 62;

        private const int OUT2_F1_FREQ_ADDR = 63;
        private const int OUT2_F1_BOOST_ADDR = 64;
        private const int OUT2_F1_Q_ADDR = 65;
        private const int OUT2_F2_FREQ_ADDR = 66;
        private const int OUT2_F2_BOOST_ADDR = 67;
        private const int OUT2_F2_Q_ADDR = 68;
        private const int OUT2_F3_FREQ_ADDR = 69;
        private const int OUT2_F3_BOOST_ADDR = 70;
        private const int OUT2_F3_Q_ADDR = 71;
        private const int OUT2_F4_FREQ_ADDR = 72;
        private const int OUT2_F4_BOOST_ADDR = 73;
        private const int OUT2_F4_Q_ADDR = 74;
        private const int OUT2_F5_FREQ_ADDR = 75;
        private const int OUT2_F5_BOOST_ADDR = 76;
        private const int OUT2_F5_Q_ADDR = 77;
        private const int OUT2_F6_FREQ_ADDR = 78;
        private const int OUT2_F6_BOOST_ADDR = 79;
        private const int OUT2_F6_Q_ADDR = 80;

        /// <summary>
        /// Output 3's bands on DspB are not one block. Bands 1 to 4 use 51 to 62, then bands 5 and
        /// 6 jump to 73 to 78, so a new band cannot be placed by simply extending the run.
        /// </summary>
        private const int OUT3_F1_FREQ_ADDR = 51;
        private const int OUT3_F1_BOOST_ADDR = 52;
        private const int OUT3_F1_Q_ADDR = 53;
        private const int OUT3_F2_FREQ_ADDR = 54;
        private const int OUT3_F2_BOOST_ADDR = 55;
        private const int OUT3_F2_Q_ADDR = 56;
        private const int OUT3_F3_FREQ_ADDR = 57;
        private const int OUT3_F3_BOOST_ADDR = 58;
        private const int OUT3_F3_Q_ADDR = 59;
        private const int OUT3_F4_FREQ_ADDR = 60;
        private const int OUT3_F4_BOOST_ADDR = 61;
        private const int OUT3_F4_Q_ADDR = 62;
        private const int OUT3_F5_FREQ_ADDR = 73;
        private const int OUT3_F5_BOOST_ADDR = 74;
        private const int OUT3_F5_Q_ADDR = 75;
        private const int OUT3_F6_FREQ_ADDR = 76;
        private const int OUT3_F6_BOOST_ADDR = 77;
        private const int OUT3_F6_Q_ADDR = 78;

        /// <summary>
        /// These are the routing switches from each input toward the sub, speaker and XLR outputs;
        /// inputs 1 and 2 read DspA and inputs 3 and 4 read DspB. Inputs 1 to 3 start four apart
        /// (27, 31, 35), but input 4 uses 39 and then skips to 44 and 45.
        /// </summary>
        private const int CH1_SUB_ADD = 27;
        private const int CH1_SPK_ADD = 28;
        private const int CH1_XLR_ADD = 29;

        private const int CH2_SUB_ADD = 31;
        private const int CH2_SPK_ADD = 32;
        private const int CH2_XLR_ADD = 33;

        private const int CH3_SUB_ADD = 35;
        private const int CH3_SPK_ADD = 36;
        private const int CH3_XLR_ADD = 37;

        private const int CH4_SUB_ADD = 39;
        private const int CH4_SPK_ADD = 44;
        private const int CH4_XLR_ADD = 45;

        /// <summary>
        /// Factory channel 1 lives on DspA and has one level, six bands at 117 to 134, four
        /// crossover bands at 135 to 146, then delay, phase, compressor settings and two more
        /// levels. Its delay and phase (148, 150) interleave with factory channel 2's (147, 149).
        /// </summary>
        private const int FCT1_LEVEL1_ADDR = 86;
        private const int FCT1_F1_FREQ_ADDR = 117;
        private const int FCT1_F1_BOOST_ADDR = 118;
        private const int FCT1_F1_Q_ADDR = 119;
        private const int FCT1_F2_FREQ_ADDR = 120;
        private const int FCT1_F2_BOOST_ADDR = 121;
        private const int FCT1_F2_Q_ADDR = 122;
        private const int FCT1_F3_FREQ_ADDR = 123;
        private const int FCT1_F3_BOOST_ADDR = 124;
        private const int FCT1_F3_Q_ADDR = 125;
        private const int FCT1_F4_FREQ_ADDR = 126;
        private const int FCT1_F4_BOOST_ADDR = 127;
        private const int FCT1_F4_Q_ADDR = 128;
        private const int FCT1_F5_FREQ_ADDR = 129;
        private const int FCT1_F5_BOOST_ADDR = 130;
        private const int FCT1_F5_Q_ADDR = 131;
        private const int FCT1_F6_FREQ_ADDR = 132;
        private const int FCT1_F6_BOOST_ADDR = 133;
        private const int FCT1_F6_Q_ADDR = 134;
        private const int FCT1_CROSS_F1_FREQ_ADDR = 135;
        private const int FCT1_CROSS_F1_BOOST_ADDR = 136;
        private const int FCT1_CROSS_F1_Q_ADDR = 137;
        private const int FCT1_CROSS_F2_FREQ_ADDR = 138;
        private const int FCT1_CROSS_F2_BOOST_ADDR = 139;
        private const int FCT1_CROSS_F2_Q_ADDR = 140;
        private const int FCT1_CROSS_F3_FREQ_ADDR = 141;
        private const int FCT1_CROSS_F3_BOOST_ADDR = 142;
        private const int FCT1_CROSS_F3_Q_ADDR = 143;
        private const int FCT1_CROSS_F4_FREQ_ADDR = 144;
        private const int FCT1_CROSS_F4_BOOST_ADDR = 145;
        private const int FCT1_CROSS_F4_Q_ADDR = 146;
        private const int FCT1_DELAY1_ADDR = 148;
        private const int FCT1_PHASE1_ADDR = 150;
        /// <summary>
        /// In SetModel, the HR entries feed the RMS compressor (time constant, hold, decay, curve)
        /// and the PK entries feed the peak compressor (hold, decay, curve).
        /// </summary>
        private const int FCT1_HR_RMSTC_ADDR = 161;
        private const int FCT1_HR_HOLD_ADDR = 162;
        private const int FCT1_HR_DECAY_ADDR = 163;
        private const int FCT1_HR_CURVE_ADDR = 164;
        private const int FCT1_PK_HOLD_ADDR = 165;
        private const int FCT1_PK_DECAY_ADDR = 166;
        private const int FCT1_PK_CURVE_ADDR = 167;
        private const int FCT1_LEVEL2_ADDR = 168;
        private const int FCT1_LEVEL3_ADDR = 169;

        /// <summary>
        /// Factory channel 2 is also on DspA, mostly at lower addresses than channel 1. Its level
        /// is at 85, its bands and crossover run from 87 to 116, and its compressor block and extra
        /// levels occupy 151 to 159, just below channel 1's block starting at 161.
        /// </summary>
        private const int FCT2_LEVEL1_ADDR = 85;
        private const int FCT2_F1_FREQ_ADDR = 87;
        private const int FCT2_F1_BOOST_ADDR = 88;
        private const int FCT2_F1_Q_ADDR = 89;
        private const int FCT2_F2_FREQ_ADDR = 90;
        private const int FCT2_F2_BOOST_ADDR = 91;
        private const int FCT2_F2_Q_ADDR = 92;
        private const int FCT2_F3_FREQ_ADDR = 93;
        private const int FCT2_F3_BOOST_ADDR = 94;
        private const int FCT2_F3_Q_ADDR = 95;
        private const int FCT2_F4_FREQ_ADDR = 96;
        private const int FCT2_F4_BOOST_ADDR = 97;
        private const int FCT2_F4_Q_ADDR = 98;
        private const int FCT2_F5_FREQ_ADDR = 99;
        private const int FCT2_F5_BOOST_ADDR = 100;
        private const int FCT2_F5_Q_ADDR = 101;
        private const int FCT2_F6_FREQ_ADDR = 102;
        private const int FCT2_F6_BOOST_ADDR = 103;
        private const int FCT2_F6_Q_ADDR = 104;
        private const int FCT2_CROSS_F1_FREQ_ADDR = 105;
        private const int FCT2_CROSS_F1_BOOST_ADDR = 106;
        private const int FCT2_CROSS_F1_Q_ADDR = 107;
        private const int FCT2_CROSS_F2_FREQ_ADDR = 108;
        private const int FCT2_CROSS_F2_BOOST_ADDR = 109;
        private const int FCT2_CROSS_F2_Q_ADDR = 110;
        private const int FCT2_CROSS_F3_FREQ_ADDR = 111;
        private const int FCT2_CROSS_F3_BOOST_ADDR = 112;
        private const int FCT2_CROSS_F3_Q_ADDR = 113;
        private const int FCT2_CROSS_F4_FREQ_ADDR = 114;
        private const int FCT2_CROSS_F4_BOOST_ADDR = 115;
        private const int FCT2_CROSS_F4_Q_ADDR = 116;
        private const int FCT2_DELAY1_ADDR = 147;
        private const int FCT2_PHASE1_ADDR = 149;
        private const int FCT2_HR_RMSTC_ADDR = 151;
        private const int FCT2_HR_HOLD_ADDR = 152;
        private const int FCT2_HR_DECAY_ADDR = 153;
        private const int FCT2_HR_CURVE_ADDR = 154;
        private const int FCT2_PK_HOLD_ADDR = 155;
        private const int FCT2_PK_DECAY_ADDR = 156;
        private const int FCT2_PK_CURVE_ADDR = 157;
        private const int FCT2_LEVEL2_ADDR = 158;
        private const int FCT2_LEVEL3_ADDR = 159;

        /// <summary>
        /// Factory channel 3 on DspB has the same shape as the DspA factory channels: bands at 103
        /// to 120 and crossover at 121 to 132. Levels 2 and 3 sit at 181 and 182, after a gap that
        /// follows the peak curve at 173.
        /// </summary>
        private const int FCT3_LEVEL1_ADDR = 101;
        private const int FCT3_F1_FREQ_ADDR = 103;
        private const int FCT3_F1_BOOST_ADDR = 104;
        private const int FCT3_F1_Q_ADDR = 105;
        private const int FCT3_F2_FREQ_ADDR = 106;
        private const int FCT3_F2_BOOST_ADDR = 107;
        private const int FCT3_F2_Q_ADDR = 108;
        private const int FCT3_F3_FREQ_ADDR = 109;
        private const int FCT3_F3_BOOST_ADDR = 110;
        private const int FCT3_F3_Q_ADDR = 111;
        private const int FCT3_F4_FREQ_ADDR = 112;
        private const int FCT3_F4_BOOST_ADDR = 113;
        private const int FCT3_F4_Q_ADDR = 114;
        private const int FCT3_F5_FREQ_ADDR = 115;
        private const int FCT3_F5_BOOST_ADDR = 116;
        private const int FCT3_F5_Q_ADDR = 117;
        private const int FCT3_F6_FREQ_ADDR = 118;
        private const int FCT3_F6_BOOST_ADDR = 119;
        private const int FCT3_F6_Q_ADDR = 120;
        private const int FCT3_CROSS_F1_FREQ_ADDR = 121;
        private const int FCT3_CROSS_F1_BOOST_ADDR = 122;
        private const int FCT3_CROSS_F1_Q_ADDR = 123;
        private const int FCT3_CROSS_F2_FREQ_ADDR = 124;
        private const int FCT3_CROSS_F2_BOOST_ADDR = 125;
        private const int FCT3_CROSS_F2_Q_ADDR = 126;
        private const int FCT3_CROSS_F3_FREQ_ADDR = 127;
        private const int FCT3_CROSS_F3_BOOST_ADDR = 128;
        private const int FCT3_CROSS_F3_Q_ADDR = 129;
        private const int FCT3_CROSS_F4_FREQ_ADDR = 130;
        private const int FCT3_CROSS_F4_BOOST_ADDR = 131;
        private const int FCT3_CROSS_F4_Q_ADDR = 132;
        private const int FCT3_DELAY1_ADDR = 163;
        private const int FCT3_PHASE1_ADDR = 165;
        private const int FCT3_HR_RMSTC_ADDR = 167;
        private const int FCT3_HR_HOLD_ADDR = 168;
        private const int FCT3_HR_DECAY_ADDR = 169;
        private const int FCT3_HR_CURVE_ADDR = 170;
        private const int FCT3_PK_HOLD_ADDR = 171;
        private const int FCT3_PK_DECAY_ADDR = 172;
        private const int FCT3_PK_CURVE_ADDR = 173;
        private const int FCT3_LEVEL2_ADDR = 181;
        private const int FCT3_LEVEL3_ADDR = 182;

        /// <summary>
        /// Outputs 1 and 2 take their delay parameter from DspA and output 3 from DspB;
        /// SigmaDelayViewModel wraps each in SetModel.
        /// </summary>
        private const int OUTPUT1_DELAY_ADD = 39;
        private const int OUTPUT2_DELAY_ADD = 44;
        private const int OUTPUT3_DELAY_ADD = 28;

        private const Int32 DELAY_MAX_VALUE = 498;

        #endregion

        /// <summary>
        /// Every wrapper field below stays null until SetModel assigns it. The public properties
        /// have private setters, so only this class replaces these objects.
        /// </summary>
        private SigmaChannelViewModel _inputChannel1;
        private SigmaChannelViewModel _inputChannel2;
        private SigmaChannelViewModel _inputChannel3;
        private SigmaChannelViewModel _inputChannel4;

        /// <summary>
        /// Output channels add a phase parameter and a six-band filter list on top of what input
        /// channels carry.
        /// </summary>
        private SigmaOutputChannelViewModel _outputChannel1;
        private SigmaOutputChannelViewModel _outputChannel2;
        private SigmaOutputChannelViewModel _outputChannel3;

        /// <summary>
        /// Per-input routing parameters are held as the DSP parameter objects themselves, without a
        /// channel wrapper around them.
        /// </summary>
        private SigmaParameterViewModel _ch1OutSubMute;
        private SigmaParameterViewModel _ch2OutSubMute;
        private SigmaParameterViewModel _ch3OutSubMute;
        private SigmaParameterViewModel _ch4OutSubMute;

        private SigmaParameterViewModel _ch1OutSpkMute;
        private SigmaParameterViewModel _ch2OutSpkMute;
        private SigmaParameterViewModel _ch3OutSpkMute;
        private SigmaParameterViewModel _ch4OutSpkMute;

        private SigmaParameterViewModel _ch1OutXlrMute;
        private SigmaParameterViewModel _ch2OutXlrMute;
        private SigmaParameterViewModel _ch3OutXlrMute;
        private SigmaParameterViewModel _ch4OutXlrMute;

        /// <summary>
        /// Each delay wraps a single DSP parameter.
        /// </summary>
        private SigmaDelayViewModel _delayOutput1;
        private SigmaDelayViewModel _delayOutput2;
        private SigmaDelayViewModel _delayOutput3;

        /// <summary>
        /// A factory channel combines a ten-entry filter list, an RMS and a peak compressor, three
        /// levels, a delay and a phase.
        /// </summary>
        private SigmaFactoryChannelViewModel _factoryChannel1;
        private SigmaFactoryChannelViewModel _factoryChannel2;
        private SigmaFactoryChannelViewModel _factoryChannel3;

        /// <summary>
        /// The properties simply return their backing fields, so they read null before SetModel has
        /// run.
        /// </summary>
        public SigmaChannelViewModel InputChannel1 { get => _inputChannel1; private set => _inputChannel1 = value; }
        public SigmaChannelViewModel InputChannel2 { get => _inputChannel2; private set => _inputChannel2 = value; }
        public SigmaChannelViewModel InputChannel3 { get => _inputChannel3; private set => _inputChannel3 = value; }
        public SigmaChannelViewModel InputChannel4 { get => _inputChannel4; private set => _inputChannel4 = value; }

        public SigmaOutputChannelViewModel OutputChannel1 { get => _outputChannel1; private set => _outputChannel1 = value; }
        public SigmaOutputChannelViewModel OutputChannel2 { get => _outputChannel2; private set => _outputChannel2 = value; }
        public SigmaOutputChannelViewModel OutputChannel3 { get => _outputChannel3; private set => _outputChannel3 = value; }

        public SigmaParameterViewModel Ch1OutSubMute { get => _ch1OutSubMute; private set => _ch1OutSubMute = value; }
        public SigmaParameterViewModel Ch2OutSubMute { get => _ch2OutSubMute; private set => _ch2OutSubMute = value; }
        public SigmaParameterViewModel Ch3OutSubMute { get => _ch3OutSubMute; private set => _ch3OutSubMute = value; }
        public SigmaParameterViewModel Ch4OutSubMute { get => _ch4OutSubMute; private set => _ch4OutSubMute = value; }

        public SigmaParameterViewModel Ch1OutSpkMute { get => _ch1OutSpkMute; private set => _ch1OutSpkMute = value; }
        public SigmaParameterViewModel Ch2OutSpkMute { get => _ch2OutSpkMute; private set => _ch2OutSpkMute = value; }
        public SigmaParameterViewModel Ch3OutSpkMute { get => _ch3OutSpkMute; private set => _ch3OutSpkMute = value; }
        public SigmaParameterViewModel Ch4OutSpkMute { get => _ch4OutSpkMute; private set => _ch4OutSpkMute = value; }

        public SigmaParameterViewModel Ch1OutXlrMute { get => _ch1OutXlrMute; private set => _ch1OutXlrMute = value; }
        public SigmaParameterViewModel Ch2OutXlrMute { get => _ch2OutXlrMute; private set => _ch2OutXlrMute = value; }
        public SigmaParameterViewModel Ch3OutXlrMute { get => _ch3OutXlrMute; private set => _ch3OutXlrMute = value; }
        public SigmaParameterViewModel Ch4OutXlrMute { get => _ch4OutXlrMute; private set => _ch4OutXlrMute = value; }

        public SigmaDelayViewModel DelayOutput1 { get => _delayOutput1; private set => _delayOutput1 = value; }
        public SigmaDelayViewModel DelayOutput2 { get => _delayOutput2; private set => _delayOutput2 = value; }
        public SigmaDelayViewModel DelayOutput3 { get => _delayOutput3; private set => _delayOutput3 = value; }

        public SigmaFactoryChannelViewModel FactoryChannel1 { get => _factoryChannel1; private set => _factoryChannel1 = value; }
        public SigmaFactoryChannelViewModel FactoryChannel2 { get => _factoryChannel2; private set => _factoryChannel2 = value; }
        public SigmaFactoryChannelViewModel FactoryChannel3 { get => _factoryChannel3; private set => _factoryChannel3 = value; }

        #region Constructors

        /// <summary>
        /// Nothing is built here because every channel needs the device and its DSP parameters; all
        /// construction happens in SetModel.
        /// </summary>
        public PELRITOViewModel()
        {

        }
        #endregion

        #region Overrides

        /// <summary>
        /// Wires every channel from the supplied device. For each group it first assembles the
        /// filter lists, then wraps them with volume, phase or compressor parameters, and finally
        /// appends the results to the base collections. The order of the Add calls at the end is
        /// the order in which consumers of those collections see the channels.
        /// </summary>
        public override void SetModel(Core.Framework.Services.Device.IDevice device)
        {
            // Base setup runs before any DspA or DspB parameter is read below.
            base.SetModel(device);

            var filtersA = new List<SigmaFilterViewModel>();
            // Only input 1's first-band boost gets its Maximum changed, to 6, and this happens
            // before the filter that wraps that parameter is constructed. The other boost
            // parameters keep whatever maximum they already carry.
            DspA.Parameters[CH1_F1_BOOST_ADDR].Maximum = 6;
            // Each filter receives one band's frequency, boost and Q parameters plus a callback
            // that passes its two arguments unchanged to ChangeFilterTypeHelper, so every filter
            // in this class reports type changes through that one method.
            filtersA.Add(new SigmaFilterViewModel(DspA.Parameters[CH1_F1_FREQ_ADDR], DspA.Parameters[CH1_F1_BOOST_ADDR], DspA.Parameters[CH1_F1_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersA.Add(new SigmaFilterViewModel(DspA.Parameters[CH1_F2_FREQ_ADDR], DspA.Parameters[CH1_F2_BOOST_ADDR], DspA.Parameters[CH1_F2_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersA.Add(new SigmaFilterViewModel(DspA.Parameters[CH1_F3_FREQ_ADDR], DspA.Parameters[CH1_F3_BOOST_ADDR], DspA.Parameters[CH1_F3_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));

            var filterB2 = new List<SigmaFilterViewModel>();
            // Input 2's bands come from DspA, the same DSP as input 1's.
            filterB2.Add(new SigmaFilterViewModel(DspA.Parameters[CH2_F1_FREQ_ADDR], DspA.Parameters[CH2_F1_BOOST_ADDR], DspA.Parameters[CH2_F1_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterB2.Add(new SigmaFilterViewModel(DspA.Parameters[CH2_F2_FREQ_ADDR], DspA.Parameters[CH2_F2_BOOST_ADDR], DspA.Parameters[CH2_F2_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterB2.Add(new SigmaFilterViewModel(DspA.Parameters[CH2_F3_FREQ_ADDR], DspA.Parameters[CH2_F3_BOOST_ADDR], DspA.Parameters[CH2_F3_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));

            var filterB3 = new List<SigmaFilterViewModel>();
            // Inputs 3 and 4 read their bands from DspB.
            filterB3.Add(new SigmaFilterViewModel(DspB.Parameters[CH3_F1_FREQ_ADDR], DspB.Parameters[CH3_F1_BOOST_ADDR], DspB.Parameters[CH3_F1_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterB3.Add(new SigmaFilterViewModel(DspB.Parameters[CH3_F2_FREQ_ADDR], DspB.Parameters[CH3_F2_BOOST_ADDR], DspB.Parameters[CH3_F2_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterB3.Add(new SigmaFilterViewModel(DspB.Parameters[CH3_F3_FREQ_ADDR], DspB.Parameters[CH3_F3_BOOST_ADDR], DspB.Parameters[CH3_F3_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));

            var filterB4 = new List<SigmaFilterViewModel>();
            filterB4.Add(new SigmaFilterViewModel(DspB.Parameters[CH4_F1_FREQ_ADDR], DspB.Parameters[CH4_F1_BOOST_ADDR], DspB.Parameters[CH4_F1_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterB4.Add(new SigmaFilterViewModel(DspB.Parameters[CH4_F2_FREQ_ADDR], DspB.Parameters[CH4_F2_BOOST_ADDR], DspB.Parameters[CH4_F2_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterB4.Add(new SigmaFilterViewModel(DspB.Parameters[CH4_F3_FREQ_ADDR], DspB.Parameters[CH4_F3_BOOST_ADDR], DspB.Parameters[CH4_F3_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));

            // Each input channel pairs one volume parameter with its three-band list and a fixed
            // display name from IN1 to IN4.
            InputChannel1 = new SigmaChannelViewModel(DspA.Parameters[CH1_VOLUME_ADDR], filtersA) { Name = "IN1" };
            InputChannel2 = new SigmaChannelViewModel(DspA.Parameters[CH2_VOLUME_ADDR], filterB2) { Name = "IN2" };
            InputChannel3 = new SigmaChannelViewModel(DspB.Parameters[CH3_VOLUME_ADDR], filterB3) { Name = "IN3" };
            InputChannel4 = new SigmaChannelViewModel(DspB.Parameters[CH4_VOLUME_ADDR], filterB4) { Name = "IN4" };

            // Each output filter list holds six bands; outputs 1 and 2 read DspA and output 3
            // reads DspB.
            var filtersOut1 = new List<SigmaFilterViewModel>();
            filtersOut1.Add(new SigmaFilterViewModel(DspA.Parameters[OUT1_F1_FREQ_ADDR], DspA.Parameters[OUT1_F1_BOOST_ADDR], DspA.Parameters[OUT1_F1_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersOut1.Add(new SigmaFilterViewModel(DspA.Parameters[OUT1_F2_FREQ_ADDR], DspA.Parameters[OUT1_F2_BOOST_ADDR], DspA.Parameters[OUT1_F2_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersOut1.Add(new SigmaFilterViewModel(DspA.Parameters[OUT1_F3_FREQ_ADDR], DspA.Parameters[OUT1_F3_BOOST_ADDR], DspA.Parameters[OUT1_F3_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersOut1.Add(new SigmaFilterViewModel(DspA.Parameters[OUT1_F4_FREQ_ADDR], DspA.Parameters[OUT1_F4_BOOST_ADDR], DspA.Parameters[OUT1_F4_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersOut1.Add(new SigmaFilterViewModel(DspA.Parameters[OUT1_F5_FREQ_ADDR], DspA.Parameters[OUT1_F5_BOOST_ADDR], DspA.Parameters[OUT1_F5_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersOut1.Add(new SigmaFilterViewModel(DspA.Parameters[OUT1_F6_FREQ_ADDR], DspA.Parameters[OUT1_F6_BOOST_ADDR], DspA.Parameters[OUT1_F6_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));

            var filtersOut2 = new List<SigmaFilterViewModel>();
            filtersOut2.Add(new SigmaFilterViewModel(DspA.Parameters[OUT2_F1_FREQ_ADDR], DspA.Parameters[OUT2_F1_BOOST_ADDR], DspA.Parameters[OUT2_F1_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersOut2.Add(new SigmaFilterViewModel(DspA.Parameters[OUT2_F2_FREQ_ADDR], DspA.Parameters[OUT2_F2_BOOST_ADDR], DspA.Parameters[OUT2_F2_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersOut2.Add(new SigmaFilterViewModel(DspA.Parameters[OUT2_F3_FREQ_ADDR], DspA.Parameters[OUT2_F3_BOOST_ADDR], DspA.Parameters[OUT2_F3_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersOut2.Add(new SigmaFilterViewModel(DspA.Parameters[OUT2_F4_FREQ_ADDR], DspA.Parameters[OUT2_F4_BOOST_ADDR], DspA.Parameters[OUT2_F4_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersOut2.Add(new SigmaFilterViewModel(DspA.Parameters[OUT2_F5_FREQ_ADDR], DspA.Parameters[OUT2_F5_BOOST_ADDR], DspA.Parameters[OUT2_F5_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersOut2.Add(new SigmaFilterViewModel(DspA.Parameters[OUT2_F6_FREQ_ADDR], DspA.Parameters[OUT2_F6_BOOST_ADDR], DspA.Parameters[OUT2_F6_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));

            var filtersOut3 = new List<SigmaFilterViewModel>();
            filtersOut3.Add(new SigmaFilterViewModel(DspB.Parameters[OUT3_F1_FREQ_ADDR], DspB.Parameters[OUT3_F1_BOOST_ADDR], DspB.Parameters[OUT3_F1_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersOut3.Add(new SigmaFilterViewModel(DspB.Parameters[OUT3_F2_FREQ_ADDR], DspB.Parameters[OUT3_F2_BOOST_ADDR], DspB.Parameters[OUT3_F2_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersOut3.Add(new SigmaFilterViewModel(DspB.Parameters[OUT3_F3_FREQ_ADDR], DspB.Parameters[OUT3_F3_BOOST_ADDR], DspB.Parameters[OUT3_F3_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersOut3.Add(new SigmaFilterViewModel(DspB.Parameters[OUT3_F4_FREQ_ADDR], DspB.Parameters[OUT3_F4_BOOST_ADDR], DspB.Parameters[OUT3_F4_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersOut3.Add(new SigmaFilterViewModel(DspB.Parameters[OUT3_F5_FREQ_ADDR], DspB.Parameters[OUT3_F5_BOOST_ADDR], DspB.Parameters[OUT3_F5_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filtersOut3.Add(new SigmaFilterViewModel(DspB.Parameters[OUT3_F6_FREQ_ADDR], DspB.Parameters[OUT3_F6_BOOST_ADDR], DspB.Parameters[OUT3_F6_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));

            OutputChannel1 = new SigmaOutputChannelViewModel(DspA.Parameters[OUT1_VOLUME_ADDR], DspA.Parameters[OUT1_FASE_ADDR], filtersOut1);
            // The test `device is KF12MTModel` is true for that type and for types derived from
            // it, and those devices name output 1 SPEAKER. Every other device type names it
            // SUBWOOFER.
            if (device is KF12MTModel)
                OutputChannel1.Name = "SPEAKER";
            else
                OutputChannel1.Name = "SUBWOOFER";

            // Outputs 2 and 3 get fixed names regardless of the device type.
            OutputChannel2 = new SigmaOutputChannelViewModel(DspA.Parameters[OUT2_VOLUME_ADDR], DspA.Parameters[OUT2_FASE_ADDR], filtersOut2) { Name = "SPEAKER OUT" };
            OutputChannel3 = new SigmaOutputChannelViewModel(DspB.Parameters[OUT3_VOLUME_ADDR], DspB.Parameters[OUT3_FASE_ADDR], filtersOut3) { Name = "XLR OUT" };

            // Routing parameters are taken straight from the parameter collections. Inputs 1 and 2
            // use DspA and inputs 3 and 4 use DspB, matching where each input's volume lives.
            Ch1OutSubMute = DspA.Parameters[CH1_SUB_ADD];
            Ch2OutSubMute = DspA.Parameters[CH2_SUB_ADD];
            Ch3OutSubMute = DspB.Parameters[CH3_SUB_ADD];
            Ch4OutSubMute = DspB.Parameters[CH4_SUB_ADD];

            Ch1OutSpkMute = DspA.Parameters[CH1_SPK_ADD];
            Ch2OutSpkMute = DspA.Parameters[CH2_SPK_ADD];
            Ch3OutSpkMute = DspB.Parameters[CH3_SPK_ADD];
            Ch4OutSpkMute = DspB.Parameters[CH4_SPK_ADD];

            Ch1OutXlrMute = DspA.Parameters[CH1_XLR_ADD];
            Ch2OutXlrMute = DspA.Parameters[CH2_XLR_ADD];
            Ch3OutXlrMute = DspB.Parameters[CH3_XLR_ADD];
            Ch4OutXlrMute = DspB.Parameters[CH4_XLR_ADD];

            // Each factory filter list holds ten entries in a fixed order, the six bands first and
            // then the four crossover bands, so index 6 is the first crossover band.
            var filterCrossoverA1 = new List<SigmaFilterViewModel>();
            filterCrossoverA1.Add(new SigmaFilterViewModel(DspA.Parameters[FCT1_F1_FREQ_ADDR], DspA.Parameters[FCT1_F1_BOOST_ADDR], DspA.Parameters[FCT1_F1_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossoverA1.Add(new SigmaFilterViewModel(DspA.Parameters[FCT1_F2_FREQ_ADDR], DspA.Parameters[FCT1_F2_BOOST_ADDR], DspA.Parameters[FCT1_F2_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossoverA1.Add(new SigmaFilterViewModel(DspA.Parameters[FCT1_F3_FREQ_ADDR], DspA.Parameters[FCT1_F3_BOOST_ADDR], DspA.Parameters[FCT1_F3_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossoverA1.Add(new SigmaFilterViewModel(DspA.Parameters[FCT1_F4_FREQ_ADDR], DspA.Parameters[FCT1_F4_BOOST_ADDR], DspA.Parameters[FCT1_F4_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossoverA1.Add(new SigmaFilterViewModel(DspA.Parameters[FCT1_F5_FREQ_ADDR], DspA.Parameters[FCT1_F5_BOOST_ADDR], DspA.Parameters[FCT1_F5_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossoverA1.Add(new SigmaFilterViewModel(DspA.Parameters[FCT1_F6_FREQ_ADDR], DspA.Parameters[FCT1_F6_BOOST_ADDR], DspA.Parameters[FCT1_F6_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));

            filterCrossoverA1.Add(new SigmaFilterViewModel(DspA.Parameters[FCT1_CROSS_F1_FREQ_ADDR], DspA.Parameters[FCT1_CROSS_F1_BOOST_ADDR], DspA.Parameters[FCT1_CROSS_F1_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossoverA1.Add(new SigmaFilterViewModel(DspA.Parameters[FCT1_CROSS_F2_FREQ_ADDR], DspA.Parameters[FCT1_CROSS_F2_BOOST_ADDR], DspA.Parameters[FCT1_CROSS_F2_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossoverA1.Add(new SigmaFilterViewModel(DspA.Parameters[FCT1_CROSS_F3_FREQ_ADDR], DspA.Parameters[FCT1_CROSS_F3_BOOST_ADDR], DspA.Parameters[FCT1_CROSS_F3_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossoverA1.Add(new SigmaFilterViewModel(DspA.Parameters[FCT1_CROSS_F4_FREQ_ADDR], DspA.Parameters[FCT1_CROSS_F4_BOOST_ADDR], DspA.Parameters[FCT1_CROSS_F4_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            // The peak compressor takes hold, decay and curve; the RMS compressor takes a
            // time-constant parameter first and then the same three.
            var fact1PeakCompressor = new SigmaPeakCompressorViewModel(DspA.Parameters[FCT1_PK_HOLD_ADDR], DspA.Parameters[FCT1_PK_DECAY_ADDR], DspA.Parameters[FCT1_PK_CURVE_ADDR]);
            var fact1RMSCompressor = new SigmaRMSCompressorViewModel(DspA.Parameters[FCT1_HR_RMSTC_ADDR], DspA.Parameters[FCT1_HR_HOLD_ADDR], DspA.Parameters[FCT1_HR_DECAY_ADDR], DspA.Parameters[FCT1_HR_CURVE_ADDR]);
            // The arguments are positional: first level, filter list, RMS compressor, peak
            // compressor, second and third levels, delay, phase. Several of them are parameters of
            // the same kind, so swapping two would still compile but would bind the wrong
            // addresses.
            FactoryChannel1 = new SigmaFactoryChannelViewModel(
                DspA.Parameters[FCT1_LEVEL1_ADDR],
                filterCrossoverA1,
                fact1RMSCompressor,
                fact1PeakCompressor,
                DspA.Parameters[FCT1_LEVEL2_ADDR],
                DspA.Parameters[FCT1_LEVEL3_ADDR],
                DspA.Parameters[FCT1_DELAY1_ADDR],
                DspA.Parameters[FCT1_PHASE1_ADDR]) { Name = "Factory Speaker Out" };

            // Factory channel 2 is built the same way from its own addresses. Its name is set
            // separately below because the name depends on the device type.
            var filterCrossoverA2 = new List<SigmaFilterViewModel>();
            filterCrossoverA2.Add(new SigmaFilterViewModel(DspA.Parameters[FCT2_F1_FREQ_ADDR], DspA.Parameters[FCT2_F1_BOOST_ADDR], DspA.Parameters[FCT2_F1_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossoverA2.Add(new SigmaFilterViewModel(DspA.Parameters[FCT2_F2_FREQ_ADDR], DspA.Parameters[FCT2_F2_BOOST_ADDR], DspA.Parameters[FCT2_F2_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossoverA2.Add(new SigmaFilterViewModel(DspA.Parameters[FCT2_F3_FREQ_ADDR], DspA.Parameters[FCT2_F3_BOOST_ADDR], DspA.Parameters[FCT2_F3_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossoverA2.Add(new SigmaFilterViewModel(DspA.Parameters[FCT2_F4_FREQ_ADDR], DspA.Parameters[FCT2_F4_BOOST_ADDR], DspA.Parameters[FCT2_F4_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossoverA2.Add(new SigmaFilterViewModel(DspA.Parameters[FCT2_F5_FREQ_ADDR], DspA.Parameters[FCT2_F5_BOOST_ADDR], DspA.Parameters[FCT2_F5_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossoverA2.Add(new SigmaFilterViewModel(DspA.Parameters[FCT2_F6_FREQ_ADDR], DspA.Parameters[FCT2_F6_BOOST_ADDR], DspA.Parameters[FCT2_F6_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));

            filterCrossoverA2.Add(new SigmaFilterViewModel(DspA.Parameters[FCT2_CROSS_F1_FREQ_ADDR], DspA.Parameters[FCT2_CROSS_F1_BOOST_ADDR], DspA.Parameters[FCT2_CROSS_F1_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossoverA2.Add(new SigmaFilterViewModel(DspA.Parameters[FCT2_CROSS_F2_FREQ_ADDR], DspA.Parameters[FCT2_CROSS_F2_BOOST_ADDR], DspA.Parameters[FCT2_CROSS_F2_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossoverA2.Add(new SigmaFilterViewModel(DspA.Parameters[FCT2_CROSS_F3_FREQ_ADDR], DspA.Parameters[FCT2_CROSS_F3_BOOST_ADDR], DspA.Parameters[FCT2_CROSS_F3_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossoverA2.Add(new SigmaFilterViewModel(DspA.Parameters[FCT2_CROSS_F4_FREQ_ADDR], DspA.Parameters[FCT2_CROSS_F4_BOOST_ADDR], DspA.Parameters[FCT2_CROSS_F4_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            var fact2PeakCompressor = new SigmaPeakCompressorViewModel(DspA.Parameters[FCT2_PK_HOLD_ADDR], DspA.Parameters[FCT2_PK_DECAY_ADDR], DspA.Parameters[FCT2_PK_CURVE_ADDR]);
            var fact2RMSCompressor = new SigmaRMSCompressorViewModel(DspA.Parameters[FCT2_HR_RMSTC_ADDR], DspA.Parameters[FCT2_HR_HOLD_ADDR], DspA.Parameters[FCT2_HR_DECAY_ADDR], DspA.Parameters[FCT2_HR_CURVE_ADDR]);
            // Every parameter of this channel, including the first level, is taken from DspA.
            FactoryChannel2 = new SigmaFactoryChannelViewModel(
                DspA.Parameters[FCT2_LEVEL1_ADDR],
                filterCrossoverA2,
                fact2RMSCompressor,
                fact2PeakCompressor,
                DspA.Parameters[FCT2_LEVEL2_ADDR],
                DspA.Parameters[FCT2_LEVEL3_ADDR],
                DspA.Parameters[FCT2_DELAY1_ADDR],
                DspA.Parameters[FCT2_PHASE1_ADDR]);

            // This is the same device-type test as for output 1: a KF12MTModel gets Factory
            // Speaker and any other device gets Factory Sub.
            if (device is KF12MTModel)
                FactoryChannel2.Name = "Factory Speaker";
            else
                FactoryChannel2.Name = "Factory Sub";

            // Factory channel 3 repeats the pattern entirely on DspB and gets a fixed name.
            var filterCrossB3 = new List<SigmaFilterViewModel>();
            filterCrossB3.Add(new SigmaFilterViewModel(DspB.Parameters[FCT3_F1_FREQ_ADDR], DspB.Parameters[FCT3_F1_BOOST_ADDR], DspB.Parameters[FCT3_F1_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossB3.Add(new SigmaFilterViewModel(DspB.Parameters[FCT3_F2_FREQ_ADDR], DspB.Parameters[FCT3_F2_BOOST_ADDR], DspB.Parameters[FCT3_F2_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossB3.Add(new SigmaFilterViewModel(DspB.Parameters[FCT3_F3_FREQ_ADDR], DspB.Parameters[FCT3_F3_BOOST_ADDR], DspB.Parameters[FCT3_F3_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossB3.Add(new SigmaFilterViewModel(DspB.Parameters[FCT3_F4_FREQ_ADDR], DspB.Parameters[FCT3_F4_BOOST_ADDR], DspB.Parameters[FCT3_F4_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossB3.Add(new SigmaFilterViewModel(DspB.Parameters[FCT3_F5_FREQ_ADDR], DspB.Parameters[FCT3_F5_BOOST_ADDR], DspB.Parameters[FCT3_F5_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossB3.Add(new SigmaFilterViewModel(DspB.Parameters[FCT3_F6_FREQ_ADDR], DspB.Parameters[FCT3_F6_BOOST_ADDR], DspB.Parameters[FCT3_F6_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));

            filterCrossB3.Add(new SigmaFilterViewModel(DspB.Parameters[FCT3_CROSS_F1_FREQ_ADDR], DspB.Parameters[FCT3_CROSS_F1_BOOST_ADDR], DspB.Parameters[FCT3_CROSS_F1_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossB3.Add(new SigmaFilterViewModel(DspB.Parameters[FCT3_CROSS_F2_FREQ_ADDR], DspB.Parameters[FCT3_CROSS_F2_BOOST_ADDR], DspB.Parameters[FCT3_CROSS_F2_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossB3.Add(new SigmaFilterViewModel(DspB.Parameters[FCT3_CROSS_F3_FREQ_ADDR], DspB.Parameters[FCT3_CROSS_F3_BOOST_ADDR], DspB.Parameters[FCT3_CROSS_F3_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            filterCrossB3.Add(new SigmaFilterViewModel(DspB.Parameters[FCT3_CROSS_F4_FREQ_ADDR], DspB.Parameters[FCT3_CROSS_F4_BOOST_ADDR], DspB.Parameters[FCT3_CROSS_F4_Q_ADDR], (x, y) => ChangeFilterTypeHelper(x, y)));
            var fact3PeakCompressor = new SigmaPeakCompressorViewModel(DspB.Parameters[FCT3_PK_HOLD_ADDR], DspB.Parameters[FCT3_PK_DECAY_ADDR], DspB.Parameters[FCT3_PK_CURVE_ADDR]);
            var fact3RMSCompressor = new SigmaRMSCompressorViewModel(DspB.Parameters[FCT3_HR_RMSTC_ADDR], DspB.Parameters[FCT3_HR_HOLD_ADDR], DspB.Parameters[FCT3_HR_DECAY_ADDR], DspB.Parameters[FCT3_HR_CURVE_ADDR]);
            FactoryChannel3 = new SigmaFactoryChannelViewModel(
                DspB.Parameters[FCT3_LEVEL1_ADDR],
                filterCrossB3,
                fact3RMSCompressor,
                fact3PeakCompressor,
                DspB.Parameters[FCT3_LEVEL2_ADDR],
                DspB.Parameters[FCT3_LEVEL3_ADDR],
                DspB.Parameters[FCT3_DELAY1_ADDR],
                DspB.Parameters[FCT3_PHASE1_ADDR]) { Name = "Factory XLR" };

            // The delays are exposed only through the DelayOutput properties and are not added to
            // any channel collection.
            DelayOutput1 = new SigmaDelayViewModel(DspA.Parameters[OUTPUT1_DELAY_ADD]);
            DelayOutput2 = new SigmaDelayViewModel(DspA.Parameters[OUTPUT2_DELAY_ADD]);
            DelayOutput3 = new SigmaDelayViewModel(DspB.Parameters[OUTPUT3_DELAY_ADD]);

            //Input Channels
            Channels.Add(InputChannel1);
            Channels.Add(InputChannel2);
            Channels.Add(InputChannel3);
            Channels.Add(InputChannel4);

            // InputChannels receives only the four inputs, in the same order they were added to
            // Channels.
            InputChannels.Add(InputChannel1);
            InputChannels.Add(InputChannel2);
            InputChannels.Add(InputChannel3);
            InputChannels.Add(InputChannel4);

            //Output channels
            Channels.Add(OutputChannel1);
            Channels.Add(OutputChannel2);
            Channels.Add(OutputChannel3);

            // OutputChannels receives only the three outputs, again in the same order as in
            // Channels.
            OutputChannels.Add(OutputChannel1);
            OutputChannels.Add(OutputChannel2);
            OutputChannels.Add(OutputChannel3);

            //Factory Channels
            Channels.Add(FactoryChannel1);
            // Factory channels go only into Channels. In total this method adds ten entries there:
            // four inputs, then three outputs, then three factory channels.
            Channels.Add(FactoryChannel2);
            Channels.Add(FactoryChannel3);
        }

        /// <summary>
        /// Forwards one delay value to the device as both arguments of SetV1000Delay. The device is
        /// cast to PELRITOBaseModel through object, so a device of any other type throws
        /// InvalidCastException here.
        /// </summary>
        protected override void SetV1000DelayAHelper(int delay)
        {
            ((PELRITOBaseModel)(object)m_device).SetV1000Delay(delay, delay);
        }

        /// <summary>
        /// Runs when the device reports a finished preset export. The raw data is decoded into a
        /// Brd28KPresetInfo using this view model's Type and FirmVersion. A null result counts as
        /// failure and only shows an error box. On success, the chosen file name is recorded on the
        /// preset and the preset is saved before a confirmation box appears.
        /// </summary>
        protected override void model_ExportPresetCompleted(ExportPresetCompletedEventArgs e)
        {
            // PresetRawData is converted with ToArray before decoding, and the generic argument
            // fixes the result type that the null check below inspects.
            var presetInfo = DevicePresetMarshaller.FromBinaryToPresetInfo<Brd28KPresetInfo>(e.PresetRawData.ToArray(), Type, FirmVersion);
            if (presetInfo != null)
            {
                // FilePath is assigned before Save, so the object passed to Save already carries
                // the export file name.
                presetInfo.FilePath = e.FileName;

                // Save is reached only on the success branch, so a decode that returns null never
                // stores anything.
                PresetProvider.Save(presetInfo, false);

                // Both branches show a modal box, so the user always gets feedback once this event
                // arrives.
                MessageBox.Show("Preset Exported", "K-framework", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MessageBox.Show("Error exporting preset", "K-framework", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

        }

        /// <summary>
        /// Starts a drag with Move as the only allowed effect. DragDrop.DoDragDrop does not return
        /// until the drag operation ends. When OriginalSource is not a FrameworkElement, for
        /// example a content element such as a Run, nothing happens and the event is left
        /// unhandled.
        /// </summary>
        public void PreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            FrameworkElement fe = e.OriginalSource as FrameworkElement;
            if (fe != null)
            {
                // The drag payload is this view model instance as a whole, not any single channel.
                PELRITOViewModel dragObject = this;

                System.Windows.DragDrop.DoDragDrop(fe, dragObject, DragDropEffects.Move);
                // Marking the event handled stops it from routing further once the drag has run.
                e.Handled = true;
            }

        }

        #endregion

        /// <summary>
        /// Adds nothing to the base behaviour; it only delegates to the base TryClose.
        /// </summary>
        public override void TryClose()
        {
            base.TryClose();
        }

    }
}
