/*
 * Group view model for KH items, exported through MEF with a new instance per import. It offers a
 * single grouping mode and accepts every item.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Core.Framework.Services;
using MelviLix.Devices.BRD28K;

namespace MelviLix.Devices.Concert.ViewModels
{
    [Export(typeof(KHGroupViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KHGroupViewModel : BRD28KGroupBase<KHViewModel>
    {
        #region Fields
        /// <summary>
        /// Filled once in the constructor and returned as-is by AvailableModes, so every caller
        /// sees and can change this same list.
        /// </summary>
        List<GroupMode> m_groupModes;
        #endregion

        #region Constructor
        public KHGroupViewModel()
        {
            this.DisplayName = "KHGroup";
            m_groupModes = new List<GroupMode>();
            m_groupModes.Add(GroupMode.None);
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Returns the availables modes for the current group
        /// </summary>
        public override List<GroupMode> AvailableModes
        {
            get { return this.m_groupModes; }
        }

        /// <summary>
        /// Group can handle anything.
        /// </summary>
        public override bool CanAdd(KHViewModel value)
        {
            // Both paths return true, so an item is accepted whether the group is empty or not.
            if (this.Count > 0)
            {
                return true;
            }

            return true;
        }
        #endregion
    }
}
