/*
 * UI with a numeric UIGuid whose view model can be read and replaced, with a Boolean result.
 */
using System;

namespace Core.Framework.Services.UI
{
    public interface IManagedUI
    {
        uint UIGuid { get; }

        object GetManageableViewModel();
        Boolean SetManageableViewModel(object model);
    }
}
