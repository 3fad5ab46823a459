/*
 * Builds the view model for a two-DSP amplifier: SetModel takes the connected device, pulls
 * parameter objects out of DspA and DspB by fixed index and groups them into input, output,
 * factory-preset, mute and multiband-compressor view models that are added to the base class's
 * channel lists. Factory preset files found beside the executable seed two output configurations,
 * and model events later fill speaker lists, preset headers and saved configurations. A
 * five-second timer, while running, requests ADC readings, and the ADC handler turns them into a
 * temperature through a voltage lookup table and into two protection flags. SetModel must run
 * before any handler that touches OutputConfiguration1/2 or the channel properties, since these
 * stay null until then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Caliburn.Micro;

using Core.Framework.Utility;

using MelviLix.Audio.Components;
using MelviLix.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K.Presets;
using MelviLix.Devices.RedLineV2;
using MelviLix.Protocols.Zalsara;
using Microsoft.Win32;

namespace MelviLix.Devices.RedLineV2.ViewModels
{
    /// <summary>
    /// PELRITO MKI V2 ViewModel
    /// </summary>
    [Export(typeof(KMTMKIViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KMTMKIViewModel : BRD28KViewModelBase, IFactoryConfigurable
    {
        /// <summary>
        /// DSP A Identification Value
        /// </summary>
        private static readonly int DSP_A = 0;
        /// <summary>
        /// DSP B(MainTab)
        /// </summary>
        private static readonly int DSP_B = 1;

        /// <summary>
        /// DSP 1번 LIN 입력채널로의 출력부 Biquad Filter During Factory(PEQ)
        /// </summary>
        private static readonly int CH1_F1_FREQ_ADDR = 4;
        /// <summary>
        /// Each PEQ filter takes three consecutive parameter indices in frequency, boost, Q order;
        /// input channel 1's three filters therefore sit at 4-6, 7-9 and 10-12, with its level at
        /// 13.
        /// </summary>
        private static readonly int CH1_F1_BOOST_ADDR = 5;
        /// <summary>
        /// In every triplet in this class the Q index is the boost index plus one, and SetModel
        /// passes the three to SigmaFilterViewModel in that order, so an index typed into the wrong
        /// slot would feed the wrong parameter into the filter.
        /// </summary>
        private static readonly int CH1_F1_Q_ADDR = 6;

        /// <summary>
        /// DSP 1번 LIN 입력채널로의 출력부 Biquad Filter During Factory(PEQ)
        /// </summary>
        private static readonly int CH1_F2_FREQ_ADDR = 7;
        /// <summary>
        /// Second filter of input channel 1, indices 7-9, placed directly after the first triplet.
        /// </summary>
        private static readonly int CH1_F2_BOOST_ADDR = 8;
        private static readonly int CH1_F2_Q_ADDR = 9;

        /// <summary>
        /// DSP 1번 LIN 입력채널로의 출력부 Biquad Filter During Factory(PEQ)
        /// </summary>
        private static readonly int CH1_F3_FREQ_ADDR = 10;
        /// <summary>
        /// Third and last filter of input channel 1; SetModel builds exactly three filters for each
        /// input channel, so another triplet here would also need its own entry there.
        /// </summary>
        private static readonly int CH1_F3_BOOST_ADDR = 11;
        private static readonly int CH1_F3_Q_ADDR = 12;

        /// <summary>
        /// DSP 1번 LIN 입력채널로의 출력부 Biquad Filter During Factory(PEQ)
        /// </summary>
        private static readonly int CH1_LEVEL1_ADDR = 13;

        /// <summary>
        /// CH1 DSP Identification Value
        /// </summary>
        private static readonly int CH1_DSP = DSP_A;

        /// <summary>
        /// DSP 2번 LIN 입력채널로의 출력부 Biquad Filter During Factory(PEQ)
        /// </summary>
        private static readonly int CH2_F1_FREQ_ADDR = 14;
        /// <summary>
        /// Input channel 2 repeats channel 1's layout shifted by ten indices: filters at 14-16,
        /// 17-19 and 20-22, level at 23, all read from DspA.
        /// </summary>
        private static readonly int CH2_F1_BOOST_ADDR = 15;
        private static readonly int CH2_F1_Q_ADDR = 16;

        /// <summary>
        /// DSP 2번 LIN 입력채널로의 출력부 Biquad Filter During Factory(PEQ)
        /// </summary>
        private static readonly int CH2_F2_FREQ_ADDR = 17;
        private static readonly int CH2_F2_BOOST_ADDR = 18;
        private static readonly int CH2_F2_Q_ADDR = 19;

        /// <summary>
        /// DSP 2번 LIN 입력채널로의 출력부 Biquad Filter During Factory(PEQ)
        /// </summary>
        private static readonly int CH2_F3_FREQ_ADDR = 20;
        private static readonly int CH2_F3_BOOST_ADDR = 21;
        private static readonly int CH2_F3_Q_ADDR = 22;

        /// <summary>
        /// DSP 2번 LIN 입력채널로의 출력부 Biquad Filter During Factory(PEQ)
        /// </summary>
        private static readonly int CH2_LEVEL1_ADDR = 23;

        /// <summary>
        /// CH2 DSP Identification Value
        /// </summary>
        private static readonly int CH2_DSP = DSP_A;

        /// <summary>
        /// DSP 3번 LIN 입력채널로의 출력부 Biquad Filter During Factory(PEQ)
        /// </summary>
        private static readonly int CH3_F1_FREQ_ADDR = 124;
        /// <summary>
        /// Input channel 3 uses the same ten-index layout starting at 124 but is read from DspB, so
        /// these indices do not share parameters with the MBCOMP indices 124-133, which are read
        /// from DspA.
        /// </summary>
        private static readonly int CH3_F1_BOOST_ADDR = 125;
        private static readonly int CH3_F1_Q_ADDR = 126;

        /// <summary>
        /// DSP 3번 LIN 입력채널로의 출력부 Biquad Filter During Factory(PEQ)
        /// </summary>
        private static readonly int CH3_F2_FREQ_ADDR = 127;
        private static readonly int CH3_F2_BOOST_ADDR = 128;
        private static readonly int CH3_F2_Q_ADDR = 129;

        /// <summary>
        /// DSP 3번 LIN 입력채널로의 출력부 Biquad Filter During Factory(PEQ)
        /// </summary>
        private static readonly int CH3_F3_FREQ_ADDR = 130;
        private static readonly int CH3_F3_BOOST_ADDR = 131;
        private static readonly int CH3_F3_Q_ADDR = 132;

        /// <summary>
        /// DSP 3번 LIN 입력채널로의 출력부 Biquad Filter During Factory(PEQ)
        /// </summary>
        private static readonly int CH3_LEVEL1_ADDR = 133;
        /// <summary>
        /// CH3 DSP Identification Value
        /// </summary>
        private static readonly int CH3_DSP = DSP_B;

        /// <summary>
        /// DSP 4번 LIN 입력채널로의 출력부 Biquad Filter During Factory(PEQ)
        /// </summary>
        private static readonly int CH4_F1_FREQ_ADDR = 134;
        /// <summary>
        /// Input channel 4 follows channel 3 on DspB at 134-143: three triplets, then the level.
        /// </summary>
        private static readonly int CH4_F1_BOOST_ADDR = 135;
        private static readonly int CH4_F1_Q_ADDR = 136;

        /// <summary>
        /// DSP 4번 LIN 입력채널로의 출력부 Biquad Filter During Factory(PEQ)
        /// </summary>
        private static readonly int CH4_F2_FREQ_ADDR = 137;
        private static readonly int CH4_F2_BOOST_ADDR = 138;
        private static readonly int CH4_F2_Q_ADDR = 139;

        /// <summary>
        /// DSP 4번 LIN 입력채널로의 출력부 Biquad Filter During Factory(PEQ)
        /// </summary>
        private static readonly int CH4_F3_FREQ_ADDR = 140;
        private static readonly int CH4_F3_BOOST_ADDR = 141;
        private static readonly int CH4_F3_Q_ADDR = 142;

        /// <summary>
        /// DSP 4번 LIN 입력채널로의 출력부 Biquad Filter During Factory(PEQ)
        /// </summary>
        private static readonly int CH4_LEVEL1_ADDR = 143;
        /// <summary>
        /// CH4 DSP Identification Value
        /// </summary>
        private static readonly int CH4_DSP = DSP_B;

        /// <summary>
        /// Routing mute indices for input channel 1 on DspA; SetModel exposes them as
        /// Ch1OutSubMute, Ch1OutSpkMute and Ch1OutXlrMute, in A1, A2, B1 order.
        /// </summary>
        private static readonly int CH1_A1_ADD = 60;
        private static readonly int CH1_A2_ADD = 64;
        private static readonly int CH1_B1_ADD = 234;

        /// <summary>
        /// For channel n the three mute indices are 59+n, 63+n and 233+n; channel 2 gives 61, 65
        /// and 235.
        /// </summary>
        private static readonly int CH2_A1_ADD = 61;
        private static readonly int CH2_A2_ADD = 65;
        private static readonly int CH2_B1_ADD = 235;

        /// <summary>
        /// Channel 3's mutes are read from DspA in SetModel, even though its PEQ filters are read
        /// from DspB.
        /// </summary>
        private static readonly int CH3_A1_ADD = 62;
        private static readonly int CH3_A2_ADD = 66;
        private static readonly int CH3_B1_ADD = 236;

        /// <summary>
        /// Channel 4 closes each of the three runs: 63, 67 and 237 are the last indices of the
        /// blocks starting at 60, 64 and 234.
        /// </summary>
        private static readonly int CH4_A1_ADD = 63;
        private static readonly int CH4_A2_ADD = 67;
        private static readonly int CH4_B1_ADD = 237;

        /// <summary>
        /// DSP1, LIN 출력채널로의 출력부 Biquad Filter During Factory(X-OVER)
        /// </summary>
        private static readonly int OUT1_F1_FREQ_ADDR = 70;
        /// <summary>
        /// Output channel 1 takes six filter triplets from 70 to 87, then level 88, phase 89 and
        /// delay 90; SetModel builds six filters for it in F1 to F6 order.
        /// </summary>
        private static readonly int OUT1_F1_BOOST_ADDR = 71;
        private static readonly int OUT1_F1_Q_ADDR = 72;

        /// <summary>
        /// DSP1, LIN 출력채널로의 출력부 Biquad Filter During Factory(X-OVER)
        /// </summary>
        private static readonly int OUT1_F2_FREQ_ADDR = 73;
        private static readonly int OUT1_F2_BOOST_ADDR = 74;
        private static readonly int OUT1_F2_Q_ADDR = 75;

        /// <summary>
        /// Third filter of output 1; the triplets without their own summary follow the same
        /// frequency, boost, Q order as the documented ones.
        /// </summary>
        private static readonly int OUT1_F3_FREQ_ADDR = 76;
        private static readonly int OUT1_F3_BOOST_ADDR = 77;
        private static readonly int OUT1_F3_Q_ADDR = 78;

        private static readonly int OUT1_F4_FREQ_ADDR = 79;
        private static readonly int OUT1_F4_BOOST_ADDR = 80;
        private static readonly int OUT1_F4_Q_ADDR = 81;

        private static readonly int OUT1_F5_FREQ_ADDR = 82;
        private static readonly int OUT1_F5_BOOST_ADDR = 83;
        private static readonly int OUT1_F5_Q_ADDR = 84;

        private static readonly int OUT1_F6_FREQ_ADDR = 85;
        private static readonly int OUT1_F6_BOOST_ADDR = 86;
        private static readonly int OUT1_F6_Q_ADDR = 87;

        /// <summary>
        /// DSP1, LIN 출력채널로의 출력부 Level Address During Factory(X-OVER)
        /// </summary>
        private static readonly int OUT1_LEVEL1_ADDR = 88;

        /// <summary>
        /// DSP1, LIN 출력채널로의 출력부 Phase Address During Factory(X-OVER)
        /// </summary>
        private static readonly int OUT1_PHASE1_ADDR = 89;

        /// <summary>
        /// DSP1, LIN 출력채널로의 출력부 Delay Address During Factory(X-OVER)
        /// </summary>
        private static readonly int OUT1_DELAY1_ADDR = 90;
        /// <summary>
        /// OUT1 DSP Identification Value
        /// </summary>
        private static readonly int OUT1_DSP = DSP_A;

        /// <summary>
        /// DSP2, LIN 출력채널로의 출력부 Biquad Filter During Factory(X-OVER)
        /// </summary>
        private static readonly int OUT2_F1_FREQ_ADDR = 92;
        /// <summary>
        /// Output 2 mirrors output 1 at an offset of 22: filters 92-109, level 110, phase 111,
        /// delay 112, all on DspA.
        /// </summary>
        private static readonly int OUT2_F1_BOOST_ADDR = 93;
        private static readonly int OUT2_F1_Q_ADDR = 94;

        private static readonly int OUT2_F2_FREQ_ADDR = 95;
        private static readonly int OUT2_F2_BOOST_ADDR = 96;
        private static readonly int OUT2_F2_Q_ADDR = 97;

        private static readonly int OUT2_F3_FREQ_ADDR = 98;
        private static readonly int OUT2_F3_BOOST_ADDR = 99;
        private static readonly int OUT2_F3_Q_ADDR = 100;

        private static readonly int OUT2_F4_FREQ_ADDR = 101;
        private static readonly int OUT2_F4_BOOST_ADDR = 102;
        private static readonly int OUT2_F4_Q_ADDR = 103;

        private static readonly int OUT2_F5_FREQ_ADDR = 104;
        private static readonly int OUT2_F5_BOOST_ADDR = 105;
        private static readonly int OUT2_F5_Q_ADDR = 106;

        private static readonly int OUT2_F6_FREQ_ADDR = 107;
        private static readonly int OUT2_F6_BOOST_ADDR = 108;
        private static readonly int OUT2_F6_Q_ADDR = 109;

        /// <summary>
        /// DSP2, LIN 출력채널로의 출력부 Level Address During Factory(X-OVER)
        /// </summary>
        private static readonly int OUT2_LEVEL1_ADDR = 110;

        /// <summary>
        /// DSP2, LIN 출력채널로의 출력부 Phase Address During Factory(X-OVER)
        /// </summary>
        private static readonly int OUT2_PHASE1_ADDR = 111;

        /// <summary>
        /// DSP2, LIN 출력채널로의 출력부 Delay Address During Factory(X-OVER)
        /// </summary>
        private static readonly int OUT2_DELAY1_ADDR = 112;
        /// <summary>
        /// OUT2 DSP Identification Value
        /// </summary>
        private static readonly int OUT2_DSP = DSP_A;

        /// <summary>
        /// Holds the same index as OUT1_DELAY1_ADDR (90); SetModel builds DelayOutput1 from
        /// OUT1_DELAY1_ADDR.
        /// </summary>
        private static readonly int CH1_DELAY_ADD = 90;
        /// <summary>
        /// Holds the same index as OUT2_DELAY1_ADDR (112).
        /// </summary>
        private static readonly int CH2_DELAY_ADD = 112;
        private static readonly int DELAY_MAX_VALUE = 498;

        /// <summary>
        /// DSP1, Factory Preset 1 Biquad Filter Address
        /// </summary>
        private static readonly int FCT1_F1_FREQ_ADDR = 150;
        /// <summary>
        /// Factory preset 1 spans 150-191 on DspA: six PEQ triplets (150-167), four crossover
        /// triplets (168-179), then level, delay, phase, four shelf-compressor values, three
        /// peak-compressor values and two further levels.
        /// </summary>
        private static readonly int FCT1_F1_BOOST_ADDR = 151;
        private static readonly int FCT1_F1_Q_ADDR = 152;

        private static readonly int FCT1_F2_FREQ_ADDR = 153;
        private static readonly int FCT1_F2_BOOST_ADDR = 154;
        private static readonly int FCT1_F2_Q_ADDR = 155;

        private static readonly int FCT1_F3_FREQ_ADDR = 156;
        private static readonly int FCT1_F3_BOOST_ADDR = 157;
        private static readonly int FCT1_F3_Q_ADDR = 158;

        private static readonly int FCT1_F4_FREQ_ADDR = 159;
        private static readonly int FCT1_F4_BOOST_ADDR = 160;
        private static readonly int FCT1_F4_Q_ADDR = 161;

        private static readonly int FCT1_F5_FREQ_ADDR = 162;
        private static readonly int FCT1_F5_BOOST_ADDR = 163;
        private static readonly int FCT1_F5_Q_ADDR = 164;

        private static readonly int FCT1_F6_FREQ_ADDR = 165;
        private static readonly int FCT1_F6_BOOST_ADDR = 166;
        private static readonly int FCT1_F6_Q_ADDR = 167;

        /// <summary>
        /// DSP1, Factory Preset 1 Biquad Filter Address During Factory(X-Over)
        /// </summary>
        private static readonly int FCT1_CROSS_F1_FREQ_ADDR = 168;
        /// <summary>
        /// Crossover filters continue straight after the sixth PEQ triplet, and SetModel appends
        /// them after the six PEQ filters, so the factory channel's filter list holds ten filters.
        /// </summary>
        private static readonly int FCT1_CROSS_F1_BOOST_ADDR = 169;
        private static readonly int FCT1_CROSS_F1_Q_ADDR = 170;

        /// <summary>
        /// DSP1, Factory Preset 1 Biquad Filter Address During Factory(X-Over)
        /// </summary>
        private static readonly int FCT1_CROSS_F2_FREQ_ADDR = 171;
        private static readonly int FCT1_CROSS_F2_BOOST_ADDR = 172;
        private static readonly int FCT1_CROSS_F2_Q_ADDR = 173;

        /// <summary>
        /// DSP1, Factory Preset 1 Biquad Filter Address During Factory(X-Over)
        /// </summary>
        private static readonly int FCT1_CROSS_F3_FREQ_ADDR = 174;
        private static readonly int FCT1_CROSS_F3_BOOST_ADDR = 175;
        private static readonly int FCT1_CROSS_F3_Q_ADDR = 176;

        /// <summary>
        /// DSP1, Factory Preset 1 Biquad Filter Address During Factory(X-Over)
        /// </summary>
        private static readonly int FCT1_CROSS_F4_FREQ_ADDR = 177;
        private static readonly int FCT1_CROSS_F4_BOOST_ADDR = 178;
        private static readonly int FCT1_CROSS_F4_Q_ADDR = 179;

        /// <summary>
        /// DSP1, Factory Preset 1 Level
        /// </summary>
        private static readonly int FCT1_LEVEL1_ADDR = 180;

        /// <summary>
        /// DSP1, Factory Preset 1 Delay Address
        /// </summary>
        private static readonly int FCT1_DELAY1_ADDR = 181;

        /// <summary>
        /// DSP1, Factory Preset 1 Phase Address
        /// </summary>
        private static readonly int FCT1_PHASE1_ADDR = 182;

        /// <summary>
        /// DSP1, Factory Preset 1 Man-level inverse correction function(Shelf Compressor) Filter rms coefficient
        /// </summary>
        private static readonly int FCT1_HR_RMSTC_ADDR = 183;

        /// <summary>
        /// DSP1, Factory Preset 1 Man-level inverse correction function(Shelf Compressor)Hold time
        /// </summary>
        private static readonly int FCT1_HR_HOLD_ADDR = 184;

        /// <summary>
        /// DSP1, Factory Preset 1 Man-level inverse correction function(Shelf Compressor)Decay_time
        /// </summary>
        private static readonly int FCT1_HR_DECAY_ADDR = 185;

        /// <summary>
        /// DSP1, Factory Preset 1 Man-level inverse correction function(Shelf Compressor)To_the_curve_rate
        /// </summary>
        private static readonly int FCT1_HR_CURVE_ADDR = 186;

        /// <summary>
        /// DSP1, Factory Preset 1 Man-level inverse correction function(Peak Compressor)Hold time
        /// </summary>
        private static readonly int FCT1_PK_HOLD_ADDR = 187;

        /// <summary>
        /// DSP1, Factory Preset 1 Man-level inverse correction function(Peak Compressor)Decay time
        /// </summary>
        private static readonly int FCT1_PK_DECAY_ADDR = 188;

        /// <summary>
        /// DSP1, Factory Preset 1 Man-level inverse correction function(Peak Compressor)To_the_curve_rate
        /// </summary>
        private static readonly int FCT1_PK_CURVE_ADDR = 189;


        /// <summary>
        /// DSP1, Factory Preset 1 Individual level output
        /// </summary>
        private static readonly int FCT1_LEVEL2_ADDR = 190;

        /// <summary>
        /// DSP1, Factory Preset 1 summation output of man_level
        /// </summary>
        private static readonly int FCT1_LEVEL3_ADDR = 191;

        /// <summary>
        /// FCT1 DSP Identification Value
        /// </summary>
        private static readonly int FCT1_DSP = DSP_A;


        /// <summary>
        /// DSP1, Factory Preset 2 Biquad Filter Address
        /// </summary>
        private static readonly int FCT2_F1_FREQ_ADDR = 192;
        /// <summary>
        /// Factory preset 2 repeats preset 1's layout shifted by 42: F1 frequency at 192 against
        /// 150, and its last index 233 against 191.
        /// </summary>
        private static readonly int FCT2_F1_BOOST_ADDR = 193;
        private static readonly int FCT2_F1_Q_ADDR = 194;

        private static readonly int FCT2_F2_FREQ_ADDR = 195;
        private static readonly int FCT2_F2_BOOST_ADDR = 196;
        private static readonly int FCT2_F2_Q_ADDR = 197;

        private static readonly int FCT2_F3_FREQ_ADDR = 198;
        private static readonly int FCT2_F3_BOOST_ADDR = 199;
        private static readonly int FCT2_F3_Q_ADDR = 200;

        private static readonly int FCT2_F4_FREQ_ADDR = 201;
        private static readonly int FCT2_F4_BOOST_ADDR = 202;
        private static readonly int FCT2_F4_Q_ADDR = 203;

        private static readonly int FCT2_F5_FREQ_ADDR = 204;
        private static readonly int FCT2_F5_BOOST_ADDR = 205;
        private static readonly int FCT2_F5_Q_ADDR = 206;

        private static readonly int FCT2_F6_FREQ_ADDR = 207;
        private static readonly int FCT2_F6_BOOST_ADDR = 208;
        private static readonly int FCT2_F6_Q_ADDR = 209;

        /// <summary>
        /// DSP1, Factory Preset 2 Biquad Filter Address During Factory(X-Over)
        /// </summary>
        private static readonly int FCT2_CROSS_F1_FREQ_ADDR = 210;
        /// <summary>
        /// First crossover triplet of preset 2 at 210-212, which is 168-170 plus 42.
        /// </summary>
        private static readonly int FCT2_CROSS_F1_BOOST_ADDR = 211;
        private static readonly int FCT2_CROSS_F1_Q_ADDR = 212;

        /// <summary>
        /// DSP1, Factory Preset 2 Biquad Filter Address During Factory(X-Over)
        /// </summary>
        private static readonly int FCT2_CROSS_F2_FREQ_ADDR = 213;
        private static readonly int FCT2_CROSS_F2_BOOST_ADDR = 214;
        private static readonly int FCT2_CROSS_F2_Q_ADDR = 215;

        /// <summary>
        /// DSP1, Factory Preset 2 Biquad Filter Address During Factory(X-Over)
        /// </summary>
        private static readonly int FCT2_CROSS_F3_FREQ_ADDR = 216;
        private static readonly int FCT2_CROSS_F3_BOOST_ADDR = 217;
        private static readonly int FCT2_CROSS_F3_Q_ADDR = 218;

        /// <summary>
        /// DSP1, Factory Preset 2 Biquad Filter Address During Factory(X-Over)
        /// </summary>
        private static readonly int FCT2_CROSS_F4_FREQ_ADDR = 219;
        private static readonly int FCT2_CROSS_F4_BOOST_ADDR = 220;
        private static readonly int FCT2_CROSS_F4_Q_ADDR = 221;

        /// <summary>
        /// DSP1, Factory Preset 2 Level
        /// </summary>
        private static readonly int FCT2_LEVEL1_ADDR = 222;

        /// <summary>
        /// DSP1, Factory Preset 2 Delay Address
        /// </summary>
        private static readonly int FCT2_DELAY1_ADDR = 223;

        /// <summary>
        /// DSP1, Factory Preset 2 Phase Address
        /// </summary>
        private static readonly int FCT2_PHASE1_ADDR = 224;

        /// <summary>
        /// DSP1, Factory Preset 2 Man-level inverse correction function(Shelf Compressor) Filter rms coefficient
        /// </summary>
        private static readonly int FCT2_HR_RMSTC_ADDR = 225;

        /// <summary>
        /// DSP1, Factory Preset 2 Man-level inverse correction function(Shelf Compressor)Hold time
        /// </summary>
        private static readonly int FCT2_HR_HOLD_ADDR = 226;

        /// <summary>
        /// DSP1, Factory Preset 2 Man-level inverse correction function(Shelf Compressor)Decay_time
        /// </summary>
        private static readonly int FCT2_HR_DECAY_ADDR = 227;

        /// <summary>
        /// DSP1, Factory Preset 2 Man-level inverse correction function(Shelf Compressor)To_the_curve_rate
        /// </summary>
        private static readonly int FCT2_HR_CURVE_ADDR = 228;

        /// <summary>
        /// DSP1, Factory Preset 2 Man-level inverse correction function(Peak Compressor)Hold time
        /// </summary>
        private static readonly int FCT2_PK_HOLD_ADDR = 229;

        /// <summary>
        /// DSP1, Factory Preset 2 Man-level inverse correction function(Peak Compressor)Decay time
        /// </summary>
        private static readonly int FCT2_PK_DECAY_ADDR = 230;

        /// <summary>
        /// DSP1, Factory Preset 2 Man-level inverse correction function(Peak Compressor)To_the_curve_rate
        /// </summary>
        private static readonly int FCT2_PK_CURVE_ADDR = 231;

        /// <summary>
        /// DSP1, Factory Preset 2 Individual level output
        /// </summary>
        private static readonly int FCT2_LEVEL2_ADDR = 232;

        /// <summary>
        /// DSP1, Factory Preset 2 summation output of man_level
        /// </summary>
        private static readonly int FCT2_LEVEL3_ADDR = 233;
        /// <summary>
        /// FCT2 DSP Identification Value
        /// </summary>
        private static readonly int FCT2_DSP = DSP_A;


        /// <summary>
        /// MUTE
        /// </summary>
        private static readonly int MBCOMP_MUTE_ADDR = 68;

        /// <summary>
        /// BYPASS
        /// </summary>
        private static readonly int MBCOMP_BYPASS_ADDR = 69;

        #region High-Pass Filter

        /// <summary>
        /// HIGH-PASS FILTER
        /// </summary>
        private static readonly int MBCOMP_F1_FREQ_ADDR = 120;
        /// <summary>
        /// High-pass triplet of the multiband compressor at 120-122, read from DspA.
        /// </summary>
        private static readonly int MBCOMP_F1_BOOST_ADDR = 121;
        private static readonly int MBCOMP_F1_Q_ADDR = 122;


        #endregion

        #region Low-Pass Filter

        /// <summary>
        /// LOW-PASS FILTER
        /// </summary>
        private static readonly int MBCOMP_F2_FREQ_ADDR = 123;
        /// <summary>
        /// Low-pass triplet at 123-125; the compressor values 126-129 and the phase 130 sit between
        /// it and the post-compressor filter at 131-133, so the index order does not follow the
        /// order of the regions in this file.
        /// </summary>
        private static readonly int MBCOMP_F2_BOOST_ADDR = 124;
        private static readonly int MBCOMP_F2_Q_ADDR = 125;

        #endregion

        #region Post-Compressor Filter

        /// <summary>
        /// POST-COMPRESSOR FILTER
        /// </summary>
        private static readonly int MBCOMP_F3_FREQ_ADDR = 131;
        /// <summary>
        /// Post-compressor filter triplet; together with mute 68 and bypass 69, the multiband
        /// compressor reads DspA indices 68-69 and 120-133.
        /// </summary>
        private static readonly int MBCOMP_F3_BOOST_ADDR = 132;
        private static readonly int MBCOMP_F3_Q_ADDR = 133;

        #endregion

        #region Compressor

        /// <summary>
        /// Compressor
        /// Filter rms coefficient
        /// </summary>
        private static readonly int MBCOMP_HR_RMSTC_ADDR = 126;

        /// <summary>
        /// Compressor
        /// Hold time
        /// </summary>
        private static readonly int MBCOMP_HR_HOLD_ADDR = 127;

        /// <summary>
        /// Compressor
        /// Decay_time
        /// </summary>
        private static readonly int MBCOMP_HR_DECAY_ADDR = 128;

        /// <summary>
        /// Compressor
        /// To_the_curve_rate
        /// </summary>
        private static readonly int MBCOMP_HR_CURVE_ADDR = 129;

        #endregion

        /// <summary>
        /// PHASE
        /// </summary>
        private static readonly int MBCOMP_PHASE_ADDR = 130;

        /// <summary>
        /// Multiband Compressor Sigma ViewModel
        /// </summary>
        public class MultibandCompressorViewModel : PropertyChangedBase
        {
            /// <summary>
            /// Multiband Compressor의 High-Pass Filter
            /// </summary>
            public SigmaFilterViewModel HiPassFilter { get; private set; }
            /// <summary>
            /// Multiband Compressor의 Low-Pass Filter
            /// </summary>
            public SigmaFilterViewModel LowPassFilter { get; private set; }
            /// <summary>
            /// Multiband Compressor의 Post-Compressor Filter
            /// </summary>
            public SigmaFilterViewModel PostCompressorFilter { get; private set; }

            /// <summary>
            /// Multiband Compressor의 RMS Compressor
            /// </summary>
            public SigmaRMSCompressorViewModel RMSCompressor { get; private set; }

            /// <summary>
            /// Multiband Compressor의 출력 채널의 Polarity
            /// </summary>
            public SigmaParameterViewModel Polarity { get; private set; }

            /// <summary>
            /// Multiband Compressor의 출력 채널의 Mute
            /// </summary>
            public SigmaParameterViewModel Mute { get; private set; }

            /// <summary>
            /// Multiband Compressor 입력 신호의 Bypass
            /// </summary>
            public SigmaParameterViewModel Bypass { get; private set; }

            /// <summary>
            /// MultibandCompressorViewModel의 ViewModel 생성
            /// </summary>
            /// <param name="hiPassFilter"></param>
            /// <param name="lowPassFilter"></param>
            /// <param name="postCompressorFilter"></param>
            /// <param name="compressor"></param>
            /// <param name="polarity"></param>
            /// <param name="mute"></param>
            /// <param name="bypass"></param>
            public MultibandCompressorViewModel(SigmaFilterViewModel hiPassFilter, SigmaFilterViewModel lowPassFilter, SigmaFilterViewModel postCompressorFilter,
                                                     SigmaRMSCompressorViewModel compressor, SigmaParameterViewModel polarity, SigmaParameterViewModel mute,
                                                     SigmaParameterViewModel bypass)
            {
                // The constructor only stores the references it is given; the setters are private,
                // so replacing any part means building a new instance, as SetModel does.
                HiPassFilter = hiPassFilter;
                LowPassFilter = lowPassFilter;
                PostCompressorFilter = postCompressorFilter;
                // The compressor argument is stored as RMSCompressor; SetModel passes a
                // SigmaRMSCompressorViewModel built from the four MBCOMP_HR indices.
                RMSCompressor = compressor;
                // Polarity receives the parameter at MBCOMP_PHASE_ADDR (130) from SetModel.
                Polarity = polarity;
                Mute = mute;
                Bypass = bypass;
            }


        }

        /// <summary>
        /// DSP1, LIN입력 채널로의 출력부 Biquad Filter(Input Peq부)
        /// </summary>
        public SigmaChannelViewModel InputChannel1 { get; protected set; }
        /// <summary>
        /// DSP1, LIN입력 채널로의 출력부 Biquad Filter(Input Peq부)
        /// </summary>
        public SigmaChannelViewModel InputChannel2 { get; protected set; }
        /// <summary>
        /// DSP2, LIN입력 채널로의 출력부 Biquad Filter(Input Peq부)
        /// </summary>
        public SigmaChannelViewModel InputChannel3 { get; protected set; }
        /// <summary>
        /// DSP2, LIN입력 채널로의 출력부 Biquad Filter(Input Peq부)
        /// </summary>
        public SigmaChannelViewModel InputChannel4 { get; protected set; }

        /// <summary>
        /// OUTPUT Channel 1 ViewModel
        /// </summary>
        public SigmaOutputChannelViewModel OutputChannel1 { get; protected set; }
        /// <summary>
        /// OUTPUT Channel 2 ViewModel
        /// </summary>
        public SigmaOutputChannelViewModel OutputChannel2 { get; protected set; }

        /// <summary>
        /// A1 Factory Preset ViewModel
        /// </summary>
        public SigmaFactoryChannelViewModel FactoryChannelA1 { get; protected set; }
        /// <summary>
        /// A2 Factory Preset ViewModel
        /// </summary>
        public SigmaFactoryChannelViewModel FactoryChannelA2
        {
            // Set in SetModel from the preset 2 indices and named "Factory SPK"; it is null until
            // SetModel runs.
            get; protected set;
        }

        /// <summary>
        /// Output Temp ViewModel
        /// </summary>
        public RemoteComponent<double> OutTemp { get; protected set; }

        /// <summary>
        /// Ch1 Protection ViewModel
        /// </summary>
        public RemoteComponent<bool> Ch1Protection { get; protected set; }

        /// <summary>
        /// Ch2 Protection ViewModel
        /// </summary>
        public RemoteComponent<bool> Ch2Protection { get; protected set; }

        /// <summary>
        /// Configuration List
        /// </summary>
        public BindableCollection<FactoryOutputConfigurationViewModel> Configurations { get; protected set; }

        /// <summary>
        /// Explicit interface implementation returning the same BindableCollection as the public
        /// Configurations property, so both views see the same two configurations.
        /// </summary>
        IObservableCollection<FactoryOutputConfigurationViewModel> IFactoryConfigurable.Configurations { get { return Configurations; } }

        /// <summary>
        /// DSP1 Channel 1 Output SUB Mute
        /// </summary>
        public SigmaParameterViewModel Ch1OutSubMute
        {
            // Assigned in SetModel directly from DspA.Parameters[CH1_A1_ADD], index 60; null
            // before SetModel runs.
            get; protected set;
        }

        /// <summary>
        /// DSP1 Channel 1 Output SPK Mute
        /// </summary>
        public SigmaParameterViewModel Ch1OutSpkMute
        {
            get; protected set;
        }

        /// <summary>
        /// DSP1 Channel 1 Output XLR Mute
        /// </summary>
        public SigmaParameterViewModel Ch1OutXlrMute
        {
            get; protected set;
        }

        /// <summary>
        /// DSP1 Channel 2 Output SUB Mute
        /// </summary>
        public SigmaParameterViewModel Ch2OutSubMute
        {
            get; protected set;
        }

        /// <summary>
        /// DSP1 Channel 2 Output SPK Mute
        /// </summary>
        public SigmaParameterViewModel Ch2OutSpkMute
        {
            get; protected set;
        }

        /// <summary>
        /// DSP1 Channel 2 Output XLR Mute
        /// </summary>
        public SigmaParameterViewModel Ch2OutXlrMute
        {
            get; protected set;
        }

        /// <summary>
        /// Channel 3 Output SUB Mute
        /// </summary>
        public SigmaParameterViewModel Ch3OutSubMute
        {
            // Taken from DspA at index 62 like every other mute property, not from DspB.
            get; protected set;
        }

        /// <summary>
        /// Channel 3 Output SPK Mute
        /// </summary>
        public SigmaParameterViewModel Ch3OutSpkMute
        {
            get; protected set;
        }

        /// <summary>
        /// Channel 3 Output XLR Mute
        /// </summary>
        public SigmaParameterViewModel Ch3OutXlrMute
        {
            get; protected set;
        }

        /// <summary>
        /// Channel 4 Output SUB Mute
        /// </summary>
        public SigmaParameterViewModel Ch4OutSubMute
        {
            get; protected set;
        }

        /// <summary>
        /// Channel 4 Output SPK Mute
        /// </summary>
        public SigmaParameterViewModel Ch4OutSpkMute
        {
            get; protected set;
        }

        /// <summary>
        /// Channel 4 Output XLR Mute
        /// </summary>
        public SigmaParameterViewModel Ch4OutXlrMute
        {
            get; protected set;
        }

        /// <summary>
        /// Delay1 for Output Channel 1
        /// </summary>
        public SigmaDelayViewModel DelayOutput1 { get; private set; }

        /// <summary>
        /// Delay1 for Output Channel 2
        /// </summary>
        public SigmaDelayViewModel DelayOutput2 { get; private set; }

        /// <summary>
        /// Delay for Output Channel 3
        /// </summary>
        public SigmaDelayViewModel DelayOutput3 { get; private set; }

        /// <summary>
        /// Multiband Compressor ViewModel
        /// </summary>
        public MultibandCompressorViewModel MultiBandCompressor { get; protected set; }

        /// <summary>
        /// PELRITO MKI Amplifier
        /// </summary>
        public Core.Framework.Amplifier Amplifier
        {
            // Casts m_device on every read, so the property needs m_device to be a
            // BRD28KBaseModel; any other device type makes the cast throw InvalidCastException.
            get
            {
                return ((BRD28KBaseModel)this.m_device).Amp;
            }
        }

        /// <summary>
        /// 장비에서 읽어온 Factory Preset Header 목록
        /// </summary>
        public BindableCollection<MelviLix.Devices.BRD28K.Presets.PresetFactoryHeaderViewModel> AvailableFactoryPresets { get; protected set; }

        /// <summary>
        /// 사용자 설정에 있는 Factory Preset 정보
        /// </summary>
        private List<FactoryPresetInfo> m_PresetsInfo;

        /// <summary>
        /// Output Temp Look Up Table
        /// </summary>
        private Dictionary<int, float> m_TempVoltTable;

        /// <summary>
        /// Multi-Purpose ADC DFF Read Timer
        /// </summary>
        private DispatcherTimer m_Timer;

        /// <summary>
        /// One configuration per output channel; SetModel names them after OutputChannel1 ("SUB")
        /// and OutputChannel2 ("SPK"), and the configuration-read handler picks them by Id 0 and 1.
        /// </summary>
        FactoryOutputConfigurationViewModel OutputConfiguration1;
        FactoryOutputConfigurationViewModel OutputConfiguration2;
        /// <summary>
        /// PELRITO MKI V2 ViewModel Constructor
        /// </summary>
        public KMTMKIViewModel()
            : base()
        {
            // The preset info list starts empty; SetModel fills it from .kafk files, and both
            // configurations are handed this same list instance.
            this.m_PresetsInfo = new List<FactoryPresetInfo>();
            this.Configurations = new BindableCollection<FactoryOutputConfigurationViewModel>();
            this.AvailableFactoryPresets = new BindableCollection<MelviLix.Devices.BRD28K.Presets.PresetFactoryHeaderViewModel>();

            // Remote values updated by model_ReadAdcCompleted: OutTemp from ADC channels 1 and 2,
            // the two protection flags from channels 3 and 4.
            this.OutTemp = new RemoteComponent<double>();
            this.Ch1Protection = new RemoteComponent<bool>();
            this.Ch2Protection = new RemoteComponent<bool>();

            #region Look Up Table
            {
                // Maps temperature keys in steps of 5, from 0 to 95, to voltages that fall as the
                // key rises; the ADC handler scans adjacent pairs in insertion order, so new
                // entries must keep keys ascending and voltages descending.
                this.m_TempVoltTable = new Dictionary<int, float>();
                this.m_TempVoltTable.Add(0, 3.86f);
                this.m_TempVoltTable.Add(5, 3.66f);
                this.m_TempVoltTable.Add(10, 3.43f);
                this.m_TempVoltTable.Add(15, 3.2f);
                this.m_TempVoltTable.Add(20, 2.96f);
                this.m_TempVoltTable.Add(25, 2.71f);
                this.m_TempVoltTable.Add(30, 2.47f);
                this.m_TempVoltTable.Add(35, 2.24f);
                this.m_TempVoltTable.Add(40, 2.02f);
                this.m_TempVoltTable.Add(45, 1.82f);
                this.m_TempVoltTable.Add(50, 1.63f);
                this.m_TempVoltTable.Add(55, 1.46f);
                this.m_TempVoltTable.Add(60, 1.3f);
                this.m_TempVoltTable.Add(65, 1.16f);
                this.m_TempVoltTable.Add(70, 1.04f);
                this.m_TempVoltTable.Add(75, 0.93f);
                this.m_TempVoltTable.Add(80, 0.83f);
                this.m_TempVoltTable.Add(85, 0.75f);
                this.m_TempVoltTable.Add(90, 0.67f);
                // The last entry, 95 at 0.61, only serves as the lower end of the 90-95 bracket; a
                // converted value below 0.61 or above 3.86 matches no bracket at all.
                this.m_TempVoltTable.Add(95, 0.61f);
            }
            #endregion

            // A DispatcherTimer raises Tick on the dispatcher thread that created it, here every
            // five seconds; the constructor only sets the interval and the handler.
            this.m_Timer = new DispatcherTimer();
            this.m_Timer.Interval = new TimeSpan(0, 0, 5);
            // The handler is attached once, here; SetModel does not attach it again.
            this.m_Timer.Tick += new EventHandler(m_Timer_Tick);
   
        }


        /// <summary>
        /// 멀티 퍼폼디바이스에서 읽어오는 채널 선언 
        /// </summary>
        private void m_Timer_Tick(object sender, EventArgs e)
        {
            // Requests ADC channels 1 through 6 (i < 7) on each tick; the results come back
            // through model_ReadAdcCompleted, which acts on channels 1-4.
            for(int i = 1; i < 7; i++)
                ((BRD28KBaseModel)this.m_device).ReadAdc(i);
        }

        /// <summary>
        /// PELRITO MKI v2의 ViewModel에 PELRITO MKI v2 device 연결
        /// </summary>
        /// <param name="device"></param>
        public override void SetModel(Core.Framework.Services.Device.IDevice device)
        {
            // base.SetModel must run first because every step below reads DspA, DspB or m_device.
            base.SetModel(device);

            #region Initializing Sigma Architacture Channel from DSP A

            #region A로 들어오는 CH1의 PEQ 기능


            // Each filter view model gets its frequency, boost and Q parameters plus a callback
            // that forwards filter-type changes to ChangeFilterTypeHelper with the same two
            // arguments.
            var _InputChannel1DSP = new List<SigmaFilterViewModel>();
            _InputChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[CH1_F1_FREQ_ADDR],
                                                          this.DspA.Parameters[CH1_F1_BOOST_ADDR],
                                                          this.DspA.Parameters[CH1_F1_Q_ADDR],
                                                          (x, y) => this.ChangeFilterTypeHelper(x, y)));
            _InputChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[CH1_F2_FREQ_ADDR],
                                                          this.DspA.Parameters[CH1_F2_BOOST_ADDR],
                                                          this.DspA.Parameters[CH1_F2_Q_ADDR],
                                                          (x, y) => this.ChangeFilterTypeHelper(x, y)));
            _InputChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[CH1_F3_FREQ_ADDR],
                                                          this.DspA.Parameters[CH1_F3_BOOST_ADDR],
                                                          this.DspA.Parameters[CH1_F3_Q_ADDR],
                                                          (x, y) => this.ChangeFilterTypeHelper(x, y)));
            #endregion

            #region A로 들어오는 CH2의 PEQ 기능

            var _InputChannel2DSP = new List<SigmaFilterViewModel>();
            _InputChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[CH2_F1_FREQ_ADDR],
                                                          this.DspA.Parameters[CH2_F1_BOOST_ADDR],
                                                          this.DspA.Parameters[CH2_F1_Q_ADDR],
                                                          (x, y) => this.ChangeFilterTypeHelper(x, y)));
            _InputChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[CH2_F2_FREQ_ADDR],
                                                          this.DspA.Parameters[CH2_F2_BOOST_ADDR],
                                                          this.DspA.Parameters[CH2_F2_Q_ADDR],
                                                          (x, y) => this.ChangeFilterTypeHelper(x, y)));
            _InputChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[CH2_F3_FREQ_ADDR],
                                                          this.DspA.Parameters[CH2_F3_BOOST_ADDR],
                                                          this.DspA.Parameters[CH2_F3_Q_ADDR],
                                                          (x, y) => this.ChangeFilterTypeHelper(x, y)));
            #endregion

            #region B로 들어오는 CH3의 PEQ 기능
            // Channels 3 and 4 read from DspB, at indices that on DspA belong to the multiband
            // compressor.
            var _InputChannel3DSP = new List<SigmaFilterViewModel>();
            _InputChannel3DSP.Add(new SigmaFilterViewModel(this.DspB.Parameters[CH3_F1_FREQ_ADDR],
                                                          this.DspB.Parameters[CH3_F1_BOOST_ADDR],
                                                          this.DspB.Parameters[CH3_F1_Q_ADDR],
                                                          (x, y) => this.ChangeFilterTypeHelper(x, y)));
            _InputChannel3DSP.Add(new SigmaFilterViewModel(this.DspB.Parameters[CH3_F2_FREQ_ADDR],
                                                          this.DspB.Parameters[CH3_F2_BOOST_ADDR],
                                                          this.DspB.Parameters[CH3_F2_Q_ADDR],
                                                          (x, y) => this.ChangeFilterTypeHelper(x, y)));
            _InputChannel3DSP.Add(new SigmaFilterViewModel(this.DspB.Parameters[CH3_F3_FREQ_ADDR],
                                                          this.DspB.Parameters[CH3_F3_BOOST_ADDR],
                                                          this.DspB.Parameters[CH3_F3_Q_ADDR],
                                                          (x, y) => this.ChangeFilterTypeHelper(x, y)));
            #endregion

            #region B로 들어오는 CH4의 PEQ 기능
            var _InputChannel4DSP = new List<SigmaFilterViewModel>();
            _InputChannel4DSP.Add(new SigmaFilterViewModel(this.DspB.Parameters[CH4_F1_FREQ_ADDR],
                                                          this.DspB.Parameters[CH4_F1_BOOST_ADDR],
                                                          this.DspB.Parameters[CH4_F1_Q_ADDR],
                                                          (x, y) => this.ChangeFilterTypeHelper(x, y)));
            _InputChannel4DSP.Add(new SigmaFilterViewModel(this.DspB.Parameters[CH4_F2_FREQ_ADDR],
                                                          this.DspB.Parameters[CH4_F2_BOOST_ADDR],
                                                          this.DspB.Parameters[CH4_F2_Q_ADDR],
                                                          (x, y) => this.ChangeFilterTypeHelper(x, y)));
            _InputChannel4DSP.Add(new SigmaFilterViewModel(this.DspB.Parameters[CH4_F3_FREQ_ADDR],
                                                          this.DspB.Parameters[CH4_F3_BOOST_ADDR],
                                                          this.DspB.Parameters[CH4_F3_Q_ADDR],
                                                          (x, y) => this.ChangeFilterTypeHelper(x, y)));
            #endregion

            // The level parameter and the three-filter list form each input channel; the names
            // IN1, IN2, DIG3 and DIG4 label the four inputs.
            this.InputChannel1 = new SigmaChannelViewModel(this.DspA.Parameters[CH1_LEVEL1_ADDR],
                                                              _InputChannel1DSP);
            this.InputChannel1.Name = "IN1";
            this.InputChannel2 = new SigmaChannelViewModel(this.DspA.Parameters[CH2_LEVEL1_ADDR],
                                                              _InputChannel2DSP);
            this.InputChannel2.Name = "IN2";
            this.InputChannel3 = new SigmaChannelViewModel(this.DspB.Parameters[CH3_LEVEL1_ADDR],
                                                              _InputChannel3DSP);
            this.InputChannel3.Name = "DIG3";
            this.InputChannel4 = new SigmaChannelViewModel(this.DspB.Parameters[CH4_LEVEL1_ADDR],
                                                              _InputChannel4DSP);
            this.InputChannel4.Name = "DIG4";
            #endregion

            #region Xover 1채널에 필요한 PEQ 기능
            // Each output filter list holds six filters, added in F1 to F6 order.
            var _OutputChannel1DSP = new List<SigmaFilterViewModel>();
            _OutputChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[OUT1_F1_FREQ_ADDR],
                                                                 this.DspA.Parameters[OUT1_F1_BOOST_ADDR],
                                                                 this.DspA.Parameters[OUT1_F1_Q_ADDR],
                                                                 (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _OutputChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[OUT1_F2_FREQ_ADDR],
                                                                 this.DspA.Parameters[OUT1_F2_BOOST_ADDR],
                                                                 this.DspA.Parameters[OUT1_F2_Q_ADDR],
                                                                 (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _OutputChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[OUT1_F3_FREQ_ADDR],
                                                                 this.DspA.Parameters[OUT1_F3_BOOST_ADDR],
                                                                 this.DspA.Parameters[OUT1_F3_Q_ADDR],
                                                                 (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _OutputChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[OUT1_F4_FREQ_ADDR],
                                                                 this.DspA.Parameters[OUT1_F4_BOOST_ADDR],
                                                                 this.DspA.Parameters[OUT1_F4_Q_ADDR],
                                                                 (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _OutputChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[OUT1_F5_FREQ_ADDR],
                                                                 this.DspA.Parameters[OUT1_F5_BOOST_ADDR],
                                                                 this.DspA.Parameters[OUT1_F5_Q_ADDR],
                                                                 (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _OutputChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[OUT1_F6_FREQ_ADDR],
                                                                 this.DspA.Parameters[OUT1_F6_BOOST_ADDR],
                                                                 this.DspA.Parameters[OUT1_F6_Q_ADDR],
                                                                 (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            #endregion

            #region Xover 2채널에 필요한 PEQ 기능
            var _OutputChannel2DSP = new List<SigmaFilterViewModel>();
            _OutputChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[OUT2_F1_FREQ_ADDR],
                                                                 this.DspA.Parameters[OUT2_F1_BOOST_ADDR],
                                                                 this.DspA.Parameters[OUT2_F1_Q_ADDR],
                                                                 (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _OutputChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[OUT2_F2_FREQ_ADDR],
                                                                 this.DspA.Parameters[OUT2_F2_BOOST_ADDR],
                                                                 this.DspA.Parameters[OUT2_F2_Q_ADDR],
                                                                 (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _OutputChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[OUT2_F3_FREQ_ADDR],
                                                                 this.DspA.Parameters[OUT2_F3_BOOST_ADDR],
                                                                 this.DspA.Parameters[OUT2_F3_Q_ADDR],
                                                                 (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _OutputChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[OUT2_F4_FREQ_ADDR],
                                                                 this.DspA.Parameters[OUT2_F4_BOOST_ADDR],
                                                                 this.DspA.Parameters[OUT2_F4_Q_ADDR],
                                                                 (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _OutputChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[OUT2_F5_FREQ_ADDR],
                                                                 this.DspA.Parameters[OUT2_F5_BOOST_ADDR],
                                                                 this.DspA.Parameters[OUT2_F5_Q_ADDR],
                                                                 (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _OutputChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[OUT2_F6_FREQ_ADDR],
                                                                 this.DspA.Parameters[OUT2_F6_BOOST_ADDR],
                                                                 this.DspA.Parameters[OUT2_F6_Q_ADDR],
                                                                 (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            #endregion

            // Output channels also take the phase index; the delay is kept outside the channel, in
            // DelayOutput1 and DelayOutput2.
            this.OutputChannel1 = new SigmaOutputChannelViewModel(this.DspA.Parameters[OUT1_LEVEL1_ADDR],
                                                                     this.DspA.Parameters[OUT1_PHASE1_ADDR],
                                                                     _OutputChannel1DSP);
            // This name is copied into OutputConfiguration1.Name further down, so channel and
            // configuration share the label "SUB".
            this.OutputChannel1.Name = "SUB";
            this.OutputChannel2 = new SigmaOutputChannelViewModel(this.DspA.Parameters[OUT2_LEVEL1_ADDR],
                                                                     this.DspA.Parameters[OUT2_PHASE1_ADDR],
                                                                     _OutputChannel2DSP);
            this.OutputChannel2.Name = "SPK";

            // Each delay wraps the index named by the output's delay constant: 90 for output 1,
            // 112 for output 2.
            this.DelayOutput1 = new SigmaDelayViewModel(this.DspA.Parameters[OUT1_DELAY1_ADDR]);
            this.DelayOutput2 = new SigmaDelayViewModel(this.DspA.Parameters[OUT2_DELAY1_ADDR]);


            #region Factory Preset 1의 Channel 하나를 만들고 Output에서 하나는 사용, 하나는 Preset List용으로만 사용

            // Ten filters, F1-F6 PEQ first and CROSS F1-F4 after; the position in this list is the
            // only link between a filter and its role, so reordering changes which filter appears
            // in which slot of the factory channel.
            var _FactoryChannel1DSP = new List<SigmaFilterViewModel>();
            _FactoryChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT1_F1_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT1_F1_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT1_F1_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT1_F2_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT1_F2_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT1_F2_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT1_F3_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT1_F3_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT1_F3_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT1_F4_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT1_F4_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT1_F4_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT1_F5_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT1_F5_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT1_F5_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT1_F6_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT1_F6_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT1_F6_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT1_CROSS_F1_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT1_CROSS_F1_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT1_CROSS_F1_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT1_CROSS_F2_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT1_CROSS_F2_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT1_CROSS_F2_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT1_CROSS_F3_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT1_CROSS_F3_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT1_CROSS_F3_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel1DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT1_CROSS_F4_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT1_CROSS_F4_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT1_CROSS_F4_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );

            // The peak compressor takes hold, decay and curve; the shelf compressor below takes
            // the RMS coefficient first, then the same three kinds of value.
            var _FactoryChannel1PeakCompressor = new SigmaPeakCompressorViewModel(this.DspA.Parameters[FCT1_PK_HOLD_ADDR],
                                                                                   this.DspA.Parameters[FCT1_PK_DECAY_ADDR],
                                                                                   this.DspA.Parameters[FCT1_PK_CURVE_ADDR]);

            var _FactoryChannel1ShelfCompressor = new SigmaRMSCompressorViewModel(this.DspA.Parameters[FCT1_HR_RMSTC_ADDR],
                                                                                   this.DspA.Parameters[FCT1_HR_HOLD_ADDR],
                                                                                   this.DspA.Parameters[FCT1_HR_DECAY_ADDR],
                                                                                   this.DspA.Parameters[FCT1_HR_CURVE_ADDR]);

            // Argument order is level1, filter list, shelf compressor, peak compressor, level2,
            // level3, delay (181), phase (182).
            this.FactoryChannelA1 = new SigmaFactoryChannelViewModel(this.DspA.Parameters[FCT1_LEVEL1_ADDR],
                                                                         _FactoryChannel1DSP,
                                                                         _FactoryChannel1ShelfCompressor,
                                                                         _FactoryChannel1PeakCompressor,
                                                                         this.DspA.Parameters[FCT1_LEVEL2_ADDR],
                                                                         this.DspA.Parameters[FCT1_LEVEL3_ADDR],
                                                                         this.DspA.Parameters[FCT1_DELAY1_ADDR],
                                                                         this.DspA.Parameters[FCT1_PHASE1_ADDR]);
            // The names "Factory SUB" and "Factory SPK" pair the factory channels with the SUB and
            // SPK outputs by label only.
            this.FactoryChannelA1.Name = "Factory SUB";
            #endregion

            #region Factory Preset 2의 Channel 하나를 만들고 Output에서 하나는 사용, 하나는 Preset List용으로만 사용
            // Same construction as preset 1, using the FCT2 indices from 192 to 233.
            var _FactoryChannel2DSP = new List<SigmaFilterViewModel>();
            _FactoryChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT2_F1_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT2_F1_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT2_F1_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT2_F2_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT2_F2_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT2_F2_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT2_F3_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT2_F3_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT2_F3_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT2_F4_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT2_F4_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT2_F4_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT2_F5_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT2_F5_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT2_F5_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT2_F6_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT2_F6_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT2_F6_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT2_CROSS_F1_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT2_CROSS_F1_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT2_CROSS_F1_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT2_CROSS_F2_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT2_CROSS_F2_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT2_CROSS_F2_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT2_CROSS_F3_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT2_CROSS_F3_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT2_CROSS_F3_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );
            _FactoryChannel2DSP.Add(new SigmaFilterViewModel(this.DspA.Parameters[FCT2_CROSS_F4_FREQ_ADDR],
                                                             this.DspA.Parameters[FCT2_CROSS_F4_BOOST_ADDR],
                                                             this.DspA.Parameters[FCT2_CROSS_F4_Q_ADDR],
                                                             (x, y) => this.ChangeFilterTypeHelper(x, y))
            );

            var _FactoryChannel2PeakCompressor = new SigmaPeakCompressorViewModel(this.DspA.Parameters[FCT2_PK_HOLD_ADDR],
                                                                                   this.DspA.Parameters[FCT2_PK_DECAY_ADDR],
                                                                                   this.DspA.Parameters[FCT2_PK_CURVE_ADDR]);

            var _FactoryChannel2ShelfCompressor = new SigmaRMSCompressorViewModel(this.DspA.Parameters[FCT2_HR_RMSTC_ADDR],
                                                                                   this.DspA.Parameters[FCT2_HR_HOLD_ADDR],
                                                                                   this.DspA.Parameters[FCT2_HR_DECAY_ADDR],
                                                                                   this.DspA.Parameters[FCT2_HR_CURVE_ADDR]);

            this.FactoryChannelA2 = new SigmaFactoryChannelViewModel(this.DspA.Parameters[FCT2_LEVEL1_ADDR],
                                                                         _FactoryChannel2DSP,
                                                                         _FactoryChannel2ShelfCompressor,
                                                                         _FactoryChannel2PeakCompressor,
                                                                         this.DspA.Parameters[FCT2_LEVEL2_ADDR],
                                                                         this.DspA.Parameters[FCT2_LEVEL3_ADDR],
                                                                         this.DspA.Parameters[FCT2_DELAY1_ADDR],
                                                                         this.DspA.Parameters[FCT2_PHASE1_ADDR]);
            this.FactoryChannelA2.Name = "Factory SPK";
            #endregion

            // The mute properties hold the DSP A parameter objects themselves, so binding to them
            // reads and writes those parameters.
            this.Ch1OutSubMute = this.DspA.Parameters[CH1_A1_ADD];
            this.Ch1OutSpkMute = this.DspA.Parameters[CH1_A2_ADD];
            this.Ch1OutXlrMute = this.DspA.Parameters[CH1_B1_ADD];

            this.Ch2OutSubMute = this.DspA.Parameters[CH2_A1_ADD];
            this.Ch2OutSpkMute = this.DspA.Parameters[CH2_A2_ADD];
            this.Ch2OutXlrMute = this.DspA.Parameters[CH2_B1_ADD];

            this.Ch3OutSubMute = this.DspA.Parameters[CH3_A1_ADD];
            this.Ch3OutSpkMute = this.DspA.Parameters[CH3_A2_ADD];
            this.Ch3OutXlrMute = this.DspA.Parameters[CH3_B1_ADD];

            this.Ch4OutSubMute = this.DspA.Parameters[CH4_A1_ADD];
            this.Ch4OutSpkMute = this.DspA.Parameters[CH4_A2_ADD];
            this.Ch4OutXlrMute = this.DspA.Parameters[CH4_B1_ADD];

            #region ChannelManager와의 연결

            #region 입력 채널(IN1, IN2, DIG3, DIG4)
            // Channels receives eight entries in a fixed order: four inputs, two outputs, two
            // factory channels.
            this.Channels.Add(this.InputChannel1);
            this.Channels.Add(this.InputChannel2);
            this.Channels.Add(this.InputChannel3);
            this.Channels.Add(this.InputChannel4);
            #endregion

            #region X-OVER 출력
            this.Channels.Add(this.OutputChannel1);
            this.Channels.Add(this.OutputChannel2);
            #endregion

            #region FACTORY Preset용. 물리단 Channel에는 반영되지 않는다.
            // Factory channels are listed with the others, but per the region note they are not
            // reflected on a physical channel.
            this.Channels.Add(this.FactoryChannelA1);
            this.Channels.Add(this.FactoryChannelA2);
            #endregion
            #endregion

            #region InputChannel 할당.
            // InputChannels, OutputChannels and FactoryChannels are separate collections holding
            // the same instances already added to Channels.
            this.InputChannels.Add(this.InputChannel1);
            this.InputChannels.Add(this.InputChannel2);
            this.InputChannels.Add(this.InputChannel3);
            this.InputChannels.Add(this.InputChannel4);
            #endregion

            #region OutputChannel 할당.
            this.OutputChannels.Add(this.OutputChannel1);
            this.OutputChannels.Add(this.OutputChannel2);
            #endregion


            #region FactoryChannel 할당.
            this.FactoryChannels.Add(this.FactoryChannelA1);
            this.FactoryChannels.Add(this.FactoryChannelA2);
            #endregion

            #region Factory Preset 로딩
            // Looks for Presets\Factory under the folder of the entry executable; when the folder
            // is missing, m_PresetsInfo stays empty and the configurations start with no speakers.
            var _FactoryPresetRootPath = string.Format(@"{0}\Presets\Factory",
                                                                    Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
            if (Directory.Exists(_FactoryPresetRootPath))
            {
                // Only files with the .kafk extension are loaded, in the order Directory.GetFiles
                // returns them.
                var _FilePath = Directory.GetFiles(_FactoryPresetRootPath, "*.kafk");
                foreach (var _Path in _FilePath)
                {
                    // Every loaded preset is kept, duplicates included; later lookups by Guid use
                    // FirstOrDefault, so the first file with a given Guid wins.
                    var _Preset = FactoryPresetProvider.Load(_Path);
                    this.m_PresetsInfo.Add(_Preset);
                }
            }

            // Both configurations share the m_PresetsInfo list and start from the amplifier's
            // impedance and power, with the power cast to float.
            this.OutputConfiguration1 = new FactoryOutputConfigurationViewModel(this.m_PresetsInfo,
                                                                                                      ((BRD28KBaseModel)this.m_device).Amp.Impedance,
                                                                                                      (float)((BRD28KBaseModel)this.m_device).Amp.Power)
            {
                // The object initializer sets Name right after construction, before the
                // configuration is added to Configurations.
                Name        = this.OutputChannel1.Name
            };

            this.OutputConfiguration2 = new FactoryOutputConfigurationViewModel(this.m_PresetsInfo,
                                                                                                      ((BRD28KBaseModel)this.m_device).Amp.Impedance,
                                                                                                      (float)((BRD28KBaseModel)this.m_device).Amp.Power)
            {
                Name        = this.OutputChannel2.Name
            };
            // OutputConfiguration1 is added before OutputConfiguration2, matching Ids 0 and 1 in
            // the configuration-read handler.
            this.Configurations.Add(this.OutputConfiguration1);
            this.Configurations.Add(this.OutputConfiguration2);

            #region 장비가 연결된 경우 사용 가능한 스피커 목록 추가
            // File-based speaker names are offered only when the device is online at the time
            // SetModel runs; otherwise names arrive later through the header-read handler.
            if (m_device.Status.State == Core.Framework.Services.Device.DeviceLinkState.Online)
            {
                // Adds every preset name to every configuration, keeping file order; with three
                // files and two configurations that is six Add calls, with no duplicate check
                // here.
                this.m_PresetsInfo.ForEach(x => this.Configurations.ToList().ForEach(y => y.AvailableSpeakers.Add(x.Header.Name)));
            }
            #endregion
            #endregion

            #region Multiband Compressor 초기화
            {
                // The three filters, the RMS compressor and the phase, mute and bypass parameters
                // are passed in the constructor's parameter order, so the phase parameter becomes
                // Polarity.
                this.MultiBandCompressor = new MultibandCompressorViewModel(new SigmaFilterViewModel(this.DspA.Parameters[MBCOMP_F1_FREQ_ADDR],
                                                                                                                                               this.DspA.Parameters[MBCOMP_F1_BOOST_ADDR],
                                                                                                                                               this.DspA.Parameters[MBCOMP_F1_Q_ADDR],
                                                                                                                                               (x, y) => this.ChangeFilterTypeHelper(x, y)),
                                                                                                                      new SigmaFilterViewModel(this.DspA.Parameters[MBCOMP_F2_FREQ_ADDR],
                                                                                                                                               this.DspA.Parameters[MBCOMP_F2_BOOST_ADDR],
                                                                                                                                               this.DspA.Parameters[MBCOMP_F2_Q_ADDR],
                                                                                                                                               (x, y) => this.ChangeFilterTypeHelper(x, y)),
                                                                                                                      new SigmaFilterViewModel(this.DspA.Parameters[MBCOMP_F3_FREQ_ADDR],
                                                                                                                                               this.DspA.Parameters[MBCOMP_F3_BOOST_ADDR],
                                                                                                                                               this.DspA.Parameters[MBCOMP_F3_Q_ADDR],
                                                                                                                                               (x, y) => this.ChangeFilterTypeHelper(x, y)),
                                                                                                                      new SigmaRMSCompressorViewModel(this.DspA.Parameters[MBCOMP_HR_RMSTC_ADDR],
                                                                                                                                                                                         this.DspA.Parameters[MBCOMP_HR_HOLD_ADDR],
                                                                                                                                                                                         this.DspA.Parameters[MBCOMP_HR_DECAY_ADDR],
                                                                                                                                                                                         this.DspA.Parameters[MBCOMP_HR_CURVE_ADDR]),
                                                                                                                      this.DspA.Parameters[MBCOMP_PHASE_ADDR],
                                                                                                                      this.DspA.Parameters[MBCOMP_MUTE_ADDR],
                                                                                                                      this.DspA.Parameters[MBCOMP_BYPASS_ADDR]
                                                                                                                     );
            }
            #endregion


        }

        /// <summary>
        /// kamodel에서 발생되는 이벤트 핸들러를 현재 ViewModel에 연결
        /// </summary>
        /// <param name="model"></param>
        protected override void SetHandler(BRD28KBaseModel model)
        {
            // Base handlers are attached first, then this model's three factory-preset events.
            base.SetHandler(model);

            // The three subscriptions below must stay in step with the three removals in
            // RemoveHandler, or a handler would run twice after the model is set again.
            var kamodel = model as Brd28kFactoryPresettableBaseModel;
            kamodel.PresetFactoryConfigurationReadComlpleted += kamodel_PresetFactoryConfigurationReadComlpleted;
            kamodel.PresetFactoryHeaderReadCompleted += kamodel_PresetFactoryHeaderReadCompleted;
            kamodel.ReadFactoryPresetCompleted += kamodel_ReadFactoryPresetCompleted;
        }

        /// <summary>
        /// kamodel에서 발생되는 이벤트 핸들러를 현재 ViewModel에서 제거
        /// </summary>
        /// <param name="model"></param>
        protected override void RemoveHandler(BRD28KBaseModel model)
        {
            base.RemoveHandler(model);

            // Mirrors SetHandler: the same three handlers are removed after the base removal.
            var kamodel = model as Brd28kFactoryPresettableBaseModel;
            kamodel.PresetFactoryConfigurationReadComlpleted -= kamodel_PresetFactoryConfigurationReadComlpleted;
            kamodel.PresetFactoryHeaderReadCompleted -= kamodel_PresetFactoryHeaderReadCompleted;
            kamodel.ReadFactoryPresetCompleted -= kamodel_ReadFactoryPresetCompleted;
        }

        /// <summary>
        /// model GetPresetCountCompleted Event Handler
        /// </summary>
        protected virtual void kamodel_GetPresetCountCompleted(object sender, GetValueCompleteddEventArgs<int> e)
        {
            // Asks for one header per preset index from 0 to e.Value - 1; a count of 0 or less
            // sends no request, and the headers come back through the model's events.
            for (int i = 0; i < e.Value; i++)
            {
                (this.m_device as Brd28kFactoryPresettableBaseModel).ReadPresetHeader(i);
            }
        }

        /// <summary>
        /// PELRITO MI v2 device PresetHeaderReadCompleted Event Handler
        /// </summary>
        /// <param name="e">ReadPresetHeaderCompletedEventArgs</param>
        protected virtual void kamodel_PresetFactoryHeaderReadCompleted(object sender, ReadFactoryPresetHeaderCompletedEventArgs e)
        {
            // The duplicate check looks only at configuration 1 but adds to both, which keeps the
            // two speaker lists equal as long as they start equal.
            if (this.OutputConfiguration1.AvailableSpeakers.Contains(e.Header.Name) == false)
            {
                this.OutputConfiguration1.AvailableSpeakers.Add(e.Header.Name);
                // Both lists receive the name in the same step, so configuration 2 never performs
                // its own check.
                this.OutputConfiguration2.AvailableSpeakers.Add(e.Header.Name);
            }

            // Headers are matched by Guid: a known Guid refreshes name, Guid, Id and revision in
            // place, an unknown one appends a new PresetFactoryHeaderViewModel.
            var _Presets = this.AvailableFactoryPresets.FirstOrDefault(x => x.Guid == e.Header.Guid);
            if (_Presets != null)
            {
                _Presets.Name = e.Header.Name;
                // Guid, Id and Rev are cast to int before they are stored on the header view
                // model.
                _Presets.Guid = (int)e.Header.Guid;
                _Presets.Id = (int)e.Header.Id;
                _Presets.Rev = (int)e.Header.Rev;
            }
            else
            {
                this.AvailableFactoryPresets.Add(new PresetFactoryHeaderViewModel(e.Header));
            }
        }

        /// <summary>
        /// PELRITO MI v2 device PresetConfigurationReadComlpleted Event Handler
        /// </summary>
        /// <param name="e">ReadPresetConfigurationCompletedEventArgs</param>
        protected virtual void kamodel_PresetFactoryConfigurationReadComlpleted(object sender, ReadFactoryPresetConfigurationCompletedEventArgs e)
        {
            // Id 0 fills the SUB configuration, Id 1 the SPK one; any other Id is ignored.
            switch (e.Id)
            {
                case 0:
                    this.ReadConfigurationHelper(this.OutputConfiguration1, e.Configuration);
                    break;

                case 1:
                    this.ReadConfigurationHelper(this.OutputConfiguration2, e.Configuration);
                    break;
            }
        }

        #region 전력증폭기 AD컨버팅을 통한 값을 읽어오기 및 온도 센서 값 호환을 위한 읽어옴

        /// <summary>
        /// PELRITO MKI v2 디바이스 model ReadAdcCompleted Event Handler
        /// </summary>
        /// <param name="e">AdcReadCompletedEventArgs</param>
        protected override void model_ReadAdcCompleted(AdcReadCompletedEventArgs e)
        {
            // Base handling runs first for every channel, including 5 and 6.
            base.model_ReadAdcCompleted(e);

            switch (e.Channel)
            {
                #region Temp for Left Multi-Purpose ADC Converting Reading
                case 1:
                    // The raw reading goes through Utilits.map with 4095 and 3.3, giving the value
                    // this code treats as a voltage, then through a second map with 3.91 and 4.82
                    // before the table lookup.
                    double _Voltage = Utilits.map(4095, 0, 3.3, 0, e.Value);
                    var _TempConvertValue = Utilits.map(3.91f, 0, 4.82f, 0, _Voltage);
                    // The dictionary is copied to a list so neighbouring entries can be reached by
                    // index; the search relies on the list keeping the order in which the entries
                    // were added.
                    var _TableList = this.m_TempVoltTable.ToList();
                    // Finds the first entry whose voltage is above the converted value while the
                    // next entry's voltage is below it; for 2.5, entry 25 (2.71) and its successor
                    // 30 (2.47) bracket it, so key 25 is chosen. Strict comparisons mean a value
                    // exactly equal to a table voltage matches nothing.
                    var _PreliminaryTemp = _TableList.FirstOrDefault(x =>
                                                                    {
                                                                        var _Index = _TableList.IndexOf(x);
                                                                        // The last entry has no successor, so it can never
                                                                        // be chosen itself.
                                                                        if (_Index < _TableList.Count - 1)
                                                                        {
                                                                            if ((_TempConvertValue > _TableList[_Index + 1].Value) && (_TempConvertValue < _TableList[_Index].Value))
                                                                                return true;
                                                                        }

                                                                        return false;
                                                                    });

                    // FirstOrDefault yields the default pair (key 0, value 0) when no bracket
                    // fits; no table entry equals that, so this check means a bracket was found,
                    // and otherwise OutTemp keeps its previous value.
                    if (_PreliminaryTemp.Equals(new KeyValuePair<int, float>()) == false)
                    {
                        // Passes the bracket's lower voltage, upper voltage, then the keys in the
                        // same order, plus the converted value; for 2.5 the call is map(2.47,
                        // 2.71, 30, 25, 2.5).
                        this.OutTemp.Update(Utilits.map(_TableList[_TableList.IndexOf(_PreliminaryTemp) + 1].Value,
                                                         _TableList[_TableList.IndexOf(_PreliminaryTemp)].Value,
                                                         _TableList[_TableList.IndexOf(_PreliminaryTemp) + 1].Key,
                                                         _TableList[_TableList.IndexOf(_PreliminaryTemp)].Key,
                                                         _TempConvertValue));
                    }
                    break;
                #endregion

                #region Temp for Right Multi-Purpose ADC Converting Reading
                // The right-side reading runs the same steps as channel 1 and writes to the same
                // OutTemp, so whichever of the two readings arrives last is the one shown.
                case 2:
                    _Voltage = Utilits.map(4095, 0, 3.3, 0, e.Value);
                    // Same second mapping as channel 1, with 4.82 passed as a double rather than a
                    // float.
                    _TempConvertValue = Utilits.map(3.91f, 0, 4.82, 0, _Voltage);
                    _TableList = this.m_TempVoltTable.ToList();
                    _PreliminaryTemp = _TableList.FirstOrDefault(x =>
                                                                    {
                                                                        var _Index = _TableList.IndexOf(x);
                                                                        if (_Index < _TableList.Count - 1)
                                                                        {
                                                                            if ((_TempConvertValue > _TableList[_Index + 1].Value) && (_TempConvertValue < _TableList[_Index].Value))
                                                                                return true;
                                                                        }

                                                                        return false;
                                                                    });

                    if (_PreliminaryTemp.Equals(new KeyValuePair<int, float>()) == false)
                    {
                        this.OutTemp.Update(Utilits.map(_TableList[_TableList.IndexOf(_PreliminaryTemp) + 1].Value,
                                                         _TableList[_TableList.IndexOf(_PreliminaryTemp)].Value,
                                                         _TableList[_TableList.IndexOf(_PreliminaryTemp) + 1].Key,
                                                         _TableList[_TableList.IndexOf(_PreliminaryTemp)].Key,
                                                         _TempConvertValue));
                    }
                    break;
                #endregion

                #region No. 3 Channel Protection Left
                case 3:
                    // Readings above 4000 set the flag to false and anything up to and including
                    // 4000 sets it true; 4095 gives false, 4000 gives true.
                    if (e.Value > 4000)
                        this.Ch1Protection.Update(false);
                    else
                        this.Ch1Protection.Update(true);

                    break;
                #endregion

                #region No. 4 Channel Protection Right
                case 4:
                    // Same threshold for the right channel, written to Ch2Protection.
                    if (e.Value > 4000)
                        this.Ch2Protection.Update(false);
                    else
                        this.Ch2Protection.Update(true);

                    break;
                #endregion

                // Channels 5 and 6 are requested by the timer but cause no change here beyond the
                // base handling.
                case 5:
                    break;

                case 6:
                    break;

            }
        }
        #endregion


        /// <summary>
        /// Kamodel ReadFactoryPresetCompleted Event Handler
        /// ex. GetFactoryPresetOperation
        /// </summary>
        /// <param name="e">ReadFactoryPresetCompletedEventArgs</param>

        protected virtual void kamodel_ReadFactoryPresetCompleted(object sender, ReadFactoryPresetCompletedEventArgs e)
        {
            // Offers to save the raw preset bytes; the suggested name is the Id padded to two
            // digits, an underscore and the header name, so Id 3 with name "Sub" gives
            // "03_Sub.bin".
            var _SaveFileDialog = new SaveFileDialog();
            _SaveFileDialog.FileName = string.Format("{0:D2}_{1}.bin", e.Preset.Header.Id, e.Preset.Header.Name);
            _SaveFileDialog.Filter = "Binary Factory Preset ( .bin )|*.bin";

            // ShowDialog returns bool?, and '!= false' is also true for null, so only an explicit
            // false result skips the write.
            if (_SaveFileDialog.ShowDialog() != false)
            {
                var _FileName = _SaveFileDialog.FileName;
                // An empty name skips the write without notice; File.WriteAllBytes replaces any
                // existing file at that path.
                if (string.IsNullOrEmpty(_FileName) == false)
                    File.WriteAllBytes(_FileName, e.PresetRawData.ToArray());
            }
        }

        /// <summary>
        /// PELRITO MKI v2 device ExportPresetCompleted Event Handler
        /// </summary>
        /// <param name="e">ExportPresetCompletedEventArgs</param>
        protected override void model_ExportPresetCompleted(ExportPresetCompletedEventArgs e)
        {
        }

        /// <summary>
        /// ReadConfigurationHelper
        /// </summary>
        /// <param name="vm">FactoryOutputConfigurationViewModel</param>
        /// <param name="userConf">FactoryPresetUserConfigurationInfo</param>
        private void ReadConfigurationHelper(FactoryOutputConfigurationViewModel vm, FactoryPresetUserConfigurationInfo userConf)
        {
            // Looks up the saved speaker by Guid among the loaded preset files; when none matches,
            // the configuration is left untouched.
            var _Speaker = this.m_PresetsInfo.FirstOrDefault(x => x.Header.Guid == userConf.SpeakerGuid);
            if (_Speaker != null)
            {
                // The speaker name is copied on every match, "NONE" included.
                vm.SpeakerModel = _Speaker.Header.Name;
                // Impedance and quantity are copied only when the speaker is not named "NONE";
                // level balancing is set either way, true only when Balancing equals 1.
                if (vm.SpeakerModel != "NONE")
                {
                    vm.Impedance = (float)userConf.SpeakerImpedance;
                    vm.Quantity = (int)userConf.Quantity;
                }
                vm.LevelBalancing = userConf.Balancing == 1 ? true : false;

                // The paired model is looked up the same way; on a match its name and quantity are
                // copied whether or not its Guid is 0, and nothing changes when no file matches.
                var _PairWhit = this.m_PresetsInfo.FirstOrDefault(x => x.Header.Guid == userConf.PairWhitGuid);
                if (_PairWhit != null && _PairWhit.Header.Guid != 0)
                {
                    vm.PairWhitModel = _PairWhit.Header.Name;
                    vm.PairWhitQuantity = (int)userConf.PairWhitQuantity;
                }
                else if (_PairWhit != null && _PairWhit.Header.Guid == 0)
                {
                    vm.PairWhitModel = _PairWhit.Header.Name;
                    vm.PairWhitQuantity = (int)userConf.PairWhitQuantity;
                }
            }
        }

        /// <summary>
        /// 마우스 왼쪽 버튼이 눌러진 경우 발생되는 이벤트 핸들러.
        /// Drag n Drop의 시작점이 된다.
        /// </summary>
        /// <param name="e">MouseButtonEventArgs</param>
        public void PreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Only sources derived from FrameworkElement start a drag, and the data dragged is
            // this view model itself.
            var _FrameworkElement = e.OriginalSource as FrameworkElement;
            if (_FrameworkElement != null)
            {
                var _DataContext = this;
                // DoDragDrop does not return until the drag ends, and marking the event handled
                // afterwards stops it from routing further.
                DragDrop.DoDragDrop(_FrameworkElement,
                                    _DataContext,
                                    DragDropEffects.Move);
                e.Handled = true;
            }
        }




        /// <summary>
        /// 공장 출하시 설정하는 데이터를 설정한다
        /// </summary>
        /// <param name="presets">프립셋 리스트</param>
        public async void WriteFactoryPresetsGroup(IEnumerable<FactoryPresetInfo> presets)
        {
            // The alive-check timer is paused while the write runs; the restart sits after the
            // await, so it happens only when the operation completes without throwing.
            this.m_AliveCheckTimer.Stop();
            var _Result = await (this.m_device as Brd28kFactoryPresettableBaseModel).WriteFactoryPresetsAndReloadAllOperation(presets);
            this.m_AliveCheckTimer.Start();
        }

        /// <summary>
        /// Same pause-and-resume pattern as WriteFactoryPresetsGroup, here for reading the header
        /// and payload of the configuration given by cfgID; being async void, callers cannot await
        /// it.
        /// </summary>
        public async void ReadCurrentOutputConfigurationData(int cfgID)
        {
            this.m_AliveCheckTimer.Stop();
            await (this.m_device as Brd28kFactoryPresettableBaseModel).ReadCurrentOuptuConfigurationPresetHeaderAndPayLoadOperation(cfgID);
            this.m_AliveCheckTimer.Start();
        }
    }
}
