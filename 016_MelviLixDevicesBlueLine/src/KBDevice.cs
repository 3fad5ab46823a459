/*
 * Models a device reached through an event aggregator. Each operation builds a ConnectionRequest
 * whose Parameter array starts with the device itself and its ID. Online, SendNotify publishes
 * that request; in Demo state a local action builds a fake ConnectionResponse instead. Replies
 * come back through Handle, which checks that the reply is for this device, settles pending
 * initialization ID groups, releases the set-parameter worker and feeds any state machine keyed by
 * the reply's TagID. It then dispatches on Command to result handlers that update the 256-slot
 * ParamList cache and raise the completion events. Initialization and configuration import run as
 * nested state machines that send one request at a time and abort when a reply does not match or
 * reports an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services;
using Core.Framework.Services.Device;
using Core.Framework.Services.Events;
using Core.Framework.Threading;
using Core.Framework.Utility;
using MelviLix.Devices.BlueLine.Presets;

namespace MelviLix.Devices.BlueLine
{
    /// <summary>
    /// Classe del generico blueline (da espandere)
    /// </summary>
    public partial class KBDevice : DeviceBase, IHandle<ConnectionResponse>
    {
        #region costanti
        /// <summary>
        /// Each command string is written into ConnectionRequest.Command and matched against the
        /// Command of replies in Handle and in the state machines. Changing a value changes both
        /// the text that is sent and the dispatch of the reply.
        /// </summary>
        private const string SET_PARAMETER_COMMAND = "Set_Parameter";
        private const string RESTORE_PARAMETER_COMMAND = "Restore_Parameter";
        private const string GET_PARAMETER_COMMAND = "Get_Parameter";
        private const string GET_PARAMETER_INFO_COMMAND = "Get_Parameter_Info";
        private const string STORE_PARAMETER_COMMAND = "Store_Parameter";
        private const string CHANGE_FILTER_TYPE_COMMAND = "Change_Filter_Type";
        private const string FW_UPDATE_COMMAND = "Fw_Update";
        private const string GET_PRIVATE_DATA_COMMAND = "Get_Private_Data";
        private const string WRITE_PRIVATE_DATA_COMMAND = "Write_Private_Data";
        private const string LOAD_COMPRESSORC_CURVE_COMMAND = "Load_Compressor_Curve";
        private const string GET_FIRMWARE_VERSION_COMMAND = "Get_Firmware_Version";
        private const string SET_PARAMETER_INFO_COMMAND = "Set_Paramter_Info";

        /// <summary>
        /// These codes are read from slot 1 of a reply's Parameter array. The result handlers below
        /// test against the literal 1, which is the same value as COMMAND_RESULT_ERROR.
        /// </summary>
        internal const int COMMAND_RESULT_OK = 0;
        internal const int COMMAND_RESULT_ERROR = 1;

        /// <summary>
        /// FilterTypeChangedCommandResult uses these codes to give the three parameters of a filter
        /// their Type. Only the LS, HS and PK codes have a branch there.
        /// </summary>
        private const int TYPE_LS_FILTER = 2;
        private const int TYPE_HS_FILTER = 3;
        private const int TYPE_PK_FILTER = 4;
        private const int TYPE_LP_FILTER_NO_GAIN = 5;
        private const int TYPE_BP_FILTER = 6;
        private const int TYPE_HP_FILTER_NO_GAIN = 6;
        private const int TYPE_HP_BUTT_FILTER = 16;
        private const int TYPE_LP_FILTER = 17;
        private const int TYPE_HP_FILTER = 18;
        private const int TYPE_ALLPASS_FILTER = 25;


        /// <summary>
        /// These subtypes are assigned by FilterTypeChangedCommandResult. The first slot of a
        /// filter gets a filter-specific frequency subtype, the second gets boost, and the third
        /// gets slope (shelving filters) or Q (peak).
        /// </summary>
        private const int SUBTYPE_FREQ = 0;
        private const int SUBTYPE_BOOST = 1;
        private const int SUBTYPE_Q = 2;
        private const int SUBTYPE_FREQ_LS = 15;
        private const int SUBTYPE_FREQ_HS = 16;
        private const int SUBTYPE_FREQ_PEAK = 17;
        private const int SUBTYPE_SLOPE = 34;

        internal const int TYPE_CURVA_STD_CMP = 20;
        internal const int TYPE_CURVA_HI_RES_CMP = 58;
        internal const int TYPE_CURVA_PEAK_CMP = 59;
        internal const int TYPE_CURVA_HI_RANGE_CMP = 62;
        internal const int TYPE_VM_1701 = 57;
        internal const int TYPE_MUX14 = 37;
        internal const int TYPE_MUX23_1 = 38;
        internal const int TYPE_MUX23_2 = 39;
        internal const int TYPE_MUX23_3 = 40;
        #endregion

        #region delegati eventi

        /// <summary>
        /// Every completion event is raised by its On... method with null as sender, except
        /// FilterTypeChenged, which passes the device.
        /// </summary>
        public event SetParamValueCompletedEventHandler SetParamValueCompleted;

        public event GetParamValueCompletedEventHandler GetParamValueCompleted;

        public event GetParamInfoCompletedEventHandler GetParamInfoCompleted;

        public event RestoreParameterCompletedEventHandler RestoreParameterCompleted;

        public event CurrentGuidChangedEventHandler CurrentGuidChanged;

        public event StoreCompletedEventHandler StoreCompleted;

        public event FilterTypeChangedEventHandler FilterTypeChenged;

        public event StoreCompletedEventHandler FwUpdateCompleted;

        /// <summary>
        /// The argument's old and new values both carry the same percentage, as passed through
        /// progressChanging.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> FwUpdateProgressChanging;
        
        public event ReadPrivateDataCompletedEventHandler ReadPrivateDataCompleted;

        public event SetParamValueCompletedEventHandler WritePrivateDataCompleted;

        public event StoreCompletedEventHandler LoadCompressorCurveCompleted;

        public event EventHandler<GetParamInfoEventArgs> SetParameterInfoCompleted;

        public event EventHandler<ImportConfigurationCompletedEventArgs> ImportConfigurationCompleted;
        
        #endregion



        #region proprieta

        /// <summary>
        /// The list is indexed directly by parameter address. The constructor fills 256 slots, so
        /// any address outside 0..255 throws ArgumentOutOfRangeException. ChangeFilterType also
        /// touches the two slots after the given address.
        /// </summary>
        public List<Parameter> ParamList { get; set; }

        /// <summary>
        /// RestoreParameterCommandResult sets this to true on every restore reply, whatever its
        /// result code. Nothing in this class sets it back to false.
        /// </summary>
        public Boolean IsParameterRestored { get; set; }

        /// <summary>
        /// This holds the TagID that SendNotify most recently generated. It is set in
        /// OnCurrentGuidChanged before handlers run. Requests that already carry a TagID do not
        /// change it.
        /// </summary>
        public Guid CurrentID { get; private set; }

        /// <summary>
        /// This is set together with CurrentID. The same rule applies: only a request that receives
        /// a fresh TagID in SendNotify replaces it.
        /// </summary>
        public ConnectionRequest CurrentRequest { get; private set; }
        #endregion

        #region variabili di istanza

        /// <summary>
        /// Maps a group key to the TagIDs still awaited for that group. InitializeOLD fills it.
        /// Handle removes each TagID as its reply arrives, and when a group's list becomes empty it
        /// removes the group and reports initialization complete. All access locks on the
        /// dictionary itself.
        /// </summary>
        private readonly Dictionary<Guid, List<Guid>> InitializeMessageIDCache = new Dictionary<Guid, List<Guid>>();   

        /// <summary>
        /// Both are resolved from IoC in the constructor. The aggregator carries outgoing requests
        /// and incoming replies alike.
        /// </summary>
        protected IEventAggregator eventsAggregator;
        protected IDataProvider dataProvider;
        

        
        //
        private Queue<ConnectionRequest> setParameterBuffer;
        /// <summary>
        /// This is the worker that drains setParameterBuffer. The constructor creates it but does
        /// not start it; the optimized SetParameter overload starts a new one whenever IsAlive is
        /// false.
        /// </summary>
        private Thread setParameterThread;
        /// <summary>
        /// The worker waits on this when the queue is empty. It is Set once per enqueue, and a
        /// signal sent while the worker is busy stays set, so the worker later makes one extra pass
        /// that finds the queue empty.
        /// </summary>
        private AutoResetEvent setParameterThreadGuard;
        /// <summary>
        /// Handle sets this when a reply's TagID equals setParameterWaitGuid. That releases the
        /// worker to send the next queued request.
        /// </summary>
        private AutoResetEvent setParameterWriteGuard;
        /// <summary>
        /// Guid.Empty means no set-parameter reply is awaited. Reads and writes happen under
        /// setParameterGuidLocker, both in the worker and in Handle.
        /// </summary>
        private Guid setParameterWaitGuid;
        private object setParameterGuidLocker;
        //

        private Dictionary<Guid, GenericKBDeviceStateMachine> stateMachinesChache;

        /// <summary>
        /// Set once the outdated-firmware message has been shown, so repeated failed Initialize
        /// calls show it only once. It is reset to false whenever a preset is found.
        /// </summary>
        private bool isError;
        #endregion

        #region costruttore

        /// <summary>
        /// inizializza una nuova istanza
        /// </summary>
        public KBDevice()
        {
            //IoC inizialization
            eventsAggregator = IoC.Get<IEventAggregator>();
            dataProvider = IoC.Get<IDataProvider>();
            // After subscribing, Handle receives every ConnectionResponse published on the
            // aggregator, including replies meant for other devices. That is why Handle first
            // checks slot 0 of the reply.
            eventsAggregator.Subscribe(this);
            // Slots are pre-filled so lookups by address never hit an empty list. GetParameter
            // treats a NaN Value as "not read yet". GetParameterInfo treats a Type and SubType
            // that are both zero as "not read yet".
            ParamList = new List<Parameter>(256);

            for (int i = 0; i < 256; i++)
            {
                ParamList.Add(new Parameter());
            }

            //setParameter buffering handler-----------
            setParameterBuffer = new Queue<ConnectionRequest>();
            // It is a background thread, so its endless loop does not keep the process alive on
            // exit.
            setParameterThread = new Thread(setParameterWorker) { IsBackground = true };
            // Both events start unsignalled, so the first WaitOne on each blocks until Set is
            // called.
            setParameterThreadGuard = new AutoResetEvent(false);
            setParameterWriteGuard = new AutoResetEvent(false);
            setParameterWaitGuid = Guid.Empty;
            setParameterGuidLocker = new object();
            //-----------------------------------------

            m_Log = LogManager.GetLog(GetType());

            // Initialize clears and refills this list from the default preset.
            UIEntities = new List<UIEntityInfo>();

            // LoadCompressorCurve updates entries here, and ExportConfiguration copies the list
            // into the preset.
            compCurve = new List<CompressorCurve>();

            stateMachinesChache = new Dictionary<Guid, GenericKBDeviceStateMachine>();

            // This stays an empty Version until a Get_Firmware_Version reply arrives or, in Demo,
            // the preset's FwVersion is copied in.
            FirmVersion = new Version();
        }
        #endregion

        //buffer di attesa e thread di dispatch buffer optimize
        private void setParameterWorker()
        {
            // Runs forever. While requests are queued it sends them one at a time, and each send
            // blocks until the matching reply has released setParameterWriteGuard. When the queue
            // is empty it sleeps on setParameterThreadGuard.
            List<ConnectionRequest> buffervectoraccess;
            int ind;
            while (true)
            {
                // Count is read outside the lock. Enqueueing and the optimizing pass both hold the
                // lock on the queue.
                while (setParameterBuffer.Count > 0)
                {
                    lock (setParameterBuffer)
                    {
                        //optimize buffer
                        if (setParameterBuffer.Count > 5)
                        {
                            // The optimizing pass only runs when more than five requests are
                            // pending and the request at the head is a Set_Parameter.
                            try
                            {
                                buffervectoraccess = new List<ConnectionRequest>(setParameterBuffer.ToList());
                                // The head is taken from a snapshot copy, so rebuilding the queue
                                // inside the loop does not shift the indices being checked.
                                if (((ConnectionRequestResponce)buffervectoraccess[0]).Command == SET_PARAMETER_COMMAND)
                                {
                                    // The scan starts at 1, so the head request is never dropped.
                                    for (ind = 1;
                                        ind < buffervectoraccess.Count();
                                        ind++)
                                    {
                                        // This bound makes sure ind+2 exists. As a result, the
                                        // last two requests in the snapshot are never candidates
                                        // for dropping.
                                        if (ind < buffervectoraccess.Count()-2)
                                        {
                                            //3min
                                            if (buffervectoraccess[ind].Command == SET_PARAMETER_COMMAND &&
                                                buffervectoraccess[ind+1].Command == SET_PARAMETER_COMMAND &&
                                                buffervectoraccess[ind+2].Command == SET_PARAMETER_COMMAND)
                                            {

                                                // && binds tighter than ||, so this reads as "ind
                                                // matches ind+1 on slots 1, 2 and 3" or "ind matches
                                                // ind+2 on those slots". Slots 1, 2 and 3 hold ID,
                                                // dspid and paramid. Example with six queued
                                                // Set_Parameter requests for params 5, 7, 7, 9, 3,
                                                // 4: at ind=1, param 7 matches ind+1, so the first
                                                // request for param 7 is removed and the second is
                                                // kept.
                                                if ((int) ((object[]) buffervectoraccess[ind].Parameter)[3] ==
                                                    (int) ((object[]) buffervectoraccess[ind + 1].Parameter)[3] &&
                                                    (int) ((object[]) buffervectoraccess[ind].Parameter)[2] ==
                                                    (int) ((object[]) buffervectoraccess[ind + 1].Parameter)[2] &&
                                                    (int) ((object[]) buffervectoraccess[ind].Parameter)[1] ==
                                                    (int) ((object[])buffervectoraccess[ind + 1].Parameter)[1] ||


                                                    (int)((object[])buffervectoraccess[ind].Parameter)[3] ==
                                                    (int)((object[])buffervectoraccess[ind + 2].Parameter)[3] &&
                                                    (int)((object[])buffervectoraccess[ind].Parameter)[2] ==
                                                    (int)((object[])buffervectoraccess[ind + 2].Parameter)[2] &&
                                                    (int)((object[])buffervectoraccess[ind].Parameter)[1] ==
                                                    (int)((object[])buffervectoraccess[ind + 2].Parameter)[1])

                                                {

                                                    // The matched request at ind is superseded by a
                                                    // later one for the same parameter: drop it.
                                                    var kept = setParameterBuffer.Where(x => x != buffervectoraccess[ind]).ToList();
                                                    // The queue is rebuilt in its original order minus
                                                    // the dropped entry, so the remaining requests still
                                                    // go out first-in first-out.
                                                    setParameterBuffer.Clear(); kept.ForEach(setParameterBuffer.Enqueue);
                                                    m_Log.Info("[KBDevice]Buffer Optimizer WORK");
                                                }

                                            }

                                        }
                                    }

                                }
                            }
                            catch (InvalidOperationException ex)
                            {
                                // The exception is logged and the pass ends. The request at the
                                // head is still dequeued and sent below.
                                m_Log.Error(ex);
                            }
                        }
                    }




                    // The TagID is given and setParameterWaitGuid set before the send, so a fast
                    // reply is not missed. Handle compares incoming responses against this value.
                    var tmp = setParameterBuffer.Dequeue();
                    lock (setParameterGuidLocker)
                    {
                        ((ConnectionRequestResponce)tmp).TagID = Guid.NewGuid();
                        setParameterWaitGuid = ((ConnectionRequestResponce)tmp).TagID;
                    }
                    // Because TagID is already set, SendNotify keeps it and does not update
                    // CurrentID or raise CurrentGuidChanged for queued requests.
                    SendNotify(tmp);


                    // This waits until a response with a matching TagID arrives. Nothing
                    // else signals setParameterWriteGuard.
                    setParameterWriteGuard.WaitOne();
                    lock (setParameterGuidLocker)
                    {
                        // Clearing the ID stops a late or duplicate reply with the old TagID from
                        // releasing the wait for the next request.
                        setParameterWaitGuid = Guid.Empty;
                    }
                }
                // An AutoResetEvent signal left over from a Set during sending lets this pass at
                // once, and the loop then simply checks the queue again.
                setParameterThreadGuard.WaitOne();
            }
        }

        #region metodi
        /// <summary>
        /// Ripristina i parametri del dispositivo
        /// </summary>
        public void RestoreParameter(RestoreMode mode)
        {
            // Parameter layout is {device, ID, 0, mode}, with the mode sent as an int.
            var message = new ConnectionRequest();

            message.Command = RESTORE_PARAMETER_COMMAND;

            message.Parameter = new object[] { this,ID, 0, (int)mode };

            CheckStatusAndSendData(message, () =>
            {
                var response = new ConnectionResponse();
                // The demo reply reports result 0. Its slot 3 is 0, and
                // RestoreParameterCommandResult reads that slot as the dspid.
                response.Parameter = new object[] { this, 0, 0, 0 };
                RestoreParameterCommandResult(response);
            });
        }

        /// <summary>
        /// ottiene il valore per il parametro specificato dagli indirizzi
        /// </summary>
        /// <param name="paramid">indirizzo del parametro da ottenere</param>
        public void GetParameter(Int32 paramid)
        {
            // Parameter layout is {device, ID, 0, paramid}. The request is built up front but is
            // only sent when the cache has no value.
            ConnectionRequest message = new ConnectionRequest();
            message.Command = GET_PARAMETER_COMMAND;
            message.Parameter = new object[] { this, ID, 0, paramid };

            #region get value handler

            // When online and the cached Value is not NaN, the reply is answered from the cache
            // with no device round trip.
            void getParameterValueHandler()
            {
                if (!Single.IsNaN(ParamList[paramid].Value))
                {
                    // The synthetic reply has result 0, so GetParameterCommandResult stores the
                    // same value back into the cache and raises GetParamValueCompleted exactly as
                    // a real reply would.
                    GetParameterCommandResult(new ConnectionResponse()
                    {Parameter = new object[] {this, 0, 0, paramid, ParamList[paramid].Value}});
                }
                else
                {
                    SendNotify(message);
                }

            }
            #endregion

            #region dummy handler

            void getParameterValueDummy()
            {
                // In Demo the value comes from the cache or, if the cache is still NaN, from the
                // INI data, always with dspid 0.
                GetParameterValueDummy(0, paramid);
            }
            #endregion

            CheckStatusAndSendData(getParameterValueHandler, getParameterValueDummy);
            


        }

        /// <summary>
        /// Ottiene il tipo e il sotto tipo per il parametro specificato dall'indirizzo
        /// </summary>
        /// <param name="paramid"></param>
        public void GetParameterInfo(Int32 paramid)
        {
            var message = new ConnectionRequest();

            message.Command = GET_PARAMETER_INFO_COMMAND;

            message.Parameter = new object[] { this, ID,0, paramid };

            #region noCheckGetParameterInfo

            void getParameterInfo()
            {
                // The cache counts as filled when either field is nonzero. A parameter whose real
                // Type and SubType are both 0 is therefore fetched again on every call.
                if (ParamList[paramid].Type != default(int) || ParamList[paramid].SubType != default(int))
                {
                    GetParameterInfoCommandResult(new ConnectionResponse()
                    {
                        Parameter = new object[] { this, 0, 0, paramid, ParamList[paramid].Type, ParamList[paramid].SubType, "Dummy" }
                    });
                }
                else
                {
                    SendNotify(message);
                }
            }
            #endregion

            #region dummyHandler

            void getParameterInfoDummy()
            {
                // In Demo the type info comes from the cache or from the INI section for this
                // parameter.
                GetParameterInfoDummy(0, paramid);
            }
            #endregion

            CheckStatusAndSendData(getParameterInfo, getParameterInfoDummy);
        }

        /// <summary>
        /// Imposta il valore per il parametro specificato dagli indirizzi
        /// </summary>
        /// <param name="dspid"></param>
        /// <param name="paramid"></param>
        /// <param name="paramValue"></param>
        public void SetParameter(Int32 dspid, Int32 paramid, Single paramValue) //this overload is for SetParameter called by UI not by dispath optimizator
        {
            #region noChackForSetParameter

            // In Demo the value is echoed back with result 0. ParamList is then updated locally
            // and SetParamValueCompleted is raised at once.
            void setParameterNoCk()
            {

                ConnectionResponse response = new ConnectionResponse();
                    response.Parameter = new object[] { this, 0, 0, paramid, paramValue };
                    SetParameterCommandResult(response);

            }
            #endregion

            var message = new ConnectionRequest();


            message.Command = SET_PARAMETER_COMMAND;
            // Layout is {device, ID, dspid, paramid, value}. The buffer optimizer compares slots
            // 1, 2 and 3 of this array.
            message.Parameter = new object[] { this, ID, dspid, paramid, paramValue };

            

            CheckStatusAndSendData(message, setParameterNoCk);

        }

        /// <summary>
        /// With toBeOptimized false, or in Demo, this behaves like the three-argument overload.
        /// Otherwise the request goes onto the worker queue, where it may be dropped if a later
        /// request for the same parameter is queued close behind it.
        /// </summary>
        public void SetParameter(Int32 dspid, Int32 paramid, Single paramValue, Boolean toBeOptimized) //internal usage optimize
        {
            var message = new ConnectionRequest();

            message.Command = SET_PARAMETER_COMMAND;

            message.Parameter = new object[] { this, ID, dspid, paramid, paramValue };

            
            if (!toBeOptimized)
                CheckStatusAndSendData(message, () =>
                {


                    SetParameterCommandResult(new ConnectionResponse()
                        {Parameter = new object[] {this, 0, 0, paramid, paramValue}});

                });
            else
            {
                if (Status.State == DeviceLinkState.Demo) //this branch for dummy devices
                {
                    CheckStatusAndSendData(message, () =>
                    {

                        SetParameterCommandResult(new ConnectionResponse()
                            {Parameter = new object[] {this, 0, 0, paramid, paramValue}});

                    });
                }
                else //this branch for online devices
                {
                    // The enqueue runs on a thread-pool thread, so the caller never blocks on the
                    // queue lock. The request is passed in as the work item's state.
                    ThreadPool.QueueUserWorkItem((rquest) =>
                    {
                        lock (setParameterBuffer)
                        {
                            setParameterBuffer.Enqueue((ConnectionRequest) rquest);
                        }

                        // The wake-up signal is set before the liveness check. A newly started
                        // thread drains the queue itself, and a thread that is already running
                        // picks the signal up at its next idle wait.
                        setParameterThreadGuard.Set();

                        if (!setParameterThread.IsAlive)
                        {
                            // Restarting the worker also covers the first optimized call, because
                            // the thread created in the constructor is never started.
                            setParameterThread = new Thread(setParameterWorker) { IsBackground = true }; //restart optimizer thread
                            setParameterThread.Start();
                        }
                               
                    },message);
                }
                
            }


        }

        /// <summary>
        /// Imposta il tipo e il sotto tipo per il parametro indicato dall'indirizzo
        /// </summary>
        /// <param name="dspid"></param>
        /// <param name="paramid"></param>
        /// <param name="type"></param>
        /// <param name="subtype"></param>
        public void SetParameterInfo(Int32 dspid, Int32 paramid, Int32 type, Int32 subtype)
        {

            #region NoCheckSetParameterInfo

            void setParameterInfoNoCk()
            {
                // The demo reply has result 0, so the cache takes the new type and subtype and
                // SetParameterInfoCompleted is raised.
                SetParameterInfoCommandResult(new ConnectionResponse
                    {Parameter = new object[] {this, 0, 0, paramid, type, subtype}});
            }
            #endregion

            var message = new ConnectionRequest();

            message.Command = SET_PARAMETER_INFO_COMMAND;

            // Layout is {device, ID, dspid, paramid, type, subtype}.
            message.Parameter = new object[] {this, ID, dspid, paramid, type, subtype};

            CheckStatusAndSendData(message, setParameterInfoNoCk);

        }
        /// <summary>
        /// memorizza il valore del parametro sul dispositivo
        /// </summary>
        public void Store()
        {
            // Parameter layout is just {device, ID}.
            var message = new ConnectionRequest();

            message.Command = STORE_PARAMETER_COMMAND;

            message.Parameter = new object[] { this,ID };

            // The SubState is set to Synchronize before sending. It goes back to Ready only in
            // StoreParameterCommandResult, so a failed or missing reply leaves the device marked
            // unsynced.
            Status.SubState = DeviceState.Synchronize;
            ChangeStatus(Status);

            // The private data write is issued before the store request, so online the two are
            // published in that order. In Demo, WritePrivateDataCompleted fires before
            // StoreCompleted.
            WritePrivateData();


            CheckStatusAndSendData(message, () =>
            {
                var response = new ConnectionResponse();
                response.Parameter = new object[] { this, 0 };
                StoreParameterCommandResult(response);

            });

        }

        /// <summary>
        /// cambia il tipo del filtro
        /// </summary>
        /// <param name="dspid">indirizzo del dsp</param>
        /// <param name="paramid">indirizzo del parametro</param>
        /// <param name="type">il nuovo tipo del parametro</param>
        public void ChangeFilterType(Int32 dspid, Int32 paramid, Int32 type)
        {
            var message = new ConnectionRequest();

            message.Command = CHANGE_FILTER_TYPE_COMMAND;

            // Layout is {device, ID, dspid, paramid, type}.
            message.Parameter = new object[] { this,ID, dspid, paramid, type };
           

            CheckStatusAndSendData(message, () =>
            {
                var response = new ConnectionResponse();
                // The demo reply has result 0, which makes FilterTypeChangedCommandResult reset
                // the filter's three parameters and assign their types.
                response.Parameter = new object[] { this, 0, 0, paramid, type };
                FilterTypeChangedCommandResult(response);
            });
        }

        /// <summary>
        /// Callers often change fields of Status in place and then pass that same object back here.
        /// The assignment then changes nothing, but the status-changed event is still raised.
        /// </summary>
        public override void ChangeStatus(DeviceStatus status)
        {
            this.Status = status;

            OnStatusChanged(new StatusChangedEventArgs(status));
        }

        /// <summary>
        /// aggiorna il firmware del dispositivo
        /// </summary>
        /// <param name="filepath">percorso del file firmware</param>
        /// <param name="firmwareVersion">versione del firmware</param>
        public void FwUpdate(String filepath, String firmwareVersion)
        {
            var message = new ConnectionRequest();

            message.Command = FW_UPDATE_COMMAND;

            // The progress callback travels inside the request's Parameter array, so whatever
            // handles the request can report percentages that end up in FwUpdateProgressChanging.
            Action<Int32> progress = progressChanging;

            // Private data is written before the firmware request is sent. GetConfigFileName
            // throws in this base class unless a subclass overrides it, and in that case the
            // Synchronize status and the private write have already happened.
            Status.SubState = DeviceState.Synchronize;
            ChangeStatus(Status);

            WritePrivateData(true);

            var configFileName = GetConfigFileName(filepath);

            // Layout is {device, ID, 0, version, firmware path, config file name, progress
            // callback}.
            message.Parameter = new object[] { this, ID, 0, firmwareVersion, filepath, configFileName, progress };

            CheckStatusAndSendData(message, () =>
            {
                var response = new ConnectionResponse();
                // In Demo, the result-0 reply sets the sub-state to Ready and calls Initialize
                // again.
                response.Parameter = new object[] { this, 0, 0 };
                FwUpdateCompletedCommandResult(response);
            });
        }
        #endregion

        #region MetodiEvento

        protected virtual void OnSetParamValueCompleted(SetCompletedEventArgs e)
        {
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot leave a null delegate to invoke.
            SetParamValueCompletedEventHandler handler = SetParamValueCompleted;
            if (handler != null) handler(null, e);
        }

        protected virtual void OnGetParamValueCompleted(GetParamValueEventArgs e)
        {
            GetParamValueCompletedEventHandler handler = GetParamValueCompleted;
            if (handler != null) handler(null, e);
        }

        protected virtual void OnGetParamInfoCompleted(GetParamInfoEventArgs e)
        {
            GetParamInfoCompletedEventHandler handler = GetParamInfoCompleted;
            if (handler != null) handler(null, e);
        }

        protected virtual void OnRestoreParameterCompleted(RestoreCompletedEventArgs e)
        {
            RestoreParameterCompletedEventHandler handler = RestoreParameterCompleted;
            if (handler != null) handler(null, e);
        }

        protected virtual void OnCurrentGuidChanged(CurrentGuidChangedEventArgs e)
        {
            CurrentGuidChangedEventHandler handler = CurrentGuidChanged;
            // CurrentID is updated before subscribers run, so a handler that reads CurrentID sees
            // the new value.
            CurrentID = e.NewValue;
            if (handler != null) handler(null, e);
        }
        protected virtual void OnStoreCompleted(StoreCompletedEventArgs e)
        {
            StoreCompletedEventHandler handler = StoreCompleted;
            if (handler != null) handler(null, e);
        }

        /// <summary>
        /// Passes null to the base. Every completed initialization sets the status to not busy and
        /// Ready while keeping the current link state.
        /// </summary>
        protected override void OnInitializeCompleted(InitializationArgs<IInitializationParameters> arg)
        {
            base.OnInitializeCompleted(arg);

            var status = new DeviceStatus()
            {
                IsBusy = false,
                State = Status.State,
                SubState = DeviceState.Ready
            };

            // A new status object is passed here, unlike most other callers, which reuse the
            // existing one.
            ChangeStatus(status);
        }

        protected virtual void OnFilterTypeChanged(FilterTypeChangedEventArgs e)
        {
            FilterTypeChangedEventHandler handler = FilterTypeChenged;
            // This event passes the device as sender, unlike the other completion events.
            if (handler != null) handler(this, e);
        }

        protected virtual void OnFwUpdateCompleted(StoreCompletedEventArgs e)
        {
            StoreCompletedEventHandler handler = FwUpdateCompleted;
            if (handler != null) handler(null, e);
        }

        protected virtual void OnFwUpdateProgressChanging(RoutedPropertyChangedEventArgs<Double> e)
        {
            RoutedPropertyChangedEventHandler<Double> handler = FwUpdateProgressChanging;
            if (handler != null) handler(null, e);
        }

      
        
        protected virtual void OnReadPrivateDataCompleted(ReadPrivateDataCompletedEventArgs e)
        {
            ReadPrivateDataCompletedEventHandler handler = ReadPrivateDataCompleted;
            // privRawData is updated before subscribers run. WritePrivateData and
            // ExportConfiguration use whatever block was last read or imported.
            privRawData = e.PrivateData;
            if (handler != null) handler(null, e);
        }

        protected virtual void OnWritePrivateDataCompleted(SetCompletedEventArgs e)
        {
            SetParamValueCompletedEventHandler handler = WritePrivateDataCompleted;
            if (handler != null) handler(null, e);
        }

        protected virtual void OnLoadCompressorCurveCompleted(StoreCompletedEventArgs e)
        {
            StoreCompletedEventHandler handler = LoadCompressorCurveCompleted;
            if (handler != null) handler(null, e);
        }

        protected virtual void OnSetParameterInfoCompleted(GetParamInfoEventArgs e)
        {
            EventHandler<GetParamInfoEventArgs> handler = SetParameterInfoCompleted;
            if (handler != null) handler(null, e);
        }

        protected virtual void OnImportConfigurationCompleted(ImportConfigurationCompletedEventArgs e)
        {
            EventHandler<ImportConfigurationCompletedEventArgs> handler = ImportConfigurationCompleted;
            if (handler != null) handler(null, e);
        }
        #endregion
        #region HandlerRisposte

        /// <summary>
        /// Reply layout is {device, res, dspid, paramid, type, subtype}. Any result other than 1
        /// stores the values reported by the device. Result 1 keeps the cache and reports the
        /// cached values instead. Example: res 1 for param 12 with cache Type 4 raises an event
        /// with type 4, whatever the reply carried.
        /// </summary>
        private void GetParameterInfoCommandResult(ConnectionResponse message)
        {
            int res = (int)((object[])message.Parameter)[1];
            int dspid = (int)((object[])message.Parameter)[2];
            int paramid = (int)((object[])message.Parameter)[3];
            int type = (int)((object[])message.Parameter)[4];
            int subtype = (int)((object[])message.Parameter)[5];


            if (res != 1)
            {
                ParamList[paramid].Type = type;
                ParamList[paramid].SubType = subtype;
            }
            else
            {
                type = ParamList[paramid].Type;
                subtype = ParamList[paramid].SubType;
            }



            OnGetParamInfoCompleted(new GetParamInfoEventArgs(res, dspid, paramid, type, subtype));
        }


        /// <summary>
        /// The dspid here is taken from slot 3, not slot 2. IsParameterRestored becomes true
        /// whatever the result.
        /// </summary>
        private void RestoreParameterCommandResult(ConnectionResponse message)
        {
            int res = (int)((object[])message.Parameter)[1];
            int dspid = (int)((object[])message.Parameter)[3];
            IsParameterRestored = true;
            OnRestoreParameterCompleted(new RestoreCompletedEventArgs(res, dspid));
        }

        /// <summary>
        /// The value cast needs a boxed float in slot 4, while slots 1 to 3 need boxed ints. With
        /// res 1 the cached value is reported in place of the received one.
        /// </summary>
        private void GetParameterCommandResult(ConnectionResponse message)
        {
            int res = (int)((object[])message.Parameter)[1];
            var dspid = (int)((object[])message.Parameter)[2];
            var paramid = (int)((object[])message.Parameter)[3];
            var value = (float)((object[])message.Parameter)[4];

            if (res != 1)
            {
                ParamList[paramid].Value = value;
            }
            else
                value = ParamList[paramid].Value;


            OnGetParamValueCompleted(new GetParamValueEventArgs(res, dspid, paramid, value));


        }

        /// <summary>
        /// Convert.ToInt32 accepts any convertible numeric in slots 1 to 3, but slot 4 must still
        /// be a boxed float. Only the result code reaches SetParamValueCompleted.
        /// </summary>
        private void SetParameterCommandResult(ConnectionResponse message)
        {
            var res = Convert.ToInt32(((object[])message.Parameter)[1]);
            var dspid = Convert.ToInt32(((object[])message.Parameter)[2]);
            var paramid = Convert.ToInt32(((object[])message.Parameter)[3]);
            var value = (float)((object[])message.Parameter)[4];

            if (res != 1)
            {
                ParamList[paramid].Value = value;
            }
            else
                value = ParamList[paramid].Value;

            

            OnSetParamValueCompleted(new SetCompletedEventArgs(res));
        }

        private void SetParameterInfoCommandResult(ConnectionResponse message)
        {
            var res = Convert.ToInt32(((object[])message.Parameter)[1]);
            var dspid = Convert.ToInt32(((object[])message.Parameter)[2]);
            var paramid = Convert.ToInt32(((object[])message.Parameter)[3]);
            var type = (int)((object[])message.Parameter)[4];
            var subtype = (int)((object[])message.Parameter)[5];

            if (res != 1)
            {
                ParamList[paramid].Type = type;
                ParamList[paramid].SubType = subtype;
            }
            else
            {
                // On result 1 the cached values are narrowed to a byte before being reported. A
                // cached Type of 300, for example, is reported as 44.
                type = (byte)ParamList[paramid].Type;
                subtype = (byte)ParamList[paramid].SubType;
            }




            OnSetParameterInfoCompleted(new GetParamInfoEventArgs(res, dspid, paramid, type, subtype));
        }

        /// <summary>
        /// The sub-state returns to Ready on every store reply, including one that reports an
        /// error.
        /// </summary>
        private void StoreParameterCommandResult(ConnectionResponse message)
        {

            var res = Convert.ToInt32(((object[])message.Parameter)[1]);

            this.Status.SubState = DeviceState.Ready;
            this.ChangeStatus(Status);
            OnStoreCompleted(new StoreCompletedEventArgs(res));
        }

        /// <summary>
        /// On success the three consecutive slots of the filter are reset to frequency 1000, boost
        /// 0 and 1.41 in the third. Their types and subtypes are set only for the HS, LS and PK
        /// codes. GetParamValueCompleted is raised for each of the three slots, and
        /// FilterTypeChenged is raised in every case, with the reply's result.
        /// </summary>
        private void FilterTypeChangedCommandResult(ConnectionResponse message)
        {

            var res = (int)((object[])message.Parameter)[1];
            var paramId = (int)((object[])message.Parameter)[3];
            var type = (int)((object[])message.Parameter)[4];


            if (res == COMMAND_RESULT_OK)
            {
                // paramId+2 must still be below 256, or this line throws before any event is
                // raised.
                ParamList[paramId].Value = 1000;
                ParamList[paramId + 1].Value = 0;
                ParamList[paramId + 2].Value = (float)1.41;

                switch (type)
                {
                    case TYPE_HS_FILTER:
                        ParamList[paramId].Type = TYPE_HS_FILTER;
                        ParamList[paramId].SubType = SUBTYPE_FREQ_HS;
                        ParamList[paramId + 1].Type = TYPE_HS_FILTER;
                        ParamList[paramId + 1].SubType = SUBTYPE_BOOST;
                        ParamList[paramId + 2].Type = TYPE_HS_FILTER;
                        ParamList[paramId + 2].SubType = SUBTYPE_SLOPE;
                        break;
                    case TYPE_LS_FILTER:
                        ParamList[paramId].Type = TYPE_LS_FILTER;
                        ParamList[paramId].SubType = SUBTYPE_FREQ_LS;
                        ParamList[paramId + 1].Type = TYPE_LS_FILTER;
                        ParamList[paramId + 1].SubType = SUBTYPE_BOOST;
                        ParamList[paramId + 2].Type = TYPE_LS_FILTER;
                        ParamList[paramId + 2].SubType = SUBTYPE_SLOPE;
                        break;
                    case TYPE_PK_FILTER:
                        ParamList[paramId].Type = TYPE_PK_FILTER;
                        ParamList[paramId].SubType = SUBTYPE_FREQ_PEAK;
                        ParamList[paramId + 1].Type = TYPE_PK_FILTER;
                        ParamList[paramId + 1].SubType = SUBTYPE_BOOST;
                        ParamList[paramId + 2].Type = TYPE_PK_FILTER;
                        ParamList[paramId + 2].SubType = SUBTYPE_Q;
                        break;
                    default:
                        break;
                }

                OnGetParamValueCompleted(new GetParamValueEventArgs(res, 0, paramId, ParamList[paramId].Value));
                OnGetParamValueCompleted(new GetParamValueEventArgs(res, 0, paramId + 1, ParamList[paramId + 1].Value));
                OnGetParamValueCompleted(new GetParamValueEventArgs(res, 0, paramId + 2, ParamList[paramId + 2].Value));

            }






            OnFilterTypeChanged(new FilterTypeChangedEventArgs(res, 0, paramId, type));
        }

        /// <summary>
        /// The completion event is raised before the status changes. Any result other than 1 marks
        /// the device Ready and runs Initialize again to reload it. Result 1 sets the link to
        /// Offline.
        /// </summary>
        private void FwUpdateCompletedCommandResult(ConnectionResponse message)
        {

            int res = (int)((object[])message.Parameter)[1];

            OnFwUpdateCompleted(new StoreCompletedEventArgs(res));

            if (res != COMMAND_RESULT_ERROR)
            {
                this.Status.SubState = DeviceState.Ready;
                this.ChangeStatus(Status);
                this.Initialize();
            }
            else
            {
                this.Status.State = DeviceLinkState.Offline;
                this.ChangeStatus(Status);

            }


        }

        private void ReadPrivateDataCommandResult(ConnectionResponse message)
        {
            int res = (int)((object[])message.Parameter)[1];
            // The private block is taken from slot 3, and OnReadPrivateDataCompleted stores it in
            // privRawData.
            byte[] privData = (byte[])((object[])message.Parameter)[3];




            OnReadPrivateDataCompleted(new ReadPrivateDataCompletedEventArgs(res, privData));
        }

        private void WritePrivateDataCommandResult(ConnectionResponse message)
        {
            int res = (int)((object[])message.Parameter)[1];
            OnWritePrivateDataCompleted(new SetCompletedEventArgs(res));
        }

        private void LoadCompressorCurveCommandResult(ConnectionResponse message)
        {
            int res = (int)((object[])message.Parameter)[1];
            OnLoadCompressorCurveCompleted(new StoreCompletedEventArgs(res));
        }

        /// <summary>
        /// The version is built from bytes 1 and 2 of the byte array in slot 3, as major and minor.
        /// A null array leaves FirmVersion unchanged.
        /// </summary>
        private void GetGuidCommandResult(ConnectionResponse message)
        {
            int res = (int)((object[])message.Parameter)[1];
            Byte[] param = (Byte[])((object[])message.Parameter)[3];
            if(param != null)
                FirmVersion = new Version(param[1], param[2]);
        }
        #endregion
        /// <summary>
        /// Classe che gestisce gli eventi restituiti dal DataLinkManager
        /// </summary>
        /// <param name="message"></param>
        void IHandle<ConnectionResponse>.Handle(ConnectionResponse message)
        {
            // Order matters here. Initialization groups are settled first, then the set-parameter
            // worker is released, then any state machine with this TagID advances, and last the
            // reply goes to its command's result handler. Replies that belong to a state machine
            // therefore also update ParamList and raise the usual events.
            try
            {
                // Slot 0 holds the device that sent the request. The reference comparison makes
                // every other device ignore the reply.
                var dev = ((object[])((ConnectionRequestResponce) message).Parameter)[0] as IDevice;
                var guid = ((ConnectionRequestResponce) message).TagID;

                

                if (dev != null && dev == this)
                {
                    lock (InitializeMessageIDCache)
                    {
                        // If no group holds this TagID, id stays Guid.Empty. The indexer below
                        // then throws KeyNotFoundException, which the inner catch discards.
                        if (InitializeMessageIDCache.Count > 0)
                        {
                            try
                            {
                                Guid id = Guid.Empty;

                                foreach (var messageIDCache in InitializeMessageIDCache)
                                {
                                    if (messageIDCache.Value.Contains(((ConnectionRequestResponce)message).TagID))
                                    {
                                        id = messageIDCache.Key;
                                        messageIDCache.Value.Remove(((ConnectionRequestResponce)message).TagID);
                                    }

                                }






                                // Once a group's last awaited ID has arrived, the group is removed
                                // and initialization is reported complete.
                                if (InitializeMessageIDCache[id].Count == 0)
                                {
                                    InitializeMessageIDCache.Remove(id);
                                    OnInitializationCompletedHelper();
                                }

                            }
                            catch (Exception ex)
                            {
                                ex.ToString();

                            }




                        }
                    }

                    // Only the reply whose TagID matches the ID the worker is waiting for wakes
                    // it. Replies to other requests leave the worker blocked.
                    lock (setParameterGuidLocker)
                    {
                        if (setParameterWaitGuid != Guid.Empty)
                        {
                            if (setParameterWaitGuid == ((ConnectionRequestResponce)message).TagID)
                                setParameterWriteGuard.Set();
                        }
                    }


                    // Only a Complete result removes the machine here. A machine that aborts stays
                    // in the dictionary unless its own abort handling removes it.
                    if (stateMachinesChache.Count > 0)
                    {
                        if (stateMachinesChache.ContainsKey(guid))
                        {
                            GenericKBDeviceStateMachine machine = stateMachinesChache[guid];
                            if (machine.ProcessResult(message) == GenericStateMachineCondition.Complete)
                            {
                                machine.Finish();
                                stateMachinesChache.Remove(guid);
                            }
                        }
                     

                    }

                    // Commands without a case are ignored after the steps above.
                    switch (((ConnectionRequestResponce)message).Command)
                    {
                        case GET_PARAMETER_INFO_COMMAND:
                            GetParameterInfoCommandResult(message);
                            break;
                        case RESTORE_PARAMETER_COMMAND:
                            RestoreParameterCommandResult(message);
                            break;
                        case GET_PARAMETER_COMMAND:
                            GetParameterCommandResult(message);
                            break;
                        case SET_PARAMETER_COMMAND:
                            SetParameterCommandResult(message);
                            break;
                        case STORE_PARAMETER_COMMAND:
                            StoreParameterCommandResult(message);
                            break;
                        case CHANGE_FILTER_TYPE_COMMAND:
                            FilterTypeChangedCommandResult(message);
                            break;
                        case FW_UPDATE_COMMAND:
                            FwUpdateCompletedCommandResult(message);
                            break;
                        case GET_PRIVATE_DATA_COMMAND:
                            ReadPrivateDataCommandResult(message);
                            break;
                        case LOAD_COMPRESSORC_CURVE_COMMAND:
                            LoadCompressorCurveCommandResult(message);
                            break;
                        case GET_FIRMWARE_VERSION_COMMAND:
                            GetGuidCommandResult(message);
                            break;
                        case WRITE_PRIVATE_DATA_COMMAND:
                            WritePrivateDataCommandResult(message);
                            break;
                        case SET_PARAMETER_INFO_COMMAND:
                            SetParameterInfoCommandResult(message);
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception szam)
            {
                // Every exception from parsing or handling is logged and swallowed, so a malformed
                // reply does not propagate back into the aggregator's publish call.
                m_Log.Error(szam);
                szam.ToString();
            }

        }

        public void LoadUIEntities()
        {

        }
        
        #region membri privati
        private void progressChanging(Int32 percentual)
        {
            // The same percentage is used for both old and new value.
            OnFwUpdateProgressChanging(new RoutedPropertyChangedEventArgs<Double>(percentual, percentual));
        }

        /// <summary>
        /// Verifica lo stato del device, se è connesso esegue l'operazione normalmente, se è disconnesso ne simula gli effetti
        /// </summary>
        /// <param name="message">messaggio da inviare se il device è connesso</param>
        /// <param name="demoAction">azione da eseguire se il device non è connesso</param>
        private void CheckStatusAndSendData(ConnectionRequest message, System.Action demoAction)
        {
            // Only Demo is simulated. In any other state the request goes to SendNotify, which
            // drops it when the device is Offline.
            if (Status.State == DeviceLinkState.Demo)
                demoAction();
            else
                SendNotify(message);
        }

        /// <summary>
        /// Verifica lo stato del device e se adatto esegue le azioni adeguate
        /// </summary>
        /// <param name="onlineAction">azione da eseguire se il device è connesso</param>
        /// <param name="demoAction">azione da eseguire se il device non è connesso</param>
        private void CheckStatusAndSendData(System.Action onlineAction, System.Action demoAction)
        {
            // This overload is for online paths that may answer from the cache and so need not
            // send anything.
            if(Status.State == DeviceLinkState.Demo)
                demoAction();
            else
                onlineAction();
        }

        public void InitializeOLD()
        {
            // IDs are added to the list after it has been registered. This method holds the lock
            // on the cache throughout, so Handle, which takes the same lock, cannot check the
            // group until every ID is in place.
            var commandToWait = new List<Guid>();

            {

                lock (InitializeMessageIDCache)
                {
                    // In Demo no group is registered, so the IDs collected below are never
                    // awaited.
                    if (Status.State != DeviceLinkState.Demo)
                    {
                        InitializeMessageIDCache.Add(Guid.NewGuid(), commandToWait);
                        Status.SubState = DeviceState.Synchronize;
                    }


                    GetPrivateData();
                    // CurrentID is read right after each call, so it holds the TagID that
                    // SendNotify has just assigned to that call's request.
                    commandToWait.Add(CurrentID);

                    RestoreParameter(RestoreMode.Eeprom);
                    commandToWait.Add(CurrentID);


                    var dspaidstoload = new List<UIEntityInfo>();
                    var addresstoload = new List<Int32>();

                    // Entities for the User and TestTecnic privilege levels are merged, and each
                    // one's addresses are requested for DSP 0.
                    dspaidstoload.AddRange(dataProvider.GetUIEntityInfoForDevice(Type, Core.Modules.UserPrivileges.Privileges.User));
                    dspaidstoload.AddRange(dataProvider.GetUIEntityInfoForDevice(Type, Core.Modules.UserPrivileges.Privileges.TestTecnic));

                    foreach (var dspa in dspaidstoload)
                    {
                        addresstoload.AddRange(dataProvider.GetAddressForDeviceUI(Type, dspa.Name,0));
                    }

                    for (int i = default(int); i < addresstoload.Count(); i++)
                    {

                        // Every address gets an info request and a value request, and both IDs are
                        // added to the group.
                        GetParameterInfo(addresstoload[i]);
                        commandToWait.Add(CurrentID);


                        GetParameter(addresstoload[i]);
                        commandToWait.Add(CurrentID);

                    }
                }


            }
        }

        public override void Initialize()
        {
            // Online, the default preset decides what is read. A missing preset marks the device
            // Offline and shows the outdated-firmware message once.
            if (Status.State != DeviceLinkState.Demo)
            {
                var preset = KBPreset.GetDefaultPreset(this);

                UIEntities.Clear();
                preset?.Uis.ForEach(x => UIEntities.Add(x));
                


                if (preset != null)
                {
                    isError = false;
                    var dspa = new List<int>();
                    var dspa2 = new List<int>();


                    // Addresses are collected in the order of the preset's DSP entries. Duplicates
                    // are kept and are read once per occurrence.
                    foreach (var dsp in preset.DspA)
                    {
                        foreach (var param in dsp.Value)
                        {
                            dspa.Add(param.Id);
                        }
                    }


                    


                    // The machine sends through SendNotify and calls
                    // OnInitializationCompletedHelper when it completes.
                    var stateMachine = new InizializeStateMachine(SendNotify, OnInitializationCompletedHelper, dspa, this);
                    // The machine is registered before Start, so the reply to its first request
                    // already finds it in the dictionary.
                    stateMachinesChache.Add(stateMachine.SessionID, stateMachine);
                    stateMachine.Start();



                }
                else
                {
                    var status = Status;
                    // The change is made on the current Status object itself before the event is
                    // raised.
                    status.State = DeviceLinkState.Offline;
                    ChangeStatus(status);


                    if (!isError)
                    {
                        isError = true;

                        var message =
                            $"The device {Name} \n ID {ID} \n SerialNumber {SerialNumber} \n  firmware version {FirmVersion} \n have deprecated firmware version please update it";

                        MessageBox.Show(message, "K-framework", MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }



            }
            else
            {
                // In Demo the preset is applied straight into the cache through
                // ImportConfiguration's demo path. Its firmware version is then adopted and
                // completion is reported synchronously.
                var preset = KBPreset.GetDefaultPreset(this);

                UIEntities.Clear();
                preset.Uis.ForEach(x => UIEntities.Add(x));

                ImportConfiguration(preset);
                FirmVersion = preset.FwVersion;

                OnInitializationCompletedHelper();

            }
        }

        private void OnInitializationCompletedHelper()
        {
            // Completion always passes null arguments, and OnInitializeCompleted sets the
            // sub-state back to Ready.
            OnInitializeCompleted(null);
        }

        private void SendNotify(ConnectionRequest message)
        {
            if (((ConnectionRequestResponce)message).TagID == Guid.Empty) //if it's not a response i need to generate a new Guid.
            {
                var guid = Guid.NewGuid();
                ((ConnectionRequestResponce)message).TagID = guid;

                // CurrentRequest and CurrentID change only when a fresh TagID is generated.
                // State-machine requests and queued set-parameter requests keep their preset TagID
                // and leave both unchanged.
                CurrentRequest = message;
                CurrentID = guid;
                OnCurrentGuidChanged(new CurrentGuidChangedEventArgs(CurrentID));
            }

            


            // Requests are published only when the link is neither Offline nor Demo. Otherwise
            // they are silently discarded after the ID is assigned.
            if (Status.State != DeviceLinkState.Offline && Status.State != DeviceLinkState.Demo)
                eventsAggregator.Publish(message);
        }
        #endregion


        /// <summary>
        /// The INI section name is the address padded to three digits: 7 gives Param007, 42 gives
        /// Param042 and 123 gives Param123. The INI is only used for dspid 0 when the cached Type
        /// and SubType are both zero. Any read or conversion error is swallowed and leaves 0.
        /// </summary>
        private void GetParameterInfoDummy(int dspid, int paramid)
        {
            string paramName = "";
            int type = 0, subType = 0;
            
            if (paramid < 100)
            {
                if (paramid < 10)
                    paramName = "Param00" + paramid.ToString();
                else
                    paramName = "Param0" + paramid.ToString();
            }
            else
                paramName = "Param" + paramid.ToString();

            if (dspid == 0)
            {
                try
                {
                    if (ParamList[paramid].Type == 0 && ParamList[paramid].SubType == 0)
                    {
                        type = Convert.ToInt32(dspIniManager.IniReadValue(paramName, "Type"));
                        subType = Convert.ToInt32(dspIniManager.IniReadValue(paramName, "SubType"));
                    }
                    else
                    {
                        type = ParamList[paramid].Type;
                        subType = ParamList[paramid].SubType;
                    }
                }
                catch
                {
                }
            }

            var response = new ConnectionResponse();
            response.Parameter = new object[] { this, 0, dspid, paramid, type, subType };

            // The reply goes through the normal handler with result 0, so the values found are
            // stored in ParamList and GetParamInfoCompleted is raised.
            GetParameterInfoCommandResult(response);

        }

        /// <summary>
        /// The section name is formed as in GetParameterInfoDummy. The value starts as NaN, so a
        /// failed INI read stores and reports NaN, which keeps the slot counting as unread for the
        /// next GetParameter.
        /// </summary>
        private void GetParameterValueDummy(int dspid, int paramid)
        {
            string paramName = "";
            float value = Single.NaN;

            if (paramid < 100)
            {
                if (paramid < 10)
                    paramName = "Param00" + paramid.ToString();
                else
                    paramName = "Param0" + paramid.ToString();
            }
            else
                paramName = "Param" + paramid.ToString();

            try
            {
                if (dspid == 0) //sempre non presente a livello di framework
                {


                    if (Single.IsNaN(ParamList[paramid].Value))
                        value = Convert.ToSingle(dspIniManager.IniReadValue(paramName, "Value"));
                    else
                        value = ParamList[paramid].Value;


                }



            }
            catch { }

            var response = new ConnectionResponse();
            response.Parameter = new object[] { this, 0, dspid, paramid, value };

            GetParameterCommandResult(response);

        }

        #region override

        /// <summary>
        /// FwUpdate calls this after it has already set Synchronize and sent the private data. A
        /// subclass must override it for a firmware update to reach the device.
        /// </summary>
        protected virtual string GetConfigFileName(string firmawareFilePath)
        {
            m_Log.Warn("[KBDevice] {0} Not Implement config file path", this);
            throw new NotImplementedException(String.Format("[KBDevice] {0} Not Implement config file path", this));
        }

        /// <summary>
        /// The base version throws, so a subclass that needs compressor curves has to override it.
        /// </summary>
        protected virtual IEnumerable<CompressorCurve> GetCurve()
        {
            throw new NotImplementedException("Curve Not Implemented");
        }

        #endregion

        public override string ToString()
        {
            // This is the text that GetConfigFileName puts into its warning and exception.
            return
                $"Device \"{Name}\" {ID} {FirmVersion} {SerialNumber}";
        }

        #region StateMachines

        /// <summary>
        /// This base ties a state machine to its device. ProcessResult throws unless a subclass
        /// overrides it. Contains reports whether any request still pending in Messages matches the
        /// predicate.
        /// </summary>
        internal abstract class GenericKBDeviceStateMachine :
            GenericStateMachine<ConnectionRequest, ConnectionResponse>
        {
            protected ConnectionRequest m_currentRequest;
            protected KBDevice m_device;

            public GenericKBDeviceStateMachine(Action<ConnectionRequest> actionToExecute, System.Action actionToComplete,
                KBDevice dev) :
                base(actionToExecute, actionToComplete)
            {
                // The device is kept so that subclasses can read its ID, change its Status and
                // call back into it.
                m_device = dev;
            }

            public override GenericStateMachineCondition ProcessResult(ConnectionResponse result)
            {
                throw new NotImplementedException();
            }

            public override Boolean Contains(Func<ConnectionRequest, Boolean> Predicate)
            {
                foreach (var message in Messages)
                {
                    if (Predicate(message))
                        return true;
                }

                return false;
            }

            public override void Next()
            {
            }

            public override void Start()
            {
            }
        }

        /// <summary>
        /// Messages is built in order: the private data read, a restore with mode 0, then an info
        /// request and a value request for each address. Each valid reply removes the current
        /// request and sends the next one. Example with two addresses: private, restore, info a,
        /// value a (count 1), info b, value b (count 2 = max), then Complete.
        /// </summary>
        internal sealed class InizializeStateMachine : GenericKBDeviceStateMachine
        {
            private enum inizializeStates
            {
                Idle,
                GetPrivateData,
                RestoreParameter,
                GetParameterInfo,
                GetParameterValue
            }

            /// <summary>
            /// The state names which reply is expected next. The command check in ProcessResult
            /// compares against this.
            /// </summary>
            private inizializeStates m_state;

            /// <summary>
            /// The address count and the number of value replies received so far. Completion
            /// happens when they become equal.
            /// </summary>
            private Int32 m_dspaParameterMax;
            private Int32 m_dspaParameterCount;

            public InizializeStateMachine(Action<ConnectionRequest> actionToExecute, System.Action actionToComplete,
                IList<Int32> dspaAddresses, KBDevice dev) :
                base(actionToExecute, actionToComplete, dev)
            {
                m_state = inizializeStates.Idle;


                // The private data read asks for a length of 128, the same as GetPrivateData.
                var privGet = new ConnectionRequest()
                {
                    Command = GET_PRIVATE_DATA_COMMAND,
                    Parameter = new object[] {m_device, m_device.ID, 0, 128},
                    TagID = SessionID
                };

                var restore = new ConnectionRequest()
                {
                    Command = RESTORE_PARAMETER_COMMAND,
                    Parameter = new object[] {m_device, m_device.ID, 0, 0},
                    TagID = SessionID
                };


                Messages.Add(privGet);
                Messages.Add(restore);

                foreach (var dspaAddress in dspaAddresses)
                {
                    var getInfo = new ConnectionRequest()
                    {
                        Command = GET_PARAMETER_INFO_COMMAND,
                        Parameter = new object[] {m_device, m_device.ID, 0, dspaAddress},
                        TagID = SessionID
                    };

                    var getValue = new ConnectionRequest()
                    {
                        Command = GET_PARAMETER_COMMAND,
                        Parameter = new object[] {m_device, m_device.ID, 0, dspaAddress},
                        TagID = SessionID
                    };


                    Messages.Add(getInfo);
                    Messages.Add(getValue);
                }

                m_dspaParameterMax = dspaAddresses.Count;
                m_dspaParameterCount = 0;
            }

            public override Boolean Contains(Func<ConnectionRequest, Boolean> Predicate)
            {
                foreach (var message in Messages)
                {
                    if (Predicate(message))
                        return true;
                }

                return false;
            }

            public override void Start()
            {
                // The device is marked busy during initialization; OnInitializeCompleted clears
                // IsBusy and keeps the link state.
                m_device.Status.SubState = DeviceState.Synchronize;
                m_device.Status.IsBusy = true;
                m_device.ChangeStatus(m_device.Status);

                m_state = inizializeStates.GetPrivateData;
                // The first message is always the private data read, which matches the
                // GetPrivateData state set just above.
                m_currentRequest = Messages.First();

                Execute(m_currentRequest);

            }

            public override void Next()
            {
                // The request that has just been answered is removed before the next one is taken,
                // so the head of Messages is always the request in flight.
                Messages.Remove(m_currentRequest);
                m_currentRequest = Messages.First();
                Execute(m_currentRequest);
            }

            public override GenericStateMachineCondition ProcessResult(ConnectionResponse result)
            {
                switch (m_state)
                {
                    case inizializeStates.GetPrivateData: //get_private_data

                        if (m_currentRequest.Command == result.Command &&
                            m_currentRequest.Command == GET_PRIVATE_DATA_COMMAND)
                        {

                            // Slot 1 of the reply is the result code. Any value other than 1
                            // counts as success.
                            if ((int) ((object[]) result.Parameter)[1] != COMMAND_RESULT_ERROR)
                            {
                                m_state = inizializeStates.RestoreParameter;
                                Next();
                                return GenericStateMachineCondition.Continuing;
                            }


                        }
                        break;
                    case inizializeStates.RestoreParameter: //restore

                        if (m_currentRequest.Command == result.Command &&
                            m_currentRequest.Command == RESTORE_PARAMETER_COMMAND)
                        {

                            if ((int) ((object[]) result.Parameter)[1] != COMMAND_RESULT_ERROR)
                            {
                                m_state = inizializeStates.GetParameterInfo;
                                Next();
                                return GenericStateMachineCondition.Continuing;
                            }


                        }
                        break;
                    case inizializeStates.GetParameterInfo: //getparaminfo

                        if (m_currentRequest.Command == result.Command &&
                            m_currentRequest.Command == GET_PARAMETER_INFO_COMMAND)
                        {

                            if ((int) ((object[]) result.Parameter)[1] != COMMAND_RESULT_ERROR)
                            {
                                m_state = inizializeStates.GetParameterValue;
                                Next();
                                return GenericStateMachineCondition.Continuing;
                            }


                        }
                        break;
                    case inizializeStates.GetParameterValue: //getparameter

                        if (m_currentRequest.Command == result.Command &&
                            m_currentRequest.Command == GET_PARAMETER_COMMAND)
                        {

                            if ((int) ((object[]) result.Parameter)[1] != COMMAND_RESULT_ERROR)
                            {
                                // After each value reply the machine expects the info reply of the
                                // next address.
                                m_state = inizializeStates.GetParameterInfo;
                                // The guard keeps the count from going past the address count.
                                if (m_dspaParameterCount < m_dspaParameterMax)
                                {
                                    m_dspaParameterCount++;
                                }

                                if (m_dspaParameterCount == m_dspaParameterMax)
                                {
                                    m_state = inizializeStates.Idle;

                                    // The list is cleared before completion, so Contains finds
                                    // nothing pending once the machine is done.
                                    Messages.Clear();

                                    OnCompleting();


                                    return GenericStateMachineCondition.Complete;
                                }

                                Next();
                                return GenericStateMachineCondition.Continuing;
                            }


                        }


                        break;
                }

                // A reply with the wrong command, or with result 1, aborts the machine, and the
                // abort sets the device's link state to Offline.
                OnAborting();
                return GenericStateMachineCondition.Abort;
            }

            protected override void OnAborting()
            {
                base.OnAborting();

                var stat = m_device.Status;
                stat.State = DeviceLinkState.Offline;
                m_device.ChangeStatus(stat);
            }
        }

        /// <summary>
        /// Writes a preset to the device: first every type and subtype, then every value, then the
        /// private block, each sent and confirmed one at a time. The current configuration is
        /// exported beforehand and is imported again if any step fails. Example with three
        /// parameters: three info replies, then three value replies, then the private data reply,
        /// then Complete.
        /// </summary>
        internal sealed class ImportConfigurationStateMachine : GenericKBDeviceStateMachine
        {
            private enum ImportStates
            {
                Idle,
                SetParameterInfo,
                SetParameterValue,
                SetPrivateData
            }

            private ImportStates m_state;
            private KBPresetInfo m_currentPreset;

            private Int32 m_dspaParameterMax;
            private Int32 m_dspaParameterCount;

            /// <summary>
            /// This is the imported block. It is handed to OnReadPrivateDataCompleted once the
            /// device has confirmed the write.
            /// </summary>
            private Byte[] m_privateData;

            public ImportConfigurationStateMachine(Action<ConnectionRequest> actionToExecute, System.Action actionToComplete,
                IList<Core.Framework.Services.Parameter> dspaParam, Byte[] privateData, KBDevice dev) :
                base(actionToExecute, actionToComplete, dev)
            {
                // The snapshot is taken before any request is sent, so a rollback restores the
                // state from before the import.
                m_currentPreset = m_device.ExportConfiguration();
                m_privateData = privateData;

                foreach (var param in dspaParam)
                {
                    var setInfo = new ConnectionRequest()
                    {
                        Command = SET_PARAMETER_INFO_COMMAND,
                        Parameter = new object[] {m_device, m_device.ID, param.DspId, param.Id, param.Type, param.SubType},
                        TagID = SessionID
                    };


                    Messages.Add(setInfo);
                }

                foreach (var param in dspaParam)
                {
                    

                    var setValue = new ConnectionRequest()
                    {
                        Command = SET_PARAMETER_COMMAND,
                        Parameter = new object[] {m_device, m_device.ID, param.DspId, param.Id, param.Value},
                        TagID = SessionID
                    };
                    
                    Messages.Add(setValue);
                }

                var setPrivData = new ConnectionRequest()
                {
                    Command = WRITE_PRIVATE_DATA_COMMAND,
                    Parameter = new object[] {m_device, m_device.ID, 0, privateData},
                    TagID = SessionID
                };
                
                Messages.Add(setPrivData);

                m_dspaParameterMax = dspaParam.Count;
                m_dspaParameterCount = 0;
            }

            public override void Next()
            {
                Messages.Remove(m_currentRequest);
                m_currentRequest = Messages.First();
                Execute(m_currentRequest);
            }

            public override void Start()
            {
                m_device.Status.SubState = DeviceState.Synchronize;
                m_device.ChangeStatus(m_device.Status);

                m_state = ImportStates.SetParameterInfo;
                m_currentRequest = Messages.First();

                Execute(m_currentRequest);
            }

            public override GenericStateMachineCondition ProcessResult(ConnectionResponse result)
            {
                switch (m_state)
                {
                    case ImportStates.SetParameterInfo:

                        if (m_currentRequest.Command == result.Command &&
                            m_currentRequest.Command == SET_PARAMETER_INFO_COMMAND)
                        {

                            // The pre-increment counts this reply. When it reaches the parameter
                            // count, the counter is reset for the value phase and the state moves
                            // on.
                            if ((int) ((object[]) result.Parameter)[1] != COMMAND_RESULT_ERROR)
                            {
                                if (++m_dspaParameterCount < m_dspaParameterMax)
                                {
                                    m_state = ImportStates.SetParameterInfo;
                                }
                                else
                                {
                                    m_dspaParameterCount = 0;
                                    m_state = ImportStates.SetParameterValue;
                                }
                                Next();
                                return GenericStateMachineCondition.Continuing;
                            }


                        }
                        break;
                    case ImportStates.SetParameterValue:

                        if (m_currentRequest.Command == result.Command &&
                            m_currentRequest.Command == SET_PARAMETER_COMMAND)
                        {

                            if ((int) ((object[]) result.Parameter)[1] != COMMAND_RESULT_ERROR)
                            {
                                // The counter is not reset here, because after the value phase
                                // only the single private data write remains.
                                if (++m_dspaParameterCount < m_dspaParameterMax)
                                {
                                    m_state = ImportStates.SetParameterValue;
                                }
                                else
                                {
                                    m_state = ImportStates.SetPrivateData;
                                }
                                Next();
                                return GenericStateMachineCondition.Continuing;
                            }


                        }
                        break;
                    case ImportStates.SetPrivateData:

                        if (m_currentRequest.Command == result.Command &&
                            m_currentRequest.Command == WRITE_PRIVATE_DATA_COMMAND)
                        {

                            if ((int) ((object[]) result.Parameter)[1] != COMMAND_RESULT_ERROR)
                            {
                                // Adopting the imported block through the read path updates
                                // privRawData and notifies the private data subscribers.
                                m_device.OnReadPrivateDataCompleted(new ReadPrivateDataCompletedEventArgs(KBDevice.COMMAND_RESULT_OK, m_privateData));

                                m_state = ImportStates.Idle;

                                Messages.Clear();

                                OnCompleting();
                                return GenericStateMachineCondition.Complete;
                            }


                        }
                        break;
                }

                OnAborting();
                return GenericStateMachineCondition.Abort;
            }

            /// <summary>
            /// The machine removes itself from the device's dictionary, warns the user and imports
            /// the snapshot again, which starts a new import machine.
            /// </summary>
            protected override void OnAborting()
            {
                base.OnAborting();
                m_device.stateMachinesChache.Remove(SessionID);

                MessageBox.Show("Error while importing preset, I try to reload previous configuration", "K-framework", MessageBoxButton.OK, MessageBoxImage.Warning);
                m_device.ImportConfiguration(m_currentPreset);
 
            }
        }
        #endregion
        /// <summary>
        /// LoadCompressorCurve finds an entry by matching Id against the parameter address.
        /// </summary>
        public class CompressorCurve
        {
            public Int32 Id { get; set; }

            public String CurvePath { get; set; }

            public String CurveName { get; set; }

            public CompressorCurve(Int32 id, String curvepath, String curvename )
            {
                Id = id;
                CurvePath = curvepath;
                CurveName = curvename;
            }
        }
    }
}
