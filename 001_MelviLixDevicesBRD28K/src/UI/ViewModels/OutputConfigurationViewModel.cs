/*
 * Turns the speaker settings for each output of the device view model into factory preset
 * configurations and writes them to the device. On initialization it loads every .kafk file from
 * the Presets\Factory folder beside the entry executable into a list of preset infos. Apply then
 * matches each output's speaker model and paired model against those presets by header name. It
 * builds a user configuration record, writes it to the device slot given by the output's position,
 * and reloads that slot. Once every output is handled, it reinitializes the model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using MelviLix.Audio.Components;
using MelviLix.Devices.BRD28K.Presets;

namespace MelviLix.Devices.BRD28K.UI.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(OutputConfigurationViewModel))]
    internal class OutputConfigurationViewModel : Brd28kUIViewModelBase
    {
        #region Attributs

        /// <summary>
        /// Factory presets read from disk and searched by Header.Name in Apply. It stays empty when
        /// the folder does not exist.
        /// </summary>
        private readonly List<FactoryPresetInfo> m_PresetsInfo;
        #endregion

        #region Properties
        public override uint UIGuid {
            get { return 42; }
        }

        public override string Name
        {
            get { return "Output Configuration"; }
        }
        #endregion

        public OutputConfigurationViewModel(){
            m_PresetsInfo = new List<FactoryPresetInfo>();
        }

        protected override void OnInitialize(){
            // The folder is resolved from the entry assembly's location, not from the working
            // directory.
            var path = string.Format("{0}\\Presets\\Factory", Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
            if (Directory.Exists(path))
            {
                string[] files = Directory.GetFiles(path, "*.kafk");
                foreach (string f in files)
                {
                    FactoryPresetInfo info = FactoryPresetProvider.Load(f);
                    m_PresetsInfo.Add(info);
                }
            }
        }

        public async void Apply(){
            var messageBoxResult = MessageBox.Show("Do you want apply the current configuration ?", "K-framework", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (messageBoxResult != MessageBoxResult.Yes)
                return;

            // The slot index is the output's position in Configurations. It also advances for
            // outputs that are skipped, so later outputs keep their own slot. For example, if the
            // second of three outputs has no matching preset, the third output still writes to
            // slot 2.
            int presetId = 0;
            foreach (FactoryOutputConfigurationViewModel output in ((IFactoryConfigurable)ViewModel).Configurations){
                FactoryOutputConfigurationViewModel output1 = output;
                FactoryPresetInfo speakerPreset = m_PresetsInfo.FirstOrDefault(x=>x.Header.Name == output1.SpeakerModel);
                if (speakerPreset == null)
                {
                    presetId++;
                    continue;
                }

                double powerAmp = ViewModel.Amplifier.Power;
                double impedanceAmp = ViewModel.Amplifier.Impedance;
                double gainDb = -(10*Math.Log10(powerAmp*impedanceAmp/output1.Impedance) - 10*Math.Log10(speakerPreset.Attribute.Pow));
                double fFilter = speakerPreset.Attribute.Pf;

                FactoryPresetInfo pairPreset = m_PresetsInfo.FirstOrDefault(x => x.Header.Name == output1.PairWhitModel);
                if (pairPreset != null)
                {
                    if (pairPreset.Attribute.Type == 0)
                            fFilter = pairPreset.Attribute.Pf;
                    if (speakerPreset.Attribute.Sensibility >= pairPreset.Attribute.Sensibility)
                        gainDb-= speakerPreset.Attribute.Sensibility - pairPreset.Attribute.Sensibility;
                }
                        
                // The pairing fields start at zero and are filled only below, when a paired preset
                // is found. Impedance, quantity and preset id are narrowed to byte.
                var str = new FactoryPresetUserConfigurationInfo
                {
                    SpeakerGuid = speakerPreset.Header.Guid,
                    SpeakerImpedance = (byte) output1.Impedance,
                    Quantity = (byte) output1.Quantity,
                    PairWhitGuid = 0x0000,
                    PairWhitQuantity = 0x00,
                    Balancing = 0x00,
                    SpeakerPresetId = (byte) speakerPreset.Header.Id
                };
                str.Balancing = (byte)(output1.LevelBalancing ? 1 : 0);

                // PairWhitModel is looked up the same way as the speaker model. When no preset
                // matches, the record is written with no pairing.
                if (pairPreset != null){
                    str.PairWhitGuid = pairPreset.Header.Guid;
                    str.PairWhitQuantity = (byte)output1.PairWhitQuantity;
                }

                // Each write is awaited and then read back with LoadPresetConfiguration before the
                // next output, so slots are handled one at a time in order. Initialize on the
                // model runs only after the loop ends.
                await ((Brd28kFactoryPresettableBaseModel)ViewModel.GetModel()).WritePresetConfiguration(presetId, str);
                await ((Brd28kFactoryPresettableBaseModel)ViewModel.GetModel()).LoadPresetConfiguration(presetId);
                presetId++;
            }
            ((Brd28kFactoryPresettableBaseModel)ViewModel.GetModel()).Initialize();
        }
    }
}
