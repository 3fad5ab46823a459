/*
 * Models one SigmaDsp chip as 512 parameter view models, indexed 0 to 511, all tagged with the dsp
 * id.
 */
using System;
using System.Collections.Generic;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;
using MelviLix.Audio.Components;

namespace MelviLix.Devices.BRD28K
{
    public class SigmaDsp
    {
        private int id;
        /// <summary>
        /// Id of dsp.
        /// </summary>
        public int Id
        {
            get { return this.id; }
            private set { this.id = value; }
        }
        private List<SigmaParameterViewModel> parameters;
        public List<SigmaParameterViewModel> Parameters
        {
            get { return this.parameters; }
            private set { this.parameters = value; }
        }
        public SigmaDsp(int dspid)
        {
            this.Id = dspid;
            Parameters = new List<SigmaParameterViewModel>();
            // Parameters[i] always has parameter index i, so callers can index the list directly
            // by parameter number.
            for (int i = 0; i < 512; i++)
            {
                Parameters.Add(new SigmaParameterViewModel(dspid, i));
            }
        }

        /// <summary>
        /// Same as the first constructor, but each parameter gets the callback to run when its
        /// value changes.
        /// </summary>
        public SigmaDsp(int dspid,Action<IParameter, Single> ActionToExecuteOnValueChange)
        {
            this.Id = dspid;
            Parameters = new List<SigmaParameterViewModel>();
            for (int i = 0; i < 512; i++)
            {
                Parameters.Add(new SigmaParameterViewModel(dspid, i,ActionToExecuteOnValueChange));
            }
        }
    }
}
