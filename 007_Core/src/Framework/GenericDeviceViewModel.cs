/*
 * Presents one IDevice to the UI as a Caliburn.Micro screen. SetModel stores the device,
 * subscribes to its status, name and initialization-progress events, and fills UICollection with
 * the UI entries the current user may see. The event handlers turn device changes into
 * property-change notifications. Open publishes a factory request on the event aggregator, and the
 * factory answers through one of two callbacks. Those callbacks either reuse an already open
 * document for the same entry or bind the new UI to this view model and activate it.
 */
using System;
using System.Linq;
using Core.Framework.Services;
using System.Windows;
using Caliburn.Micro;
using Core.Framework.Services.Events;
using Core.Framework.Services.Device;
using Xceed.Wpf.Toolkit;
using Core.Framework.Services.UI;

namespace Core.Framework
{
    public class GenericDeviceViewModel : Screen
    {
        /// <summary>
        /// Null until SetModel runs; every device-backed property below reads through it, so none
        /// of them may be read before a device is set.
        /// </summary>
        protected IDevice m_device;
        private double initProg;
        private bool initProVis;
        private BindableCollection<UIEntityInfoViewModel> uiEntityCollection;


        #region Properties
        /// <summary>
        /// Virtual so a derived view model can show fixed text instead of the device name.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return m_device.Name;
            }
            set
            {
                if (m_device.Name != value)
                {
                    m_device.Name = value;
                    NotifyOfPropertyChange(() => this.Name);
                }
            }
        }

        public int ID
        {
            get
            {
                return m_device.ID;
            }
            set
            {
                if (m_device.ID != value)
                {
                    m_device.ID = value;
                    NotifyOfPropertyChange(() => this.ID);
                }
            }
        }

        public DeviceStatus Status
        {
            get
            {
                return m_device.Status;
            }
        }

        public string Family
        {
            get
            {
                return m_device.Family;
            }
        }

        public string SerialNumber
        {
            get
            {
                return m_device.SerialNumber;
            }
        }

        public Version FirmVersion
        {
            get
            {
                return m_device.FirmVersion;
            }
        }

        public string ConnectionType
        {
            get
            {
                return m_device.ConnectionType;
            }
        }

        public string Model
        {
            get
            {
                return m_device.Model;
            }
        }

        public bool Initialized
        {
            get
            {
                return m_device.IsInitialized;
            }
        }

        public int Type
        {
            get
            {
                return m_device.Type;
            }
        }

        /// <summary>
        /// Built from the other properties on each read, one field per line; no change notification
        /// is raised for it.
        /// </summary>
        public string Info
        {
            get
            {
                return string.Format(" Name {0}\n ID {1}\n SN {2}\n Model {3}", Name, ID, SerialNumber, Model);
                
            }
        }

        /// <summary>
        /// Changed only by the device's initialization-progress handler; the private setter does
        /// not notify, so the handler raises the notifications itself.
        /// </summary>
        public double InitializationProgress
        {
            get { return this.initProg; }
            private set { this.initProg = value; }
        }

        public Boolean InitializationProgressVisibility
        {
            get { return this.initProVis; }
            private set { this.initProVis = value; }
        }

        public BindableCollection<UIEntityInfoViewModel> UICollection
        {
            get { return this.uiEntityCollection; }
            private set { this.uiEntityCollection = value; }
        }
        #endregion

        /// <summary>
        /// Leaves m_device null, so SetModel must follow before any device-backed property is read.
        /// </summary>
        public GenericDeviceViewModel()
        {
            UICollection = new BindableCollection<UIEntityInfoViewModel>();
        }
        /// <summary>
        /// SetModel assigns m_device, hooks the device events and loads the UI entities.
        /// </summary>
        public GenericDeviceViewModel(IDevice Device)
        {
            UICollection = new BindableCollection<UIEntityInfoViewModel>();
            SetModel(Device);
        }

        /// <summary>
        /// Shows the progress indicator only while the reported value is above zero: 0.4 shows it
        /// and 0 hides it. Both bound properties are then notified.
        /// </summary>
        private void m_device_InitializationProgress(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue > 0)
                InitializationProgressVisibility = true;
            else
                InitializationProgressVisibility = false;

            InitializationProgress = e.NewValue;

            NotifyOfPropertyChange(() => InitializationProgressVisibility);
            NotifyOfPropertyChange(() => InitializationProgress);
        }

        protected virtual void device_NameChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            NotifyOfPropertyChange(() => this.Name);
        }


        protected virtual void device_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            NotifyOfPropertyChange(() => this.Status);
        }

       
        #region IGenericDevice Members

        public IDevice GetModel()
        {
            return this.m_device;
        }

        /// <summary>
        /// Only the first device is taken; later calls, even with a different device, are ignored,
        /// so the handlers are subscribed once.
        /// </summary>
        public virtual void SetModel(IDevice device)
        {
            if (this.m_device == null)
            {
                this.m_device = device;

                m_device.StatusChanged += new System.EventHandler<StatusChangedEventArgs>(device_StatusChanged);
                m_device.NameChanged += new System.EventHandler<RoutedPropertyChangedEventArgs<string>>(device_NameChanged);
                m_device.InitializationProgress += new System.EventHandler<RoutedPropertyChangedEventArgs<double>>(m_device_InitializationProgress);

                LoadUIEntities();
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch. Entries with Guid -1 are skipped. User entries are
        /// always listed, Root entries only when the current user is Root, and any other privilege
        /// is left out.
        /// </summary>
        protected virtual void LoadUIEntities()
        {
            this.UICollection.Clear();
            this.m_device.UIEntities.ForEach(x =>
                {
                    if (x.Guid != -1)
                    {
                        if (x.Privilege == Core.Modules.UserPrivileges.Privileges.User)
                            UICollection.Add(new UIEntityInfoViewModel(x));
                        else if (x.Privilege == Core.Modules.UserPrivileges.Privileges.Root && Core.Modules.UserPrivileges.User.Privilege == Core.Modules.UserPrivileges.Privileges.Root)
                            UICollection.Add(new UIEntityInfoViewModel(x));
                    }

                });
        }

        /// <summary>
        /// Opens nothing itself: the request goes out on the event aggregator, and whichever
        /// handler builds the UI reports back through the success or error callback placed in its
        /// parameters.
        /// </summary>
        public void Open(object dataContext, EventArgs arg)
        {
            IEventAggregator ea = IoC.Get<IEventAggregator>();

            UIFactoryRequest request = new UIFactoryRequest();
            request.Command = UIFactoryAvailableCommand.FactorizeUI;
            request.Parameters.Add(UIFactoryAvailableParameters.UIEntityInfo, dataContext);
            request.Parameters.Add(UIFactoryAvailableParameters.FactorizedCallback, new Action<IManagedUI>(x => { UIFactorizedCallback(x); }));
            request.Parameters.Add(UIFactoryAvailableParameters.ErrorCallback, new Action<IUIEntityInfo>(x => { UIFactoryErrorCallback(x); }));

            ea.Publish(request);
        }

        /// <summary>
        /// Looks for an open document already managed by this same view model with the same UIGuid,
        /// so clicking an entry twice brings the existing panel forward instead of opening a second
        /// copy.
        /// </summary>
        private void UIFactorizedCallback(IManagedUI ui)
        {
            IShell shell = IoC.Get<IShell>();
            IManagedUI findUI = shell.GetDocuments().OfType<IManagedUI>().FirstOrDefault(x =>
                {
                    GenericDeviceViewModel model = x.GetManageableViewModel() as GenericDeviceViewModel;
                    if (model != null)
                    {
                        if (model.Equals(this) && x.UIGuid == ui.UIGuid)
                            return true;
                    }
                    return false;
                });

            if (findUI != null)
                shell.ActivateDocument(findUI as IDocument);
            else
            {
                // Binding the new UI to this view model before activation is what lets the search
                // above find it next time.
                ui.SetManageableViewModel(this);
                shell.ActivateDocument(ui as IDocument);
            }

        }

        /// <summary>
        /// Every factory failure is reported with the same fixed warning box.
        /// </summary>
        private void UIFactoryErrorCallback(IUIEntityInfo info)
        {
           
            Xceed.Wpf.Toolkit.MessageBox.Show("Error Opening UI",
                            "K-framework",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
        }
        #endregion
    }

}
