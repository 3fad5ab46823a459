/*
 * Defines a named command with an enabled flag, an icon that only subclasses can set, and an
 * Execute that yields a sequence of IResult steps.
 */
using System.Windows.Media;
using System.Collections.Generic;
using Caliburn.Micro;
using System.Windows;
using System.Windows.Interop;
using Core.Framework.Services;

namespace Core.Framework.Instruments
{
    public abstract class InstrumentBase : PropertyChangedBase, IInstrument
    {
        public abstract string Name { get; set; }

        public abstract bool CanExecute { get; set; }

        public abstract IEnumerable<IResult> Execute();

        public virtual ImageSource Icon { get; protected set;}
    }
}
