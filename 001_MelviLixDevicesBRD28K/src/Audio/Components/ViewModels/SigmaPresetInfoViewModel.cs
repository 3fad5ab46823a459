using MelviLix.Devices.BRD28K.Audio.Components.Models;

namespace MelviLix.Devices.BRD28K.Audio.Components.ViewModels
{
    /// <summary>
    /// Encapsulate a sigma preset info
    /// </summary>
    public class SigmaPresetInfoViewModel : Caliburn.Micro.PropertyChangedBase
    {
        #region PUBLIC METHODS
        #region Constructor
        /// <summary>
        /// Create a new instance of preset informations
        /// </summary>
        /// <param name="Pname">Preset name</param>
        /// <param name="id">Preset id</param>
        public SigmaPresetInfoViewModel(string Pname, int id)
        {
            PresetName = Pname;
            PresetID = id;
        }

        /// <summary>
        /// Create a new instance of preset informations
        /// </summary>
        /// <param name="Pname">Preset name</param>
        /// <param name="id">Preset id</param>
        /// <param name="validity">Preset validity</param>
        public SigmaPresetInfoViewModel(string Pname, int id, PresetValidity validity)
        {
            PresetName = Pname;
            PresetID = id;
            Validity = validity;
        }
        #endregion
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Get/Set preset name
        /// </summary>
        public string PresetName
        {
            get { return m_presetName; }
            set
            {
                m_presetName = value;
                // Notifies even when the same value is assigned again.
                NotifyOfPropertyChange(() => PresetName);
            }
        }
        /// <summary>
        /// Get/set preset ID
        /// </summary>
        public int PresetID
        {
            get { return m_presetId; }
            set
            {
                m_presetId = value;
                NotifyOfPropertyChange(() => PresetID);
            }
        }

        /// <summary>
        /// Get/Set the preset validity
        /// </summary>
        public PresetValidity Validity
        {
            get { return m_validity; }
            set
            {
                // Notification is raised only on a real change, unlike PresetName and PresetID,
                // which notify on every set.
                if (this.m_validity != value)
                {
                    this.m_validity = value;
                    NotifyOfPropertyChange(()=> Validity);
                }
            }
        }
        #endregion


        #region ATTRIBUTES
        private string m_presetName;
        private int m_presetId;

        private PresetValidity m_validity;
        #endregion

    }
}
