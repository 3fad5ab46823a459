using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.IO;

using MelviLix.Audio.Components;
using MelviLix.Protocols.Zalsara;

using Core.Framework;
using Core.Framework.Services;
using Core.Framework.Services.Device;
using Core.Framework.Services.Events;


using Caliburn.Micro;


namespace MelviLix.Devices.BRD28K
{
    /// <summary>
    /// 製品の基本的な動作を提供するクラスです。
    /// </summary>
    public abstract partial class BRD28KBaseModel : DeviceBase, IHandle<ConnectionResponse>
    {
        private static readonly UInt16 EEP_DATA_ADDR = 0x6000; // 24576
        private static readonly UInt16 EEP_DEVICE_GUID_ADDR = 0x4000;   // 16384
        private static readonly UInt16 EEP_DEVICE_NAME_ADDR = 0x4007;   // 16391
        private static readonly UInt16 EEP_DEVICE_NAME_SIZE = 48;

#if BRD28K_ABSENT_CALLS
        /// <summary>
        /// uCを指定したモードで再起動する。
        /// </summary>
        protected async Task RebootuC(RebootMode mode)
        {

            try
            {
                // 再起動(Reset)パケット送信
                await uC.ResetUCAsync(mode);

                // The controller is given a second after the reset packet before its state is
                // checked.
                await Task.Delay(1000);

                var retryCount = 0;

                // The reset is re-sent in the mode recorded in Status for as long as the link
                // reports Resetting. retryCount is only logged.
                while (true)
                {
                    // 再起動中の場合は再起動
                    if (this.Status.State == DeviceLinkState.Resetting)
                    {
                        if (this.Status.Mode == RebootMode.ToApplication) await uC.ResetUCAsync();
                        else if (this.Status.Mode == RebootMode.ToBootloader) await uC.ResetUCToBootloaderAsync();
                        else continue;

                        await Task.Delay(1000);

                        retryCount++;
                    }
                    else
                    {
                        ulog.Debug("再起動リトライ回数 : " + retryCount);
                        break;
                    }
                }

                try
                {
                    ulog.Debug(string.Format("uC再起動待ち・・・待機番号 : {0}", this.ID), KarabuLibrary.ProcessEventNo.StartOfMethod);

                    // This waits for Status to reach Detached, with a 5000 ms limit, before the
                    // device is attached again.
                    var tuple = new Tuple<
                              DeviceLinkState,
                              Func<IObservable<Tuple<EventPattern<PropertyChangedEventArgs>, IDictionary<String, Object>>>>
                          >(
                              DeviceLinkState.Detached,
                              () => this.ObserveProperty(f => f.Status)
                          );

                    // 5000msのタイムアウトを取るのは、0にすると取得できないため。
                    await tuple.WhenAsync(TimeSpan.FromMilliseconds(5000), TimeSpan.Zero).ToTask();

                    ulog.Debug(string.Format("uC再起動完了  待機番号 : {0}", this.ID), KarabuLibrary.ProcessEventNo.EOfMethod);

                    DeviceAttach();
                }
                catch (Exception ex)
                {
                    // A failure while waiting is only logged, and no dialog is shown. Failures in
                    // the reset itself reach the outer handler, which also shows a dialog.
                    ulog.Exception(ex);
                }

            }
            catch (Exception e)
            {
                ulog.Exception(e);
                ExceptionMessageBoxHelper.ShowHelper(e, ApplicationResources.ExceptionMessageBoxCaption);
            }


        }
#endif


        #region Delegate Functions

#if BRD28K_SECOND_COPY
        /// <summary>
        /// LCD dataを読み出します。
        /// </summary>
        /// <param name="row">LCD row.</param>
        /// <returns></returns>
        async Task<ReadDataBlockEventArgs> LcdRead(int row)
        {
            ReadDataBlockEventArgs res = null;
            try
            {
                var reg = LcdRegisters.Rows[row];

                // In demo mode the read returns one zero-filled 16-byte block.
                res = await StatusDependentCommandInvokerHelper(KarbusRequestFactory.uCDataBlockRead(ID, reg.Address, reg.Length),
                                                                OnDataBlockRead,
                                                                new ReadDataBlockEventArgs(KarbusProtocolManager.KARBUS_OK, 0, 0, 0, new List<byte[]>() { new byte[16] }));

            }
            catch (Exception e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e, ApplicationResources.ExceptionMessageBoxCaption);
            }
            return res;

        }
#endif

#if BRD28K_ABSENT_CALLS
        /// <summary>
        /// uC FirmwareVersionを取得する
        /// </summary>
        /// <returns>FirmwareVersion.</returns>
        async Task<GetFirmwareVersionCompletedEventArgs> GetuCFirmwareVersion()
        {
            GetFirmwareVersionCompletedEventArgs res = null;

            try
            {
                res = await StatusDependentCommandInvokerHelper(KarbusRequestFactory.uCFirmwareVersionRead(ID),
                                                                   OnGetFirmwareVersionCompleted,
                                                                   new GetFirmwareVersionCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, Assets.VersionFormat));
            }
            catch (Exception e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e, ApplicationResources.ExceptionMessageBoxCaption);
            }

            return res;
        }
#endif

        /// <summary>
        /// 指定したFilePathに動作中のLCDをBitmap画像として生成する。
        /// </summary>
        /// <param name="filepath">保存先のファイルパス</param>
        /// <returns></returns>
        public async Task<GetValueCompleteddEventArgs<List<byte>>> LcdDumpImg(String filepath)
        {
#if BRD28K_ABSENT_CALLS
            GetValueCompleteddEventArgs<List<byte>> res = null;
            try
            {
                res =  await uC.LcdDumpAsync(filepath); ;
            }
            catch(Exception e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e, ApplicationResources.ExceptionMessageBoxCaption);
            }
            return res;
#else
            return await GetLcdImage(filepath);
#endif
        }

        /// <summary>
        /// MUTE TH値を取得する。
        /// </summary>
        /// <returns></returns>
        public async Task<GetValueCompleteddEventArgs<UInt16>> GetMuteTh()
        {
#if BRD28K_ABSENT_CALLS
            GetValueCompleteddEventArgs<UInt16> res = null;

            try
            {
                res = await uC.GetMuteThAsync();
            }
            catch(Exception e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e, ApplicationResources.ExceptionMessageBoxCaption);
            }

            return res;
#else
            return await GetMuteThreshold();
#endif
        }

        /// <summary>
        /// MUTE TH値を設定する。
        /// </summary>
        /// <param name="threshold"></param>
        /// <returns></returns>
        public async Task<SetParameterCompletedEventArgs> SetMuteTh(UInt16 threshold)
        {
#if BRD28K_ABSENT_CALLS
            SetParameterCompletedEventArgs res = null;

            try
            {
                res = await uC.SetMuteThAsync(threshold);
            }
            catch (Exception e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e, ApplicationResources.ExceptionMessageBoxCaption);
            }

            return res;
#else
            return await SetMuteThreshold(threshold);
#endif
        }

        /// <summary>
        /// DSP Firmware Versionを書き込む
        /// </summary>
        /// <param name="v">version情報</param>
        /// <returns>書き込み結果</returns>
        async Task<ReadDataBlockEventArgs> WriteDSPFirmwareVersion(Version v)
        {
#if BRD28K_ABSENT_CALLS
            ReadDataBlockEventArgs res = null;
            try
            {
                // This uses the data-block read handler for a version write. In demo mode it
                // returns one 16-byte zero block.
                res = await StatusDependentCommandInvokerHelper(KarbusRequestFactory.DspFirmwareVersionWrite(ID, v), OnDataBlockRead,
                                   new ReadDataBlockEventArgs(KarbusProtocolManager.KARBUS_OK, 0, 0, 0,
                                                                new System.Collections.Generic.List<byte[]>() { new byte[16] }));
            }
            catch (Exception e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e, ApplicationResources.ExceptionMessageBoxCaption);
            }
            return res;
#else
            return await SetDspFirmwareVersion(v);
#endif
        }

        #endregion

        /// <summary>
        /// 接続状態に応じてコマンドを送信する。デモ状態の場合はデモ用パラメータでイベントを発行する。
        /// </summary>
        /// <typeparam name="TEventArg">イベント引数の型</typeparam>
        /// <param name="request">送信するリクエスト</param>
        /// <param name="eventRaiser">結果を通知するイベント発行処理</param>
        /// <param name="demoParameter">デモ状態で使用するパラメータ</param>
        /// <returns>イベント引数</returns>
        protected async Task<TEventArg> StatusDependentCommandInvokerHelper<TEventArg>(ConnectionRequest request, Action<TEventArg> eventRaiser, TEventArg demoParameter = default(TEventArg))
            where TEventArg : EventArgs
        {
            TEventArg result;

            // In demo mode no request is sent. The demo arguments are returned and raised only
            // when they are non-null, so calls that pass no demo parameter return null and raise
            // nothing.
            if (this.Status.State == DeviceLinkState.Demo)
            {
                result = demoParameter;
                if (result != null) eventRaiser(result);
            }
            else
            {
                // When connected, the response is cast to KarbusResponce and its Args to
                // TEventArg, and the handler is always raised with the result.
                var response = (await this.Connection.RequestInvokerAsync<ConnectionRequest, ConnectionResponse>(request)) as KarbusResponce;
                result = (TEventArg)(object)response.Args;
                eventRaiser(result);
            }

            return result;
        }


        /// <summary>
        /// 疎通確認を行う。
        /// </summary>
        public async void AliveCheck()
        {
#if BRD28K_ABSENT_CALLS
            try
            {
                ConnectionRequest request = KarbusRequestFactory.Alive(ID);

                // A request is sent only when the link is not already Alive. Because the method is
                // async void, every exception must be handled inside it.
                if (Status.State != DeviceLinkState.Alive)
                {
                    var res = (await Connection.RequestInvokerAsync<ConnectionRequest, ConnectionResponse>(request)) as KarbusResponce;
                }

            }
            catch (ArgumentNullException e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e);
            }
            catch (Exception e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e);
            }
#else
            GetuCFirmwareVersionProbe();
#endif
        }

        /// <summary>
        /// Review専用プリセットをロードする。
        /// </summary>
        /// <param name="presetid">のロードを開始します。</param>
        /// <param name="preset">のロードするプリセット番号。</param>
        protected async Task ImportAndLoadPreset(int presetid, byte[] preset)
        {
#if BRD28K_ABSENT_CALLS
            try
            {


            }
            catch (ArgumentNullException e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e);
            }
            catch (Exception e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e);
            }
#else
            await ImportPresets(presetid, preset);
#endif
        }

        /// <summary>
        /// Operation 初期化
        /// </summary>
        /// <returns>Task</returns>
        protected async Task<KarbusEventArgs> InitializeOperation(int[] dspAAddress, int[] dspBAddress)
        {
            // MemLayoutより、初期化アドレスを生成

#if BRD28K_ABSENT_CALLS
            try
            {
                var addr = new List<KeyValuePair<int, int>>();

                // A DSP address of zero or below means that DSP is absent, so no entries are added
                // for it.
                dspAAddress.ForEach(i =>
                {
                    if (i <= 0)
                    {
                        return;
                    }

                    // 63：Reset Mute State
                    new int[] { 63, 68, 69, 72, 73, 76, 77, 79, 80 }.ToList().ForEach(d =>
                    {
                        addr.Add(new KeyValuePair<int, int>(i, d));
                    });

                    // 59 ~ 64 : FIR
                    Enumerable.Range(59, 5 + 1).ToList().ForEach(d =>
                    {
                        addr.Add(new KeyValuePair<int, int>(i, d));
                    });
                });

                dspBAddress.ForEach(i =>
                {
                    if (i <= 0)
                    {
                        return;
                    }

                    // 20 ~ 31 : Sub MIX
                    Enumerable.Range(20, 11 + 1).ToList().ForEach(d =>
                    {
                        addr.Add(new KeyValuePair<int, int>(i, d));
                    });

                    // OUT1/2, OUT3/4
                    Enumerable.Range(43, 2 + 1).ToList().ForEach(d =>
                    {
                        addr.Add(new KeyValuePair<int, int>(i, d));
                    });


                    // 47 ~ 67 : FIR
                    Enumerable.Range(47, 20 + 1).ToList().ForEach(d =>
                    {
                        addr.Add(new KeyValuePair<int, int>(i, d));
                    });

                    // 117 ~ 136 : PlayBack FIR 1~10
                    Enumerable.Range(117, 19 + 1).ToList().ForEach(d =>
                    {
                        addr.Add(new KeyValuePair<int, int>(i, d));
                    });

                    // 140 ~ 152 : IIR 1~13
                    Enumerable.Range(140, 12 + 1).ToList().ForEach(d =>
                    {
                        addr.Add(new KeyValuePair<int, int>(i, d));
                    });
                });

                //ルーティングクリア
                WithOperatingProcess("Setting Initialize", () =>
                {
                    // Two ushorts are reserved per (DSP, parameter) pair, one for the value word
                    // and one for the address word, so the buffer size follows addr.Count.
                    var buffer = new ushort[2 * addr.Count];

                    // Each entry is packed as a DSP index in the top four bits with the parameter
                    // number's high byte below it, and the parameter's low byte goes in a separate
                    // word. For DSP 2 and parameter 63 this gives Addr = 0x2000 and Value =
                    // 0x003F. Every parameter listed here is below 256, so the high-byte term is
                    // always 0.
                    addr.Select(a => new { Addr = (ushort)((a.Key << 0xC) | ((a.Value >> 8) & 0xFF)), Value = (ushort)(a.Value & 0xFF) })
                        .WithIndex(endian: Endianness.Little)
                        .ForEach(x =>
                        {
                            // The value word takes the lower slot and the address word the next
                            // one. The order inside each pair is what the write at
                            // UC_RPC_DSP_RAM_ADDR receives.
                            buffer[x.i + 1] = x.v.Addr;
                            buffer[x.i + 0] = x.v.Value;
                        });

                    return uC.WriteRawAsync((UInt16)Protocols.Karbus.uC.ControlRegisters.UC_RPC_DSP_RAM_ADDR, buffer);
                });

            }
            catch (ArgumentNullException e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e);
            }
            catch (Exception e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e);
            }

            // This always reports KARBUS_OK, including after an exception has been shown in a
            // dialog, so callers cannot tell from the result that initialization failed.
            return new KarbusEventArgs(KarbusProtocolManager.KARBUS_OK);
#else
            return await Initialize(dspAAddress, dspBAddress);
#endif
        }

        #region DSP Firmware Update関連



        /// <summary>
        /// DSPファームウェアアップデートオペレーション
        /// </summary>
        /// <param name="dspFirmwareRawData">DspFirmwareの実データ</param>
        /// <param name="version">Firmwareのバージョン情報</param>
        /// <param name="progressStart">Firmwareアップデート処理の全処理に占めるDsp更新の開始オフセット[0, 100)</param>
        /// <param name="progressPercent">Firmwareアップデート処理の全処理に占めるDsp更新の占有率[0, 100)</param>
        /// <returns>Task</returns>
        protected async Task<SetParameterCompletedEventArgs> DspFirmwareUpdateOperation(byte[] dspFirmwareRawData, Version version, double progressStart = 0, double progressPercent = 0)
        {
#if BRD28K_ABSENT_CALLS
            var args = new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_OK);

            try
            {
                // The order is: write the firmware image, then detach, store the version on the
                // uC, and reboot into the application.
                await WithOperatingProcess("DSP Firmware Update for debug... Writing Dsp Firmware", () =>
                {
                    // In demo mode progress is reported as 0 of 100 with the DSP status message.
                    return StatusDependentCommandInvokerHelper(KarbusRequestFactory.DspFirmwareWrite(ID, dspFirmwareRawData, progressStart, progressPercent),
                                                                 this.OnDspFirmwareWriteProgress,
                                                                 new DeviceWriteProgressEventArgs(KarbusProtocolManager.KARBUS_OK, (UInt16)0, (UInt16)100,
                                                                                                  Assets.WriteDspFirmwareStatusMessage, new Exception(), args));
                }, args: args);


                await WithOperatingProcess("DSP Firmware Update...", async () =>
                {
                    await DeviceDetach();
                    await uC.SetDspFirmwareVersion(version);
                    await RebootuC(RebootMode.ToApplication);
                }, args: args);
            }
            catch (ArgumentNullException e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e);
            }
            catch (Exception e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e);
            }

            return args;
#else
            return await UpdateDspFwTask(dspFirmwareRawData, progressStart, progressPercent, version);
#endif
        }


        /// <summary>
        /// uCファームウェアアップデートオペレーション
        /// </summary>
        /// <param name="uCFirmwareRawData">uCFirmwareの実データ</param>
        /// <param name="progressStart">Firmwareアップデート処理の全処理に占めるDsp更新の開始オフセット[0, 100)</param>
        /// <param name="progressPercent">Firmwareアップデート処理の全処理に占めるDsp更新の占有率[0, 100)</param>
        /// <returns>Task</returns>
        protected async Task<SetParameterCompletedEventArgs> uCFirmwareUpdateOperation(byte[] uCFirmwareRawData, double progressStart = 0, double progressPercent = 0)
        {
#if BRD28K_ABSENT_CALLS
            var args = new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_OK);

            try
            {
                await WithOperatingProcess("uC Firmware Update...", () =>
                {
                    var request = KarbusRequestFactory.uCFirmwareWrite(ID, uCFirmwareRawData, progressStart, progressPercent);

                    return StatusDependentCommandInvokerHelper(request, this.OnUCFirmwareWriteProgress,
                                                               new DeviceWriteProgressEventArgs(KarbusProtocolManager.KARBUS_OK, 0, 0, null, null));

                }, args: args);
            }
            catch (ArgumentNullException e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e);
            }
            catch (Exception e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e);
            }

            return args;
#else
            return await UpdateMcuFwTask(uCFirmwareRawData, progressStart, progressPercent);
#endif
        }

#if BRD28K_ABSENT_CALLS
        /// <summary>
        /// ファームウェアパックアップデートオペレーション
        /// </summary>
        /// <param name="filepath">ファームウェアパックのファイルパス</param>
        /// <returns>Task</returns>
        protected async Task<SetParameterCompletedEventArgs> FirmwarePackUpdateOperation(String filepath)
        {
            var args = new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_OK);

            try
            {

                var uCProgressStartPoint = 0;
                var uCProgressPercent = 100;

                // The passcode depends on the device ID and is needed to open the pack. A null
                // result means the pack could not be read with it.
                var passcode = uC.GetBuildInPassCodes(ID);

                var pack = await FirmwarePackHelper.ImportAsync(filepath, passcode);

                if (pack == null)
                {
                    // An unreadable pack returns KARBUS_ERROR after the error dialog, and nothing
                    // is written.
                    args = new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);

                    var dlg = new MessageBoxViewModel()
                    {
                        Title = ApplicationResources.FileParseErrorCaption,
                        Message = Assets.PasscodeInvalidExceptionMessage,
                        DisplayType = MessageBoxType.MessageBoxOK,
                        ImageE = WPFBox.Images.Error,
                        ButtonClickCallback = (o, r) =>
                        {
                            ExecuteCommand(new CloseDialogCommandArgs()
                            {
                                DialogResult = true,
                            });

                            return Task.FromResult(0);
                        }
                    };

                    ExecuteCommand(new ShowDialogCommandArgs()
                    {
                        Sender = this,
                        Parameter = dlg,
                        DialogButtons = MessageBoxResult.None
                    });

                    return args;
                }

                // This branch is taken when the pack requires a newer MCU version than the one
                // running.
                if (pack.MinVersion.McuVersion.CompareTo(this.McuFirmwareVersion) > 0)// Current < Package
                {
                    args = new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);

                    var dlg = new MessageBoxViewModel()
                    {
                        Title = ApplicationResources.FileParseErrorCaption,
                        Message = String.Format(Assets.MCUTooOldVersion, this.McuFirmwareVersion, pack.MinVersion.McuVersion),
                        DisplayType = MessageBoxType.MessageBoxYesNo,
                        ImageE = WPFBox.Images.Question,
                        ButtonClickCallback = (o, r) =>
                        {
                            ExecuteCommand(new CloseDialogCommandArgs()
                            {
                                DialogResult = true,
                            });

                            return Task.FromResult(0);
                        }
                    };

                    ExecuteCommand(new ShowDialogCommandArgs()
                    {
                        Sender = this,
                        Parameter = dlg,
                        DialogButtons = MessageBoxResult.None
                    });

                    var vm = dlg as MessageBoxViewModel;

                    // On Yes, the whole pack file is sent as uC firmware and FirmVersion is reset
                    // to an empty Version. The method then returns OK without the bootloader and
                    // firmware steps below.
                    if (vm.Result == MessageBoxResult.Yes)
                    {
                        new KLogEventArgs(this, String.Format("[{0} is updated Pack file.]", this.Name)).ToLogAppender().Info();

                        uCProgressPercent = 100;// Upload PackFile First.

                        await WithOperatingProcess("Writing Microcontroller Unit Firmware Pack...", async () =>
                        {
                            var ms = new MemoryStream();
                            var xs = new BinaryWriter(ms);
                            var fi = new FileInfo(filepath);
                            xs.Write(File.ReadAllBytes(fi.FullName));

                            var request = KarbusRequestFactory.uCFirmwareWrite(ID, ms.ToArray());

                            args = await StatusDependentCommandInvokerHelper(request, this.OnUCFirmwareWriteProgress,
                                                                             new DeviceWriteProgressEventArgs(KarbusProtocolManager.KARBUS_OK, 0, 0, null, null)) as SetParameterCompletedEventArgs;

                            return new KarbusEventArgs();

                        }, args: args);

                        this.FirmVersion = new Version();
                        new KLogEventArgs(this, String.Format("[{0} initialize FirmVersion isfailed.]", this.Name)).ToLogAppender().Info();

                        args = new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_OK);

                        return args;

                    }
                    else
                    {
                        new KLogEventArgs(this, String.Format("[{0} abort upload.]", this.Name)).ToLogAppender().Info();

                        // On No, the KARBUS_ERROR arguments set above are returned.
                        return args;//cancel update
                    }
                }
                else if (pack.MinVersion.McuVersion.CompareTo(this.McuFirmwareVersion) == 0) //Current == Package // If Bootloader's version is the same as apppackage, do not upload bootloader.
                {
                    uCProgressPercent = 100;
                }
                else //Current > Package
                {
                    // The bootloader is written first with half of the progress span, and the
                    // firmware then follows.
                    uCProgressPercent = 50;

                    await WithOperatingProcess("Writing Microcontroller Unit bootloader...", async () =>
                    {
                        var ms = new MemoryStream();
                        var xs = new BinaryWriter(ms);

                        switch (this.ModelCode)
                        {
                            // Models without the V2 suffix cancel the bootloader step with an
                            // error result.
                            case Models.RCD_206_BIC_RJ:
                            case Models.RCD_212:
                            case Models.RCD_216:
                            case Models.RCD_218:
                                return new KarbusEventArgs(KarbusProtocolManager.KARBUS_ERROR,
                                                           String.Format(Assets.isCanceled, Assets.UpdateLogFirmPackage));

                            case Models.RCD_206_BIC_RJ_V2:
                            case Models.RCD_206_BIC_XLR_V2:
                            case Models.RCD_212_V2:
                            case Models.RCD_216_V2:
                            case Models.RCD_218_V2:
                                xs.Write(pack.Bootloader);
                                args = await uCFirmwareUpdateOperation(ms.ToArray(), progressStart: (double)uCProgressStartPoint, progressPercent: (double)uCProgressPercent);
                                break;
                        }

                        return new KarbusEventArgs();

                    }, args: args);
                }

                await WithOperatingProcess("Writing Microcontroller Unit ...", async () =>
                {
                    var ms = new MemoryStream();
                    var xs = new BinaryWriter(ms);

                    switch (this.ModelCode)
                    {
                        // Models without the V2 suffix cancel the firmware step. V2 models write
                        // the pack firmware.
                        case Models.RCD_206_BIC_RJ:
                            return new KarbusEventArgs(KarbusProtocolManager.KARBUS_ERROR,
                                                       String.Format(Assets.isCanceled, Assets.UpdateLogFirmPackage));

                        case Models.RCD_206_BIC_RJ_V2:
                            xs.Write(pack.Firmware);
                            break;

                        case Models.RCD_206_BIC_XLR_V2:
                            xs.Write(pack.Firmware);
                            break;
                        case Models.RCD_212:
                            return new KarbusEventArgs(KarbusProtocolManager.KARBUS_ERROR,
                                                       String.Format(Assets.isCanceled, Assets.UpdateLogFirmPackage));

                        case Models.RCD_212_V2:
                            xs.Write(pack.Firmware);
                            break;

                        case Models.RCD_216:
                            return new KarbusEventArgs(KarbusProtocolManager.KARBUS_ERROR,
                                                       String.Format(Assets.isCanceled, Assets.UpdateLogFirmPackage));

                        case Models.RCD_216_V2:
                            xs.Write(pack.Firmware);
                            break;

                        case Models.RCD_218:
                            return new KarbusEventArgs(KarbusProtocolManager.KARBUS_ERROR,
                                                       String.Format(Assets.isCanceled, Assets.UpdateLogFirmPackage));

                        case Models.RCD_218_V2:
                            xs.Write(pack.Firmware);
                            break;
                    }

                    // args is replaced by the outcome of the firmware write, and this is what the
                    // method returns.
                    args = await uCFirmwareUpdateOperation(ms.ToArray(),
                                                           progressStart: (double)uCProgressStartPoint, progressPercent: (double)uCProgressPercent) as SetParameterCompletedEventArgs;

                    return new KarbusEventArgs();

                }, args: args);
            }
            catch (ArgumentNullException e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e);
            }
            catch (Exception e)
            {
                ExceptionMessageBoxHelper.ShowHelper(e);
            }

            return args;
        }
#endif


        #endregion

#if BRD28K_ABSENT_CALLS
        #region PresetSave

        /// <summary>
        /// Preset Saveオペレーション
        /// </summary>
        /// <param name="presetid">プリセット保存更新番号</param>
        /// <param name="presetName">保存するプリセット名</param>
        /// <returns>ロードされたプリセット</returns>
        public async Task<PresetLoadedSavedEventArgs> SavePresetAndRefreshOperation(int presetid, String presetName)
        {
            var res = new PresetLoadedSavedEventArgs();

            try
            {
                ulog.Debug();

                // UI表示更新
                this.LastSavedPresetId = presetid;
                // Presets is assigned here once and again after the uC refresh, so callers see the
                // refreshed list only if the second step runs.
                res.Presets = this.Presets;

                // プリセット更新用の変数
                byte[] data = null;
                Guid guid = Guid.Empty;

                // DSP_
                await WithOperatingProcess(Assets.SavePresetWithDSP, async () =>
                {
                    ulog.Debug("Save Preset by " + this.ModelCode.ToString());

                    //データの並び替えはDSP側の仕様
                    var conv = this.DspA.Parameters.Skip(0).Take(64).Concat(this.DspA.Parameters.Skip(65).Take(10)).Concat(this.DspA.Parameters.Skip(75))
                                                .Concat(this.DspB.Parameters.Skip(0).Take(19))
                                                .Concat(this.DspB.Parameters.Skip(31).Take(12))
                                                .Concat(this.DspB.Parameters.Skip(43).Take(20)).Concat(this.DspB.Parameters.Skip(63).Take(14))
                                                .Concat(this.DspB.Parameters.Skip(89).Take(12))
                                                .Concat(this.DspB.Parameters.Skip(107))
                                                .Select(param => param.Value.GetBytes());

                    // 長さチェック
                    var productArea = Enumerable.Range(0, 192).Select(i => i < conv.Count() ? conv.ElementAt(i) : new byte[] { 0x00, 0x00 }).ToArray();
                    data = productArea.SelectMany(p => p).ToArray();

                    // バージョン
                    guid = Guid.NewGuid();
                    await uC.WriteRawAsync((UInt16)(EEP_DATA_ADDR + 384), guid.ToByteArray());

                    return new KarbusEventArgs(KarbusProtocolManager.KARBUS_OK);

                });

                // uC_
                await WithOperatingProcess(Assets.SavePresetWithuC, async () =>
                {
                    // Preset IDによってデータサイズを決める
                    var index = 32;
                    // The number of slots written depends on whether the read-only preset is being
                    // saved.
                    var count = presetid == BRD28KBaseModel.ReadOnlyPresetId ? BRD28KBaseModel.ReadOnlyPresetIndex : BRD28KBaseModel.ReadWritePresetIndex;

                    // Presetからデータを取り出す
                    await Enumerable.Range(0, count)
                                .WhenEach(async i =>
                                {
                                    // このPreset IDを含むGUIDのベースアドレスを計算する
                                    var blankCount = presetid == BRD28KBaseModel.ReadOnlyPresetId ? 0 : 1;

                                    // Each slot is 32 bytes. For a read-write preset with i = 2,
                                    // data_head = 32 * 3 = 96 and guid_head = 96 + 384 = 480.
                                    var data_head = (UInt16)(index * (i + blankCount));
                                    var guid_head = (UInt16)((index * (i + blankCount)) + 384);

                                    // DSPデータを書き込む
                                    await uC.WriteRawAsync((UInt16)(EEP_DATA_ADDR + data_head), data);

                                    // バージョンを書き込む
                                    await uC.WriteRawAsync((UInt16)(EEP_DATA_ADDR + guid_head), guid.ToByteArray());

                                    // Names are cut to 15 characters so that the name plus 17
                                    // bytes fits in 32. presetName is reassigned, so the cut
                                    // applies once and holds for all later iterations.
                                    if ((presetName.Length + 17) > 32) presetName = presetName.Substring(0, 32 - 17);

                                    // The name is written only for the slot whose loop index
                                    // equals presetid. For every other slot, only data and the
                                    // GUID are written.
                                    if (i == presetid)
                                    {
                                        // 32バイトのBuf加工し存在していない値は末尾0x00にする。
                                        // Bufの準備
                                        var buf = Enumerable.Repeat<byte>(0x00, 32).ToArray();
                                        // ASCII encoding gives one byte per character, with
                                        // non-ASCII characters becoming '?', so presetName.Length
                                        // matches the byte count copied.
                                        Array.Copy(Encoding.ASCII.GetBytes(presetName), buf, presetName.Length);

                                        // The name area is addressed from EEP_DEVICE_NAME_ADDR
                                        // with the same slot offset as the data.
                                        await uC.WriteRawAsync((UInt16)(EEP_DEVICE_NAME_ADDR + data_head), buf);
                                    }
                                });

                    // A short pause comes before the preset list is read back from the uC, so the
                    // read sees the values just written.
                    await Task.Delay(100);

                    // uCのPreset情報をリフレッシュ
                    var w = KarbusRequestFactory.uCPresetRead(this.ID);

                    await this.Connection.RequestInvokerAsync<KarbusRequest, PresetLoadedSavedEventArgs>(w);

                    res.Presets = this.Presets;

                    return new KarbusEventArgs(KarbusProtocolManager.KARBUS_OK);

                });
            }
            catch (Exception ex)
            {
                ExceptionMessageBoxHelper.ShowHelper(ex);
            }

            return res;
        }



        #endregion
#endif


        #region For each dsp param value read/write by MacroControl

        public async Task<ParamValueEventArgs> DspGetParameterValue(int dspid, int paramid)
        {
            // A dspid of 0 selects DspA, and any other value selects DspB. The demo result uses
            // the cached parameter value.
            var dsp = dspid == 0 ? this.DspA : this.DspB;

            return await StatusDependentCommandInvokerHelper(
                    KarbusRequestFactory.DspGetParameter(this.ID, dspid, paramid),
                    this.OnGetParamValueCompleted,
                    new ParamValueEventArgs(KarbusProtocolManager.KARBUS_OK, dspid, paramid, dsp.Parameters[paramid].Value));
        }

        public async Task<ParamValueEventArgs> DspSetParameterValue(int dspid, int paramid, float value)
        {
            return await Task.Run(() => // Workaround avoid dead lock.
                StatusDependentCommandInvokerHelper(
                       KarbusRequestFactory.DspSetParameter(this.ID, dspid, paramid, value),
                       this.OnSetParamValueCompleted,
                       new ParamValueEventArgs(KarbusProtocolManager.KARBUS_OK, dspid, paramid, value)));
        }

        public async Task<GetParamInfoEventArgs> DspGetParameterInfo(int dspid, int paramid)
        {
            var dsp = dspid == 0 ? this.DspA : this.DspB;

            return await StatusDependentCommandInvokerHelper(
                    KarbusRequestFactory.DspGetParameterInfo(this.ID, dspid, paramid),
                    this.OnGetParamInfoCompleted,
                    new GetParamInfoEventArgs(KarbusProtocolManager.KARBUS_OK, dspid, paramid, dsp.Parameters[paramid].Type, dsp.Parameters[paramid].SubType));
        }

        public async Task<SetParamInfoEventArgs> DspSetParameterInfo(int dspid, int paramid, int type, int subtype)
        {
            return await StatusDependentCommandInvokerHelper(
                   KarbusRequestFactory.DspSetParameterInfo(this.ID, dspid, paramid, type, subtype),
                   this.OnSetParamInfoCompleted,
                   new SetParamInfoEventArgs(KarbusProtocolManager.KARBUS_OK, dspid, paramid, type, subtype));
        }
        #endregion

        public async Task<ParamValueEventArgs> UserDspGetParameterValue(int dspid, int paramid)
        {
            // The read result is not returned. The cached parameter value is returned after the
            // response handler has run.
            var dsp = dspid == 0 ? this.DspA : this.DspB;

            await StatusDependentCommandInvokerHelper<ParamValueEventArgs>(
                    KarbusRequestFactory.DspGetParameter(this.ID, dspid, paramid),
                    this.OnGetParamValueCompleted);

            return new ParamValueEventArgs(KarbusProtocolManager.KARBUS_OK, dspid, paramid, dsp.Parameters[paramid].Value);
        }

#if BRD28K_ABSENT_CALLS
        public async Task<ParamValueEventArgs> UserDspSetParameterValue(
            int dspid, int paramid,
            FilterType type, byte[] extdata)
        {
            var dsp = dspid == 0 ? this.DspA : this.DspB;

            // Write subtype
            await StatusDependentCommandInvokerHelper(
                   KarbusRequestFactory.DspSetParameterInfo(this.ID, dspid, paramid, (Int32)type, extdata.Length),
                   this.OnSetParamInfoCompleted,
                   new SetParamInfoEventArgs(KarbusProtocolManager.KARBUS_OK, dspid, paramid, (Int32)type, extdata.Length));

            // Write subtype's extdata
            await StatusDependentCommandInvokerHelper<ParamValueEventArgs>(
                   KarbusRequestFactory.DspSetParameter(this.ID, dspid, paramid, extdata),
                   this.OnSetParamValueCompleted);

            // dataTypeが1の場合 0xFFFFffffステートメントかどうかを調べるためにForもう一回
            if (type == FilterType.FIR_DATATABLE_HUGE)
            {
                await StatusDependentCommandInvokerHelper<ParamValueEventArgs>(
                    KarbusRequestFactory.DspSetParameter(ID, dspid, paramid, extdata),
                    OnSetParamValueCompleted);
                Console.WriteLine("FIRWriting");
            }

            // This returns the cached value of the parameter, not extdata.
            return new ParamValueEventArgs(KarbusProtocolManager.KARBUS_OK, dspid, paramid, dsp.Parameters[paramid].Value);
        }
#endif
    };
}
