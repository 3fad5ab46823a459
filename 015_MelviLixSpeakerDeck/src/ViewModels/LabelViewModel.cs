/*
 * Holds one display string for binding; setting Label raises PropertyChanged so views showing it
 * update.
 */
namespace MelviLix.SpeakerDeck.ViewModels
{
    using Caliburn.Micro;

    public class LabelViewModel: PropertyChangedBase
    {
        #region private members

        /// <summary>
        /// Null until a value is assigned.
        /// </summary>
        private string m_Label;
        #endregion

        #region public properties

        /// <summary>
        /// Display string
        /// </summary>
        public string Label
        {
            get
            {
                return m_Label;
            }
            set
            {
                m_Label = value;
                NotifyOfPropertyChange(() => Label);
            }
        }
        #endregion
    }
}
