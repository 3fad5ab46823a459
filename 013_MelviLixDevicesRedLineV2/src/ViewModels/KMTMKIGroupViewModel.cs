/*
 * A group view model over KMTMKIViewModel devices; NonShared creation gives each import its own
 * instance.
 */
#region

using System.ComponentModel.Composition;
using MelviLix.Devices.BRD28K;

#endregion

namespace MelviLix.Devices.RedLineV2.ViewModels
{
    /// <summary>
    ///     Description of a PELRITO MKI group device.
    /// </summary>
    [Export(typeof(KMTMKIGroupViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KMTMKIGroupViewModel : BRD28KGroupBase<KMTMKIViewModel>
    {
        public KMTMKIGroupViewModel()
            : base()
        {
            DisplayName = "KMTMKIGroup";
        }
    }
}
