/*
 * A group view model over PELRITOViewModel devices; NonShared gives each import a new instance.
 */
#region

using System.ComponentModel.Composition;
using MelviLix.Devices.BRD28K;

#endregion

namespace MelviLix.Devices.RedLineV2.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(PELRITOGroupViewModel))]
    public class PELRITOGroupViewModel : BRD28KGroupBase<PELRITOViewModel>
    {
        public PELRITOGroupViewModel()
            : base()
        {
            DisplayName = "PELRITOGroup";
        }
    }
}
