/*
 * MEF-exported, non-shared device view model whose displayed Name is fixed text; setting Name
 * still updates the device through the base setter.
 */
using System.ComponentModel.Composition;

namespace Core.Framework.Common
{
    [Export(typeof(UnsupportedDeviceViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UnsupportedDeviceViewModel : GenericDeviceViewModel
    {
        public override string Name
        {
            get
            {
                return "Unsupported Device";
            }
            set
            {
                base.Name = value;
            }
        }
       
    }
}
