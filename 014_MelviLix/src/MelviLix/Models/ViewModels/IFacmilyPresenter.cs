/*
 * The non-generic interface lets one conductor hold presenters of any element type, and the
 * generic one gives a typed list.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace MelviLix.Models.ViewModels
{
    public interface IFacmilyPresenter
    {
        String Name { get; }
        IList Etities { get; }
    }

    public interface IFacmilyPresenter<T> : IFacmilyPresenter
    {
       new IList<T> Etities { get; }
    }
}
