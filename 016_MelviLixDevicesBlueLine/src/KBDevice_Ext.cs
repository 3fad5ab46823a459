/*
 * Extends the device with its private data block, compressor curves and configuration export and
 * import. Private data is read into privRawData and written back from it. ExportConfiguration
 * overlays the cached parameters on the default preset. ImportConfiguration applies a preset
 * either through an import state machine online or directly through the demo result paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services;
using Core.Framework.Services.Device;
using Core.Framework.Services.Events;
using Core.Framework.Utility;
using MelviLix.Devices.BlueLine.Presets;

namespace MelviLix.Devices.BlueLine
{
    public partial class KBDevice
    {
        /// <summary>
        /// This holds the block most recently read from the device or adopted during an import.
        /// </summary>
        protected Byte[] privRawData;
        protected List<CompressorCurve> compCurve;
        /// <summary>
        /// The demo dummy methods read parameter values and types from here.
        /// </summary>
        protected IniManager dspIniManager;

        public void GetPrivateData()
        {
            var message = new ConnectionRequest();
            message.Command = GET_PRIVATE_DATA_COMMAND;
            Int32 len = 128;// 64 bytes are enought, but we need 1 word more for delay protocol transactions
            message.Parameter = new object[] { this,ID, 0, len };

            CheckStatusAndSendData(message, () =>
            {
                var response = new ConnectionResponse();
                // The demo reply carries 100 zero bytes, which become privRawData through
                // ReadPrivateDataCommandResult.
                response.Parameter = new object[] { this, 0, 0, new Byte[100] };


                ReadPrivateDataCommandResult(response);
            });

        }
        public virtual void WritePrivateData()
        {
            var message = new ConnectionRequest();
            message.Command = WRITE_PRIVATE_DATA_COMMAND;

            // The block is sent exactly as it is currently cached.
            message.Parameter = new object[] { this,ID, 0, privRawData };
            CheckStatusAndSendData(message, () =>
            {
                var response = new ConnectionResponse();
                response.Parameter = new object[] { this, 0 };
                WritePrivateDataCommandResult(response);
            });


        }

        /// <summary>
        /// Because the method is virtual, a subclass decides what the flag means. Here the request
        /// carries privRawData in the same way as the parameterless overload.
        /// </summary>
        public virtual void WritePrivateData(Boolean defaultData)
        {
            var message = new ConnectionRequest();
            message.Command = WRITE_PRIVATE_DATA_COMMAND;

            message.Parameter = new object[] { this,ID, 0, privRawData };
            CheckStatusAndSendData(message, () =>
            {
                var response = new ConnectionResponse();
                response.Parameter = new object[] { this, 0 };
                WritePrivateDataCommandResult(response);
            });
            

        }

        /// <summary>
        /// The serial as a private block holds it: 11 ASCII bytes, zero-padded, and all zeros
        /// unless the device is online.
        /// </summary>
        protected Byte[] SerialNumberField()
        {
            var field = new Byte[11];
            if (Status.State == DeviceLinkState.Online)
                System.Text.Encoding.ASCII.GetBytes(SerialNumber, 0, Math.Min(SerialNumber.Length, 11), field, 0);
            return field;
        }

        /// <summary>
        /// The serial read from a private block's field, up to its first zero byte.
        /// </summary>
        protected static String SerialNumberFromField(Byte[] field)
        {
            // For a field holding "AB12" followed by zero bytes, the result is "AB12". A field
            // with no zero byte yields all of its characters.
            return System.Text.Encoding.ASCII.GetString(field).Split('\0')[0];
        }

        public virtual void LoadCompressorCurve(Int32 dspid, Int32 paramid, String cmpPath)
        {
            var message = new ConnectionRequest();
            message.Command = LOAD_COMPRESSORC_CURVE_COMMAND;

            // The matching curve's path is updated before the request is sent, so the cached name
            // changes even if the device later reports an error. For example, "curves/soft.cmp"
            // gives the name "soft".
            var curve = compCurve.FirstOrDefault(x => x.Id == paramid);

            if (curve != null)
            {
                curve.CurvePath = cmpPath;
                curve.CurveName = System.IO.Path.GetFileNameWithoutExtension(cmpPath);
            }

            message.Parameter = new object[] { this,ID, 0, paramid, cmpPath };
          

            CheckStatusAndSendData(message, () =>
            {
                var response = new ConnectionResponse();
                response.Parameter = new object[] { this, 0 };
                LoadCompressorCurveCommandResult(response);
            });
        }


        /// <summary>
        /// Starts from the default preset and overwrites each parameter's Type, SubType and Value
        /// from ParamList, so every preset Id must be a valid slot. The private block and curves
        /// are copied into new lists.
        /// </summary>
        public KBPresetInfo ExportConfiguration()
        {
            var res = KBPreset.GetDefaultPreset(this);
            res.Date = DateTime.Now;
            res.DeviceType = Type;
            res.FwVersion = FirmVersion;

            foreach (var dsp in res.DspA)
            {
                foreach (var param in dsp.Value)
                {
                    param.SubType = this.ParamList[param.Id].SubType;
                    param.Type = ParamList[param.Id].Type;
                    param.Value = ParamList[param.Id].Value;
                }
            }

            res.PrivateData = new List<Byte>(privRawData);

            res.Curves = new List<CompressorCurve>(compCurve.ToArray());

            return res;
        }

        public void ImportConfiguration(KBPresetInfo pinfo)
        {
            
            // Online, the import runs through a state machine. In Demo, values go straight through
            // the demo paths. When Offline, nothing is done and no event is raised.
            if (Status.State != DeviceLinkState.Offline && Status.State != DeviceLinkState.Demo)
            {
                Status.SubState = DeviceState.Synchronize;
                ChangeStatus(Status);

                var paramts = new List<Core.Framework.Services.Parameter>();
                var addresses = new List<Int32>();

                foreach (var param in pinfo.DspA)
                {
                    foreach (var paramt in param.Value)
                    {
                        paramts.Add(paramt);
                        addresses.Add(paramt.Id);
                    }
                }

                 // Parameters are sorted by address, so the machine sends info and value requests
                 // in ascending address order.
                 var paramsSorted = paramts.OrderBy<Core.Framework.Services.Parameter, Int32>(x => x.Id).ToList();
                 addresses.Sort();

 

                Action<ConnectionRequest> actToExec = SendNotify;
                // Runs when the machine completes, returning the sub-state to Ready and reporting
                // success.
                System.Action actToComp = () =>
                {
                    Status.SubState = DeviceState.Ready;
                    ChangeStatus(Status);
                    OnImportConfigurationCompleted(new ImportConfigurationCompletedEventArgs(KBDevice.COMMAND_RESULT_OK));
                };


                var stateMachine = new ImportConfigurationStateMachine(actToExec, actToComp, paramsSorted,pinfo.PrivateData.ToArray(),this);
                // The machine is registered before Start, so the first reply can be routed to it.
                stateMachinesChache.Add(stateMachine.SessionID, stateMachine);
                stateMachine.Start();


            }
            else
            {



                if (Status.State == DeviceLinkState.Demo)
                {
                    // Each DSP entry's types are applied before its values. The demo result
                    // handlers run synchronously, so the cache is fully updated before the events
                    // below.
                    foreach (var param in pinfo.DspA)
                    {
                        foreach (var paramValue in param.Value)
                        {
                            SetParameterInfo(paramValue.DspId, paramValue.Id, paramValue.Type, paramValue.SubType);
                        }

                        foreach (var paramValue in param.Value)
                        {
                            SetParameter(paramValue.DspId, paramValue.Id, paramValue.Value);
                        }
                    }

                    OnReadPrivateDataCompleted(new ReadPrivateDataCompletedEventArgs(COMMAND_RESULT_OK,
                        pinfo.PrivateData.ToArray()));

                   

                    OnImportConfigurationCompleted(new ImportConfigurationCompletedEventArgs(COMMAND_RESULT_OK));
                }
            }
        }

        
    }
}
