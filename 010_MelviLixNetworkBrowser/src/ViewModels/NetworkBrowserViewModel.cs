/*
 * Keeps a list of discovered devices as a conductor collection with one active item, filled from
 * MEF-imported connections. Discovery, started by the instrument or Discovery(), asks each
 * connection to search; results come back through DiscoveryCompleted. Unknown devices get a view
 * model built through a factory request on the event aggregator, whose callback initializes and
 * activates it. Other modules reach the device list through NetworkBrowserRequest messages and
 * SpeakerDeckRequest publications.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using MelviLix.NetworkBrowser.ViewModels;
using MelviLix.NetworkBrowser.Views;

using Caliburn.Micro;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Core.Framework.Services.Connection;
using Core.Framework.Services.Events;
using System.Windows;
using Core.Framework.Results;
using System.Collections.ObjectModel;
using Core.Framework;
using Core.Framework.Instruments;
using Core.Framework.Services;
using Core.Framework.Services.Device;

namespace MelviLix.NetworkBrowser.ViewModels
{
    // Events from Services .
    // --------------
    // NetworkBrowserRequest

    [Export(typeof(NetworkBrowserViewModel))]
    public class NetworkBrowserViewModel : Conductor<GenericDeviceViewModel>.Collection.OneActive,
        IHandle<NetworkBrowserRequest>, IHandle<ConnectionResponse>, ITool
    {
        private List<IRemotableConnection> m_connections;
        private IEventAggregator m_eventAggregator;
        private ICommand _closeCommand;
        private bool _isVisible;

        public PaneLocation PreferredLocation
        {
            get { return PaneLocation.Bottom; }
        }

        [ImportingConstructor]
        public NetworkBrowserViewModel([ImportMany] IEnumerable<IRemotableConnection> connections,
             IEventAggregator eventAggregator)
        {
            // The imported sequence is copied into a list here so that later Discovery calls walk
            // the same set of connections that got event handlers below.
            m_connections = new List<IRemotableConnection>(connections);
            m_eventAggregator = eventAggregator;
            // Subscribing registers this instance for the IHandle messages it implements.
            m_eventAggregator.Subscribe(this);
            IsVisible = true;
            ProgressVisibility = false;
            Progress = 0;
            DisplayName = "Network Browser";
            DiscoveryInstrument = new StandardInstrument("Discovery", DiscoveryCoroutine)
            .WhitGeometry("SCAN");
            foreach (var connection in m_connections)
            {
                connection.DiscoveryCompleted += connection_DiscoveryCompleted;
                // Only connections that also implement ISupportProgressChange report progress; the
                // others just raise DiscoveryCompleted.
                ISupportProgressChange progConn = connection as ISupportProgressChange;
                if (progConn != null)
                {
                    progConn.DiscoveryProgressChanged += progConn_DiscoveryProgressChanged;
                }
            }
        }

        /// <summary>
        /// A value above zero shows the progress bar and zero or below hides it, so 0.5 shows it at
        /// 0.5 and 0 hides it.
        /// </summary>
        void progConn_DiscoveryProgressChanged(object sender, ValueEventArgs<double> e)
        {
            if (e.Value > 0)
                ProgressVisibility = true;
            else
                ProgressVisibility = false;

            Progress = e.Value;
            // Progress and ProgressVisibility are auto-properties with private setters that raise
            // no notification, so these explicit calls are what update the view.
            NotifyOfPropertyChange(() => ProgressVisibility);
            NotifyOfPropertyChange(()=>Progress);
        }


        void connection_DiscoveryCompleted(object sender, DiscoveryCompleteEventArgs e)
        {
            if (e.Error == DiscoveryError.None)
            {
                // A device counts as already listed only when firmware version and serial number
                // both match; a null Device matches no item.
                var vm = Items.FirstOrDefault(x => 
                        {
                            if (e.Device != null)
                            {
                                if (x.FirmVersion == e.Device.FirmVersion &&
                                    x.SerialNumber == e.Device.SerialNumber)
                                    return true;
                            }
                            return false;
                        });
                if (vm == null)
                {
                    // The factory builds the view model elsewhere and hands it back through the
                    // callback below, so a new device appears only once the factory calls it.
                    DeviceFactoryRequest request =
                      new DeviceFactoryRequest()
                      {
                          Command = DeviceFactoryAvailableCommand.FactorizeViewModel
                      };
                    request.Parameters.Add(DeviceFactoryAvailableParameters.Device, e.Device);
                    request.Parameters.Add(DeviceFactoryAvailableParameters.FactorizedCallback,
                      (Action<object>)((x) => FactorizedViewModelHelper(x)));

                    m_eventAggregator.Publish(request);
                }
                else
                {
                    // An existing view model is kept and its model is initialized only if it has
                    // not been already.
                    if (!vm.GetModel().IsInitialized)
                        vm.GetModel().Initialize();
                }
            }
            else if (e.Error == DiscoveryError.AlreadyExist)
            {
                // Devices already present are matched by ID and set to Online through the model's
                // ChangeStatus.
                var vm = Items.FirstOrDefault(x => x.ID == e.Id);

                if (vm != null)
                {
                    var status = vm.Status;
                    status.State = DeviceLinkState.Online;
                    vm.GetModel().ChangeStatus(status);
                }

            }
            else if (e.Error == DiscoveryError.DeviceIdChanged)
            {
                var vm = Items.FirstOrDefault(x => x.ID == e.Id);

                if (vm != null)
                {
                    vm.ID = e.Id;
                    vm.GetModel().Initialize();
                }

                MessageBox.Show(string.Format("ID Changed for device\n"+
                    " ID :{0}\n"+
                    "NAME :{1}\n"+
                    "FirmwareVersion :{2}\n"+
                    "SerialNumber :{3}\n",e.Device.ID,
                                e.Device.Name,e.Device.FirmVersion,
                                e.Device.SerialNumber),
                                "K-framework", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Runs discovery synchronously and yields no results, so the instrument's result sequence
        /// ends at once while results arrive later through DiscoveryCompleted.
        /// </summary>
        IEnumerable<IResult> DiscoveryCoroutine()
        {
            Discovery();
            yield break;
        }

        public void Discovery()
        {
            foreach (var connection in m_connections)
            {
                connection.Discovery();
            }
        }

        /// <summary>
        /// Anything that is not a GenericDeviceViewModel is ignored. ActivateItem adds the view
        /// model to Items if missing and makes it active, after its model is initialized.
        /// </summary>
        private void FactorizedViewModelHelper(object factorizedViewModel)
        {
            var viewModel = factorizedViewModel as GenericDeviceViewModel;
            if (viewModel != null)
            {
                viewModel.GetModel().Initialize();
                this.ActivateItem(viewModel);
                var aliveCheck = viewModel as ISupportAliveCheck;
                // The alive check is started on the UI thread.
                if (aliveCheck != null)
                    Execute.OnUIThread(aliveCheck.StartCheck);
            }
        }

        /// <summary>
        /// Only GetOnlineDevices is answered; the callback receives the live Items collection, not
        /// a snapshot. Other commands are ignored.
        /// </summary>
        void IHandle<NetworkBrowserRequest>.Handle(NetworkBrowserRequest message)
        {
            if (message.Command == NetworkBrowserCommands.GetOnlineDevices)
            {
                var action =
                    message.Parameters[NetworkBrowserParameters.Callback]
                    as Action<IEnumerable<GenericDeviceViewModel>>;
                action(Items);
            }
        }

        /// <summary>
        /// ConnectionResponse messages are received but nothing is done with them.
        /// </summary>
        void IHandle<ConnectionResponse>.Handle(ConnectionResponse message)
        {

        }

        public StandardInstrument DiscoveryInstrument { get; private set; }
    
        public double Progress { get; private set; }

        public bool ProgressVisibility { get; private set; }

        public ICommand CloseCommand
        {
            get
            {
                // The command is created on first access and reused; it can always execute and
                // only hides the pane.
                return _closeCommand ?? (_closeCommand = new RelayCommand(
                    p => IsVisible = false,
                    p => true));
            }
        }
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
                NotifyOfPropertyChange(() => IsVisible);
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        /// <summary>
        /// Starts a Move drag of the default view's current item, which may differ from the element
        /// under the mouse. A position below zero means there is no current item, so nothing
        /// happens.
        /// </summary>
        public void PreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(Items);
            if (view.CurrentPosition < 0 )
                return;
            var fe = e.OriginalSource as FrameworkElement;
            if (fe != null)
            {
                var collectionItem = (GenericDeviceViewModel)view.CurrentItem;

                DragDrop.DoDragDrop(fe, collectionItem, DragDropEffects.Move);
                // Marking the event handled keeps the mouse-down from being processed further once
                // the drag has begun.
                e.Handled = true;
            }
        }

        public void AddAll()
        {
            SpeakerDeckRequest request = new SpeakerDeckRequest();
            request.Command = SpeakerDeckAvailableCommand.AddDevices;
            // The Items collection itself is passed as the device list.
            request.Parameters.Add(SpeakerDeckAvailableParameters.Devices, this.Items);
            m_eventAggregator.Publish(request);
        }

        public void RemoveAll()
        {
            SpeakerDeckRequest request = new SpeakerDeckRequest();
            request.Command = SpeakerDeckAvailableCommand.RemoveDevices;
            request.Parameters.Add(SpeakerDeckAvailableParameters.Devices, this.Items);
            m_eventAggregator.Publish(request);
            // Items is cleared only after the remove request has been published with that same
            // collection.
            base.Items.Clear();
        }
    }
}
