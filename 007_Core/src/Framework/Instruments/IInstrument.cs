/*
 * Contracts for named instruments with an icon that run as a sequence of Caliburn.Micro results,
 * and for an observable bar that collects them.
 */
using System;
using System.Windows.Media;
using System.Collections.Generic;
using Caliburn.Micro;

namespace Core.Framework.Instruments
{
    public interface IInstrument
    {
        ImageSource Icon { get; }
        String Name { get; set; }

        IEnumerable<IResult> Execute();
    }

    public interface IInstrumentBar : IObservableCollection<IInstrument>
    {
        void Add(IInstrumentBar instrument);
    }
}
