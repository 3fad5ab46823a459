/*
 * Builds the shared Available Models tool, a conductor whose items are named presenters: one per
 * device family plus one called Groups. When a view attaches, it creates an instance of each model
 * type the device plugins export. For each instance it asks a factory for a view model by
 * publishing a request on the event aggregator, then files the result under its family. It also
 * adds one instance of each exported group type to Groups. Dragging from the list hands out fresh
 * instances, and AvailableModelsRequest messages get new instances back through a callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services.Events;
using Core.Framework.Services;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Core.Framework.Plugins;
using System.Windows.Data;
using System.Collections;
using System.Windows.Controls;
using Core.Framework.Services.Device;
using System.Windows;
using System.Windows.Input;
using Core.Framework.Menus;
using MelviLix.Models.ViewModels;

namespace MelviLix.Models.ViewModels
{
    [Export(typeof(ModelsViewModel))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    class ModelsViewModel : Conductor<IFacmilyPresenter>.Collection.OneActive, IHandle<AvailableModelsRequest>, ITool
    {
        private ICommand _closeCommand;
        private bool _isVisible;
        IEventAggregator m_eventAggregator;

        /// <summary>
        /// Filled once from the imported plugins. View setup and request handling both walk it in
        /// plugin order.
        /// </summary>
        List<IDevicePlugin> m_DevicePlugins;

        public PaneLocation PreferredLocation { get { return PaneLocation.Center; } }

        [ImportingConstructor]
        public ModelsViewModel(IEventAggregator Event, [ImportMany]IEnumerable<IDevicePlugin> devicePlugins)
        {
            m_eventAggregator = Event;
            this.DisplayName = "Available Models";

            m_DevicePlugins = new List<IDevicePlugin>(devicePlugins);

            // Subscribing is what routes AvailableModelsRequest messages to Handle.
            m_eventAggregator.Subscribe(this);

            IsVisible = true;
        }

        [ImportMany]
        BindableCollection<IDevice> _devices;

        



        /// <summary>
        /// Families are matched by presenter name, and group entries by exact type, before anything
        /// new is created.
        /// </summary>
        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);

            foreach (var x in m_DevicePlugins)
            {
                foreach (var y in x.ExportedModels)
                {

                    IDevice dev = Activator.CreateInstance(y.Value) as IDevice;

                    GenericDeviceViewModel vm = null;

                    var p = new DeviceFactoryRequest();
                    p.Command = DeviceFactoryAvailableCommand.FactorizeViewModel;
                    p.Parameters.Add(DeviceFactoryAvailableParameters.Device, dev);
                    p.Parameters.Add(DeviceFactoryAvailableParameters.FactorizedCallback, new Action<object>(s => vm = s as GenericDeviceViewModel));


                    m_eventAggregator.Publish(p);


                    // vm is set only if a factory handler called back before Publish returned.
                    // Without that, this model gets no entry in the list.
                    if (vm != null)
                    {
                        // The as cast also gives null when a presenter with this name holds
                        // another element type, such as the object-typed Groups presenter, and a
                        // new family presenter is then made. Example: two models of family Sensors
                        // give one presenter with two entries.
                        FamilyPresenterViewModels<GenericDeviceViewModel> FamilyViewModels = (from w in Items where w.Name == dev.Family select w).FirstOrDefault() as FamilyPresenterViewModels<GenericDeviceViewModel>;

                        if (FamilyViewModels != null)
                            FamilyViewModels.Etities.Add(vm);
                        else
                        {
                            FamilyPresenterViewModels<GenericDeviceViewModel> viewModels = new FamilyPresenterViewModels<GenericDeviceViewModel>(dev.Family);
                            viewModels.Etities.Add(vm);
                            // Activating adds the presenter to Items and makes it the active one.
                            this.ActivateItem(viewModels);

                        }


                        // Closing and then reactivating Groups removes it from Items and adds it
                        // back at the end, so it stays after the family just created.
                        IFacmilyPresenter xx = this.Items.FirstOrDefault(xv => xv.Name == "Groups");
                        this.DeactivateItem(xx, true);
                        this.ActivateItem(xx);
                    }




                }

                foreach (var g in x.ExportedGroups)
                {

                    var category = Items.FirstOrDefault(w => w.Name == "Groups");

                    if (category != null)
                    {
                        bool isPresent = false;

                        // Exact runtime types are compared, so a subclass counts as a different
                        // group. Two plugins exporting the same group type yield one instance.
                        foreach (var DeviceinCat in category.Etities)

                            if (DeviceinCat.GetType() == g.Value)
                                isPresent = true;


                        if(!isPresent)
                        {
                            // Activator.CreateInstance(Type) needs a public parameterless
                            // constructor here and in the other calls in this class.
                            var Devicefg = Activator.CreateInstance(g.Value);
                            category.Etities.Add(Devicefg);
                        }
                    }

                    else
                    {
                        var viewModels = new FamilyPresenterViewModels<object>("Groups");
                        var Devicefg = Activator.CreateInstance(g.Value);
                        viewModels.Etities.Add(Devicefg);
                        this.ActivateItem(viewModels);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the dragged entry from the current positions of two default collection views: one
        /// over Items and one over the selected presenter's list. A position below zero means
        /// nothing is current, and no drag starts.
        /// </summary>
        public void PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var p = CollectionViewSource.GetDefaultView(Items);

            if (p.CurrentPosition < 0)
                return;

            var x = CollectionViewSource.GetDefaultView(Items[p.CurrentPosition].Etities);
            if (x.CurrentPosition < 0)
                return;



            var myText = e.OriginalSource as FrameworkElement;
            if (myText != null)
            {


                // A device entry is dragged as a new view model of the same type, bound to a new
                // initialized model of the current model's type, so the listed entry itself is
                // never handed out.
                if (Items[p.CurrentPosition].Etities[x.CurrentPosition] is GenericDeviceViewModel)
                {

                    var dd = Activator.CreateInstance(Items[p.CurrentPosition].Etities[x.CurrentPosition].GetType()) as GenericDeviceViewModel;
                    var ddd = Activator.CreateInstance(((Items[p.CurrentPosition].Etities[x.CurrentPosition] as GenericDeviceViewModel).GetModel().GetType())) as IDevice;

                    dd.SetModel(ddd);
                    ddd.Initialize();

                    
                    // DoDragDrop blocks until the drop ends. Marking the event handled then stops
                    // its further routing.
                    DragDrop.DoDragDrop(myText, dd, DragDropEffects.Move);
                    
                    

                    e.Handled = true;
                }
                else
                {

                    // Other entries are dragged as a fresh instance of their own type.
                    var ddd = Activator.CreateInstance(Items[p.CurrentPosition].Etities[x.CurrentPosition].GetType());

                    DragDrop.DoDragDrop(myText, ddd, DragDropEffects.Move);



                    e.Handled = true;
                }

            }

        }

        /// <summary>
        /// Both parameters are read before the command is checked, so every request must carry
        /// them. The type must be a boxed Int32 for the unboxing cast. Each plugin entry whose key
        /// converts to that integer produces one callback, so a request may get several replies or
        /// none.
        /// </summary>
        public void Handle(AvailableModelsRequest message)
        {
            Action<object> Callback = (Action<object>)message.Parameters[AvailableModelsParameters.Callback];
            Int32 type = (Int32)message.Parameters[AvailableModelsParameters.DeviceType];

            if (message.Command == AvailableModelsCommands.GetDeviceVmIstance)
            {
                foreach (var x in m_DevicePlugins)
                {
                    foreach (var y in x.ExportedModels)
                    {
                        if ((int)y.Key == type)
                        {




                            IDevice dev = Activator.CreateInstance(y.Value) as IDevice;

                            GenericDeviceViewModel vm = null;

                            var p = new DeviceFactoryRequest();
                            p.Command = DeviceFactoryAvailableCommand.FactorizeViewModel;
                            p.Parameters.Add(DeviceFactoryAvailableParameters.Device, dev);
                            p.Parameters.Add(DeviceFactoryAvailableParameters.FactorizedCallback, new Action<object>(s => vm = s as GenericDeviceViewModel));



                            m_eventAggregator.Publish(p);



                            // The factory may not reply during Publish. If it did not, vm is null
                            // here and the model is skipped.
                            if (vm == null)
                                continue;

                            // The model is initialized before the caller receives the view model.
                            vm.GetModel().Initialize();

                            Callback.Invoke(vm);

                        }
                    }
                }
            }

            else if (message.Command == AvailableModelsCommands.GetGroupIstance)
            {
                
                foreach (var x in m_DevicePlugins)
                {
                    foreach (var y in x.ExportedGroups)
                    {
                        if ((int)y.Key == type)
                        {
                            // The callback receives null when the created object is not an
                            // IEntityGroup.
                            IEntityGroup obj = Activator.CreateInstance(y.Value) as IEntityGroup;


                            Callback.Invoke(obj);

                        }
                    }
                }

            }
        }




        public ICommand CloseCommand
        {
            // Created on first read. It can always execute, and it only hides the tool.
            get { return _closeCommand ?? (_closeCommand = new RelayCommand(p => this.IsVisible = false, p => true)); }
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                // Notifies on every assignment, even when the value is unchanged.
                _isVisible = value;
                NotifyOfPropertyChange(() => IsVisible);
            }
        }
    }
}
