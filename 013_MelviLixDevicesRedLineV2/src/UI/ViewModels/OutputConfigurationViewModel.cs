/*
 * Screen for assigning speaker presets to device outputs and writing them to the device.
 * OnInitialize loads factory preset descriptions from .kafk files and listens for changes on the
 * second output's configuration. When that output's speaker model changes, the handler pairs both
 * outputs with each other's model or sets both pairings to "NONE". Apply runs only after the user
 * confirms. It builds a user preset for each output, writes and loads it on the matching channel,
 * then reinitializes the model. TryClose removes the handler that OnInitialize added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.IO;
using System.Reflection;

using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.UI.ViewModels;
using MelviLix.Devices.BRD28K.Presets;
using MelviLix.Devices.RedLineV2.ViewModels;

namespace MelviLix.Devices.RedLineV2.UI.ViewModels
{
    /// <summary>
    /// As a non-shared MEF part, each import gets its own instance with its own preset list and
    /// event handler.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(OutputConfigurationViewModel))]
    class OutputConfigurationViewModel : Brd28kUIViewModelBase
    {
		/// <summary>
		/// Factory presets looked up by Header.Name against the model names held in each output
		/// configuration.
		/// </summary>
		List<FactoryPresetInfo> m_PresetsInfo;

        public OutputConfigurationViewModel()
        {
			m_PresetsInfo = new List<FactoryPresetInfo>();
        }

        public override uint UIGuid
        {
            get { return 99u; }
        }

        public override string Name
        {
            get { return "Output Configuration"; }
        }

		protected override void OnInitialize()
		{
			KMTMKIViewModel nkmtvm = ViewModel as KMTMKIViewModel;
			// Only Configurations[1] is watched, so a model change on output 0 does not re-run the
			// pairing logic.
			nkmtvm.Configurations[1].PropertyChanged += OutputConfigurationViewModel_PropertyChanged;
            // Presets are searched in <entry assembly directory>\Presets\Factory, top folder only.
            string searchPath = string.Format("{0}\\Presets\\Factory",Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
            if (Directory.Exists(searchPath))
            {
                string[] filePaths = Directory.GetFiles(searchPath,"*.kafk");
                foreach (var fpath in filePaths)
                {
                    FactoryPresetInfo preset = FactoryPresetProvider.Load(fpath);
                    m_PresetsInfo.Add(preset);
                }
            }
		}

        public override void TryClose()
        {
			KMTMKIViewModel nkmtvm = ViewModel as KMTMKIViewModel;
			nkmtvm.Configurations[1].PropertyChanged -= OutputConfigurationViewModel_PropertyChanged;
			base.TryClose();
        }

		void OutputConfigurationViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a SpeakerModel change triggers pairing; other property changes are ignored.
			if (e.PropertyName == "SpeakerModel")
			{
				KMTMKIViewModel nkmtvm = ViewModel as KMTMKIViewModel;
				FactoryPresetInfo preset = m_PresetsInfo.FirstOrDefault(x => x.Header.Name == nkmtvm.Configurations[1].SpeakerModel);
				// A Type 0 preset cross-pairs the outputs. For example, with A on output 0 and B
				// on output 1, output 0 is paired with B and output 1 with A. Any other type, or a
				// model with no preset, sets both pairings to "NONE".
				if (preset != null && preset.Attribute.Type == 0)
				{
					nkmtvm.Configurations[0].PairWhitModel = nkmtvm.Configurations[1].SpeakerModel;
					nkmtvm.Configurations[1].PairWhitModel = nkmtvm.Configurations[0].SpeakerModel;
				}
				else
				{
					nkmtvm.Configurations[0].PairWhitModel = "NONE";
					nkmtvm.Configurations[1].PairWhitModel = "NONE";
				}
					
			}
		}

        public async void Apply()
        {
           var result = MessageBox.Show("Do you want apply the current configuration ?", "K-framework", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

            if (result == MessageBoxResult.Yes)
            {
				int chanID = 0;
				foreach (var Output in (ViewModel as KMTMKIViewModel).Configurations)
				{
					// chanID counts every configuration, including those without a matching
					// preset, so channel numbers always match configuration positions.
					var Speaker = m_PresetsInfo.FirstOrDefault(x => x.Header.Name == Output.SpeakerModel);
					if (Speaker != null)
					{
						double amplificatorPow = (ViewModel as KMTMKIViewModel).Amplifier.Power;
						double amplificatorImpedance = (ViewModel as KMTMKIViewModel).Amplifier.Impedance;
						// q = 10·log10(speaker power) − 10·log10(amp power × amp impedance /
						// output impedance), in decibels. For example, 1000 W, 4 Ω and an 8 Ω
						// output give 26.99, and a 250 W speaker gives 23.98, so q is about −3.01.
						double q = -(10 * Math.Log10(amplificatorPow * amplificatorImpedance / Output.Impedance) - 10 * Math.Log10(Speaker.Attribute.Pow));
						double pf = Speaker.Attribute.Pf;
						FactoryPresetUserConfigurationInfo userPreset = new FactoryPresetUserConfigurationInfo()
						{
							SpeakerGuid = Speaker.Header.Guid,
							SpeakerImpedance = (byte)Output.Impedance,
							Quantity = (byte)Output.Quantity,
							PairWhitGuid = (byte)0,
							PairWhitQuantity = (byte)0,
							SpeakerPresetId = Speaker.Header.Id,
							Balancing = (byte)0
						};
						// Balancing is 1 when LevelBalancing is set and 0 otherwise.
						userPreset.Balancing = (byte)(Output.LevelBalancing ? 1 : 0);
						var PairWhit = m_PresetsInfo.FirstOrDefault(x => x.Header.Name == Output.PairWhitModel);
						if (PairWhit != null)
						{
							// A Type 0 paired preset supplies its own Pf in place of the
							// speaker's.
							if (PairWhit.Attribute.Type == 0)
								pf = PairWhit.Attribute.Pf;

							// q is lowered only when the speaker is at least as sensitive as its
							// pair. For example, sensitivities of 100 and 97 lower q by 3.
							if (Speaker.Attribute.Sensibility >= PairWhit.Attribute.Sensibility)
								q = q - (Speaker.Attribute.Sensibility - PairWhit.Attribute.Sensibility);

							userPreset.PairWhitGuid = PairWhit.Header.Guid;
							userPreset.PairWhitQuantity = (byte)Output.PairWhitQuantity;

						}
						// Each channel is written and then loaded before the next channel starts,
						// because both calls are awaited in turn.
						await ((Brd28kFactoryPresettableBaseModel)ViewModel.GetModel()).WritePresetConfiguration(chanID, userPreset);
						await ((Brd28kFactoryPresettableBaseModel)ViewModel.GetModel()).LoadPresetConfiguration(chanID);
					}
					chanID++;
				}
                // The model is reinitialized once, after every channel has been processed.
                ViewModel.GetModel().Initialize();
            }
        }
    }

}
