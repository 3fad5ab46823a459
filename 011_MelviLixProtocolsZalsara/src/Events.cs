using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace MelviLix.Protocols.Zalsara
{
    /// <summary>
    /// Base class for event arguments returned from method executions.
    /// </summary>
    public class ZalsaraEventArgs : EventArgs
    {
        /// <summary>
        /// The result code is stored as reported and is never checked here. Each event type defines
        /// its own meaning for it.
        /// </summary>
        private int result;
        private Guid tagId;

        /// <summary>
        /// Resulting code from method execution.
        /// </summary>
        public virtual int Result
        {
            get { return result; } 
            protected set { result = value; }
        }

        /// <summary>
        /// TagId from <see cref="Client.GetParamValue(int, int, Guid)"/> call.
        /// </summary>
        public virtual Guid TagId
        {
            get { return tagId; } 
            protected set { tagId = value; }
        }

        /// <summary>
        /// Initializes a new instance of the ZalsaraEventArgs class.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="tagid"></param>
        public ZalsaraEventArgs(int result, Guid tagid)
        {
            Result = result;
            TagId = tagid;
        }
    }

    /// <summary>
    /// Class represents the command PresetLoaded/PresetSaved event arguments once executed.
    /// </summary>
    public class PresetLoadedSavedEventArgs : EventArgs
    {
        private int presetId;
        private int result;

        /// <summary>
        /// Gets or sets the ID of savd/recalled preset.
        /// </summary>
        public int PresetId
        {
            get { return presetId; }
            set { presetId = value; }
        }

        /// <summary>
        /// Gets or sets the result of command execution.
        /// </summary>
        public int Result
        {
            get { return result; }
            set { result = value; }
        }

        /// <summary>
        /// Initializes a new instance of the PresetLoadedSavedEventArgs class.
        /// </summary>
        /// <param name="result">Result of command execution.</param>
        /// <param name="presetid">Id of loaded preset.</param>
        public PresetLoadedSavedEventArgs(int result, int presetid)
        {
            Result = result;
            PresetId = presetid;
        }
    }

    /// <summary>
    /// Class represents the ValidatePresetCompleted event arguments once executed.
    /// </summary>
    public class PresetValidityCompletedEventArgs : PresetLoadedSavedEventArgs
    {
        /// <summary>
        /// The value is stored as given and is not range-checked against the documented 0, 1 or 2.
        /// </summary>
        private int validity;

        /// <summary>
        /// The value shows the validity result (0, 1 or 2).
        /// </summary>
        public int Validity
        {
            get { return validity; }
            private set { validity = value; }
        }

        /// <summary>
        /// Initializes a new instance of PresetValidityCompletedEventArgs.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="presetid"></param>
        /// <param name="validity">The value shows the validity result (0, 1, 2).</param>
        public PresetValidityCompletedEventArgs(int result, int presetid, int validity)
            : base(result, presetid)
        {
            Validity = validity;
        }
    }

    /// <summary>
    /// Class represents the ImportConfigurationCompleted event arguments once executed.
    /// </summary>
    public class ImportConfigurationCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// The address sequences are kept as references and are never enumerated or copied here. A
        /// lazy sequence is evaluated each time a handler enumerates it.
        /// </summary>
        private int result;
        private IEnumerable<int> importingAddressDspA;
        private IEnumerable<int> importingAddressDspB;

        /// <summary>
        /// Gets the result from ImportConfiguration() routine.
        /// </summary>
        public int Result
        {
            get { return result; }
            private set { result = value; }
        }

        /// <summary>
        /// Gets the list of addresses of exported memory blocks from the DSP-A.
        /// </summary>
        public IEnumerable<int> ImportingAddressDspA
        {
            get { return importingAddressDspA; }
            private set { importingAddressDspA = value; }
        }

        /// <summary>
        /// Gets the list of addresses of exported memory blocks from the DSP-B.
        /// </summary>
        public IEnumerable<int> ImportingAddressDspB
        {
            get { return importingAddressDspB; }
            private set { importingAddressDspB = value; }
        }

        /// <summary>
        /// Initializes a new instance of class ImportConfigurationCompletedEventArgs.
        /// </summary>
        /// <param name="result">The result of DSP initializing.</param>
        /// <param name="addressesDspA">List of addresses which was imported during
        /// initializing DSP-A with stored configuration on device.</param>
        /// <param name="addressesDspB">List of addresses which was imported during
        /// initializing DSP-B with stored configuration on device.</param>
        public ImportConfigurationCompletedEventArgs(int result, 
            IEnumerable<int> addressesDspA, IEnumerable<int> addressesDspB)
        {
            // Null address sequences are accepted and passed on to handlers as they are.
            Result = result;
            ImportingAddressDspA = addressesDspA;
            ImportingAddressDspB = addressesDspB;
        }
    }

    /// <summary>
    /// Class represents the DlyZalsara event arguments once executed.
    /// </summary>
    public class GetV1000DelayCompletedEventArgs : EventArgs
    {
        private int result;
        private int delay;
        /// <summary>
        /// Delay1 is kept apart from Delay; both are raw integers and no unit is applied here.
        /// </summary>
        private int delay1;

        /// <summary>
        /// Gets the result from DlyZalsara() routine.
        /// </summary>
        public int Result
        {
            get { return result; }
            private set { result = value; }
        }
        /// <summary>
        /// Gets the delay between data packet and respond.
        /// </summary>
        public int Delay
        {
            get { return delay; }
            private set { delay = value; }
        }

        /// <summary>
        /// Gets the general delay of waiting for respond.
        /// </summary>
        public int Delay1
        {
            get { return delay1; }
            private set { delay1 = value; }
        }

        /// <summary>
        /// Initializes a new instance of class GetV1000DelayCompletedEventArgs.
        /// </summary>
        /// <param name="result">The result of routine executing.</param>
        /// <param name="delay">The delay between data packet and respond.</param>
        /// <param name="delay1">The general delay of waiting for respond.</param>
        public GetV1000DelayCompletedEventArgs(int result, int delay, int delay1)
        {
            Result = result;
            Delay = delay;
            Delay1 = delay1;
        }
    }

    /// <summary>
    /// Class represents the LoadZalsara event arguments once executed.
    /// </summary>
    public class SetParameterCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike most results in this file, this one has a public setter, so any handler can
        /// overwrite it before later handlers read it.
        /// </summary>
        private int result;

        /// <summary>
        /// Gets or sets the result from LoadZalsara() routine.
        /// </summary>
        public int Result
        {
            get { return result; }
            set { result = value; }
        }

        /// <summary>
        /// Initializes a new instance of the SetParameterCompletedEventArgs class.
        /// </summary>
        /// <param name="result">The result of load parameter routine executing.
        /// 0 means that parameter has been loaded successfully.</param>
        public SetParameterCompletedEventArgs(int result)
        {
            Result = result;
        }
    }

    /// <summary>
    /// Class represents the GetParamValue event arguments once executed.
    /// </summary>
    public class ParamValueEventArgs : ZalsaraEventArgs
    {
        /// <summary>
        /// Id and DspID together identify the parameter, so the same Id may arrive for different
        /// processors.
        /// </summary>
        private int id;
        private float value;
        private int dspId;

        /// <summary>
        /// Gets or sets the id of returned param.
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Gets or sets the value of returned param.
        /// </summary>
        public float Value
        {
            get { return value; }
            // this.value names the field; the bare value is the setter argument, which hides the
            // field of the same name.
            set { this.value = value; }
        }

        /// <summary>
        /// Gets or sets the ID of processor of returned param.
        /// </summary>
        public int DspID
        {
            get { return dspId; }
            set { dspId = value; }
        }


        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="result">The result of getting param value.</param>
        /// <param name="dspid">The processor ID of returned param.</param>
        /// <param name="id">The id of returned param.</param>
        /// <param name="value">The value of returned param.</param>
        /// <param name="tagId">The tag Id for async call.</param>
        public ParamValueEventArgs(int result, int dspid, int id, float value, Guid tagId)
            : base(result, tagId)
        {
            DspID = dspid;
            Id = id;
            Value = value;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="result">The result of getting param value.</param>
        /// <param name="dspid">The processor ID of returned param.</param>
        /// <param name="id">The id of returned param.</param>
        /// <param name="value">The value of returned param.</param>
        public ParamValueEventArgs(int result, int dspid, int id, float value)
            : base(result, Guid.Empty)
        {
            DspID = dspid;
            Id = id;
            Value = value;
        }
    }

    /// <summary>
    /// Class represents the GetParamInfo event arguments once executed.
    /// </summary>
    public class GetParamInfoEventArgs : ZalsaraEventArgs
    {
        private int dspId;
        private int id;
        private int type;
        private int subtype;

        /// <summary>
        /// Gets or sets returned dsp ID.
        /// </summary>
        public int DspID
        {
            get { return dspId; }
            set { dspId = value; }
        }
        /// <summary>
        /// Gets or sets returned id of param.
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Gets or sets returned type of param.
        /// </summary>
        public int Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// Gets or sets returned subtype of param.
        /// </summary>
        public int SubType
        {
            get { return subtype; }
            set { subtype = value; }
        }


        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="result">The result of getting param info.</param>
        /// <param name="dspid">The dsp ID of returned param.</param>
        /// <param name="id">The id of returned param.</param>
        /// <param name="type">The type of returned param.</param>
        /// <param name="subtype">The subtype of returned param.</param>
        /// <param name="tagid">The tag id for async call.</param>
        public GetParamInfoEventArgs(int result, int dspid, int id, int type, int subtype, Guid tagid)
            : base(result, tagid)
        {
            DspID = dspid;
            Id = id;
            Type = type;
            SubType = subtype;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="result">The result of getting param info.</param>
        /// <param name="dspid">The dsp ID of returned param.</param>
        /// <param name="id">The id of returned param.</param>
        /// <param name="type">The type of returned param.</param>
        /// <param name="subtype">The subtype of returned param.</param>
        public GetParamInfoEventArgs(int result, int dspid, int id, int type, int subtype)
            : base(result, Guid.Empty)
        {
            DspID = dspid;
            Id = id;
            Type = type;
            SubType = subtype;
        }
    }

    /// <summary>
    /// Class represents the SetParamInfo event arguments once executed.
    /// </summary>
    public class SetParamInfoEventArgs : EventArgs
    {
        /// <summary>
        /// This class derives from EventArgs rather than ZalsaraEventArgs, so it has no TagId, and
        /// handlers cannot match it to a tagged call.
        /// </summary>
        private int dspId;
        private int id;
        private int type;
        private int subtype;
        private int result;

        /// <summary>
        /// Gets or sets dsp ID of param to be processed.
        /// </summary>
        public int DspID
        {
            get { return dspId; }
            set { dspId = value; }
        }
        /// <summary>
        /// Gets or sets id of param to be processed.
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Gets or sets type of param to be processed.
        /// </summary>
        public int Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// Gets or sets subtype of param to be processed.
        /// </summary>
        public int SubType
        {
            get { return subtype; }
            set { subtype = value; }
        }
        /// <summary>
        /// Gets or sets result of <see cref="Client.SetParamInfo"/> execution.
        /// </summary>
        public int Result
        {
            get { return result; }
            set { result = value; }
        }


        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="result">The result of setting param info.</param>
        /// <param name="dspid">The dsp ID of returned param.</param>
        /// <param name="id">The id of returned param.</param>
        /// <param name="type">The type of returned param.</param>
        /// <param name="subtype">The subtype of returned param.</param>
        public SetParamInfoEventArgs(int result, int dspid, int id, int type, int subtype)
        {
            Result = result;
            DspID = dspid;
            Id = id;
            Type = type;
            SubType = subtype;
        }
    }

    /// <summary>
    /// Class represents the FilterTypeChanged event arguments once executed.
    /// </summary>
    public class FilterTypeChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The filter type is reported as a raw integer and is not mapped to any enumeration here.
        /// </summary>
        private int dspId;
        private int id;
        private int type;
        private int result;

        /// <summary>
        /// Gets or sets dsp ID of param to be processed.
        /// </summary>
        public int DspID
        {
            get { return dspId; }
            set { dspId = value; }
        }
        /// <summary>
        /// Gets or sets id of param to be processed.
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Gets or sets type of param to be processed.
        /// </summary>
        public int Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// Gets or sets result of <see cref="Client.ChangeFilterType"/> execution.
        /// </summary>
        public int Result
        {
            get { return result; }
            set { result = value; }
        }


        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="result">The result of setting param info.</param>
        /// <param name="dspid">The dsp ID of returned param.</param>
        /// <param name="id">The id of returned param.</param>
        /// <param name="type">The type of returned param.</param>
        public FilterTypeChangedEventArgs(int result, int dspid, int id, int type)
        {
            Result = result;
            DspID = dspid;
            Id = id;
            Type = type;
        }
    }

    /// <summary>
    /// Class represents the PresetNameLoaded event arguments once executed.
    /// </summary>
    public class PresetNameLoadedEventArgs : EventArgs
    {
        private int id;
        private int result;
        /// <summary>
        /// The name is stored as given; it may be null and is neither trimmed nor checked.
        /// </summary>
        private string name;

        /// <summary>
        /// Gets or sets if of returned preset.
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Gets or sets the result of PresetNameLoaded() execution.
        /// </summary>
        public int Result
        {
            get { return result; }
            set { result = value; }
        }
        /// <summary>
        /// Gets or sets the name of requested preset..
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="result">The result of getting preset name.</param>
        /// <param name="id">The id of returned preset.</param>
        /// <param name="name">The name of returned preset.</param>
        public PresetNameLoadedEventArgs(int result, int id, string name)
        {
            Result = result;
            Id = id;
            Name = name;
        }
    }

    /// <summary>
    /// Reports whether the device configuration was modified. IsChanged and Result are fixed once
    /// the object is built.
    /// </summary>
    public class GetAnythingChangedEvetArgs: EventArgs
    {
        private bool isChanged;
        private int result;

        /// <summary>
        /// Indicates that the current configuration was modified.
        /// </summary>
        public bool IsChanged
        {
            get { return isChanged; }
            private set { isChanged = value; }
        }

        /// <summary>
        /// Gets the execution state. 0 - success.
        /// </summary>
        public int Result
        {
            get { return result; }
            private set { result = value; }
        }

        /// <summary>
        /// The device reports the changed flag as an integer. Zero maps to false and any other
        /// value, including negatives, maps to true.
        /// </summary>
        public GetAnythingChangedEvetArgs(int result, int isChanged)
        {
            this.Result = result;
            // Any non-zero value counts as changed, so 1, 2 and -1 all set IsChanged to true.
            if (isChanged == 0)
                IsChanged = false;
            else
                IsChanged = true;
        }
    }

    /// <summary>
    /// Returns the result of <see cref="Client.GetV1000Mode"/> call.
    /// </summary>
    public class GetV1000ModeCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// The mode is a raw integer from the device and is not checked against any set of known
        /// modes.
        /// </summary>
        private int mode;
        private int result;

        /// <summary>
        /// Gets the current V1000 mode.
        /// </summary>
        public int Mode
        {
            get { return mode; }
            private set { mode = value; }
        }

        /// <summary>
        /// Gets the result of <see cref="Client.GetV1000Mode"/> invoke.
        /// </summary>
        public int Result
        {
            get { return result; }
            private set { result = value; }
        }

        public GetV1000ModeCompletedEventArgs(int result, int mode)
        {
            this.Result = result;
            this.Mode = mode;
        }
    }

    /// <summary>
    /// Returns the result of <see cref="Client.SetV1000Mode"/> call.
    /// </summary>
    public class SetV1000ModeCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Mode holds the value reported with the completed set call, as given to the constructor.
        /// </summary>
        private int mode;
        private int result;

        /// <summary>
        /// Gets the current V1000 mode.
        /// </summary>
        public int Mode
        {
            get { return mode; }
            private set { mode = value; }
        }

        /// <summary>
        /// Gets the result of <see cref="Client.SetV1000Mode"/> invoke.
        /// </summary>
        public int Result
        {
            get { return result; }
            private set { result = value; }
        }

        public SetV1000ModeCompletedEventArgs(int result, int mode)
        {
            this.Result = result;
            this.Mode = mode;
        }
    }

    /// <summary>
    /// Returns the result of <see cref="Client.ExportPreset"/> call.
    /// </summary>
    public class ExportPresetCompletedEventArgs : EventArgs
    {
        private int result;
        /// <summary>
        /// The list is kept by reference, so changes the producer makes after raising the event are
        /// visible to handlers.
        /// </summary>
        private List<byte> presetRawData;
        private string fileName;

        /// <summary>
        /// Indicates the result of <see cref="Client.ExportPreset"/> call.
        /// </summary>
        public int Result
        {
            get { return result; }
            private set { result = value; }
        }

        /// <summary>
        /// Gets the raw data of exported preset.
        /// </summary>
        public List<byte> PresetRawData
        {
            get { return presetRawData; }
            private set { presetRawData = value; }
        }

        /// <summary>
        /// Gets the name of the export file.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            private set { fileName = value; }
        }

        /// <summary>
        /// Neither the raw data nor the file name is checked for null.
        /// </summary>
        public ExportPresetCompletedEventArgs(int result, List<byte> preset, string filename)
        {
            this.Result = result;
            this.PresetRawData = preset;
            this.FileName = filename;
        }
    }

    /// <summary>
    /// Return the result of <see cref="Client.ImportPreset"/> call.
    /// </summary>
    public class ImportPresetCompletedEventArgs : EventArgs
    {
        private int result;
        private string fileName;
        private int presetId;


        /// <summary>
        /// Gets the result of <see cref="Client.ImportPreset"/> call.
        /// </summary>
        public int Result
        {
            get { return result; }
            private set { result = value; }
        }

        /// <summary>
        /// Gets the name of the imported file.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            private set { fileName = value; }
        }

        /// <summary>
        /// Gets the preset id in which the data will be imported.
        /// </summary>
        public int PresetId
        {
            get { return presetId; }
            private set { presetId = value; }
        }

        /// <summary>
        /// PresetId is the target slot for the import; FileName is the source file.
        /// </summary>
        public ImportPresetCompletedEventArgs(int result, string filename, int presetId)
        {
            this.Result = result;
            this.FileName = filename;
            this.PresetId = presetId;
        }
    }

    /// <summary>
    /// Carries the firmware version result. FwVersion may be null when the call fails, since
    /// nothing here prevents it.
    /// </summary>
    public class GetFirmwareVersionCompletedEventArgs : EventArgs
    {
        private int result;
        private Version fwVersion;

        public int Result
        {
            get { return result; }
            private set { result = value; }
        }

        public Version FwVersion
        {
            get { return fwVersion; }
            private set { fwVersion = value; }
        }

        public GetFirmwareVersionCompletedEventArgs(int result, Version version)
        {
            this.Result = result;
            this.FwVersion = version;
        }


    }

    /// <summary>
    /// Represents results of Client <see cref="Client.LoadCompressorCurve"/> call.
    /// </summary>
    public class LoadCompressorCurveCompletedEventArgs : EventArgs
    {
        private int result;
        private int parameterID;
        private int curveID;

        /// <summary>
        /// Gets the result value of <see cref="Client.LoadCompressorCurve"/> call.
        /// </summary>
        public int Result
        {
            get { return result; }
            private set { result = value; }
        }

        /// <summary>
        /// Gets the ID of loaded/saved compressor parameter.
        /// </summary>
        public int ParameterID
        {
            get { return parameterID; }
            private set { parameterID = value; }
        }

        /// <summary>
        /// Gets the ID of loaded/saved compressor parameter with preset information.
        /// </summary>
        public int CurveID
        {
            get { return curveID; }
            private set { curveID = value; }
        }


        /// <summary>
        /// The parameter named ret becomes Result.
        /// </summary>
        public LoadCompressorCurveCompletedEventArgs(int ret, int parameterID, int curveID)
        {
            this.Result = ret;
            this.ParameterID = parameterID;
            this.CurveID = curveID;
        }
    }

    /// <summary>
    /// Result of a memory block read. Size and Address are given separately from Data, so nothing
    /// here ties Size to Data.Length.
    /// </summary>
    public class ReadDataBlockEventArgs : EventArgs
    {
        private int result;
        private int size;
        private int address;
        /// <summary>
        /// The stream is kept as given and is not rewound, so its position is whatever the producer
        /// left. Handlers that read it should set Position first.
        /// </summary>
        private MemoryStream data;

        public int Result
        {
            get { return result; }
            private set { result = value; }
        }

        public int Size
        {
            get { return size; }
            private set { size = value; }
        }

        public int Address
        {
            get { return address; }
            private set { address = value; }
        }

        public MemoryStream Data
        {
            get { return data; }
            private set { data = value; }
        }

        public ReadDataBlockEventArgs(int result, int size, int address, MemoryStream data)
        {
            this.Result = result;
            this.Size = size;
            this.Address = address;
            this.Data = data;
        }
    }

    /// <summary>
    /// Returns the result of <see cref="Client.StartDiscovery"/> invoking.
    /// </summary>
    public class DiscoveryEventArgs : EventArgs
    {
        private int result;
        private string name;
        private int type;
        private Version mcuFirmwareVersion;
        private Version dspFirmwareVersion;
        private string serialNum;


        /// <summary>
        /// Gets the result of async call. Less than 0 means failure.
        /// </summary>
        public int Result
        {
            get { return result; }
            private set { result = value; }
        }

        /// <summary>
        /// Gets the name of device.
        /// </summary>
        public string Name
        {
            get { return name; }
            private set { name = value; }
        }

        public int Type
        {
            get { return type; }
            private set { type = value; }
        }

        public Version McuFirmwareVersion
        {
            get { return mcuFirmwareVersion; }
            private set { mcuFirmwareVersion = value; }
        }

        public Version DspFirmwareVersion
        {
            get { return dspFirmwareVersion; }
            private set { dspFirmwareVersion = value; }
        }

        public string SerialNumber
        {
            get { return serialNum; }
            private set { serialNum = value; }
        }


        /// <summary>
        /// Any version argument may be null; nothing here fills in a default.
        /// </summary>
        public DiscoveryEventArgs(int result, string name, int type, Version mcuFirmwareVersion,
            Version dspFirmwareVersion, string serial)
        {
            this.Result = result;
            this.Name = name;
            this.SerialNumber = serial;
            this.Type = type;
            this.McuFirmwareVersion = mcuFirmwareVersion;
            this.DspFirmwareVersion = dspFirmwareVersion;
        }

    }

    /// <summary>
    /// Raised instead of running a command when there is nothing to do. Result holds the code and
    /// Message explains why.
    /// </summary>
    public class NotNeedToBeProcessEventArgs : EventArgs
    {
        private int result;
        private string message;

        /// <summary>
        /// Gets the <see cref="ZalsaraResultCode.NOTHING_TO_PROCESS"/> .
        /// </summary>
        public int Result
        {
            get { return result; }
            private set { result = value; }
        }

        /// <summary>
        /// Gets the message about nothing to execute.
        /// </summary>
        public string Message
        {
            get { return message; }
            private set { message = value; }
        }


        public NotNeedToBeProcessEventArgs(int result, string mess)
        {
            this.Result = result;
            this.Message = mess;
        }
    }

    public class AdcReadCompletedEventArgs : EventArgs
    {
        private int result;
        private int channel;
        /// <summary>
        /// The raw reading is kept as an integer and is not scaled or converted here.
        /// </summary>
        private int value;


        public int Result
        {
            get { return result; }
            private set { result = value; }
        }

        public int Channel
        {
            get { return channel; }
            private set { channel = value; }
        }

        public int Value
        {
            get { return value; }
            private set { this.value = value; }
        }

        /// <summary>
        /// Channel and value are stored unvalidated, so out-of-range channels reach handlers
        /// unchanged.
        /// </summary>
        public AdcReadCompletedEventArgs(int result, int channel, int value)
        {
            this.Result = result;
            this.Channel = channel;
            this.Value = value;
        }
    }

    /// <summary>
    /// Exposes Value together with the Result and TagId of the call.
    /// </summary>
    public class GetValueCompleteddEventArgs<T> : ZalsaraEventArgs
    {
        private T value;

        public T Value
        {
            get { return value; }
            private set { this.value = value; }
        }

        /// <summary>
        /// The value, result and tag id are all kept and returned by Value, Result and TagId.
        /// </summary>
        public GetValueCompleteddEventArgs(int result, Guid tagid, T value)
            : base(result, tagid)
        {
            this.Value = value;
        }
    }

    public class ExportFactoryPresetCompletedEventArgs : EventArgs
    {
        private int result;
        private List<byte> payload;
        /// <summary>
        /// Id identifies the factory preset the payload belongs to.
        /// </summary>
        private int id;

        public int Result
        {
            get { return result; }
            private set { result = value; }
        }

        public List<byte> PayLoad
        {
            get { return payload; }
            private set { payload = value; }
        }

        public int Id
        {
            get { return id; }
            private set { id = value; }
        }


        public ExportFactoryPresetCompletedEventArgs(int result, int id, byte[] buffer)
        {
            this.Result = result;
            this.Id = id;
            // The buffer is copied into a new list, so later changes to the caller's array do not
            // show in PayLoad. A null buffer makes the List constructor throw
            // ArgumentNullException.
            this.PayLoad = new List<byte>(buffer);
        }
    }
}
