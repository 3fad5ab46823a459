/*
 * View model for the main window: a conductor whose items are the open documents, with a separate
 * tool collection and the imported menu, status bar and instrument bar exposed for binding. When
 * its view loads it initializes every imported module, then adds Settings and Exit entries to the
 * first top-level menu. The Settings entry shows the imported settings screen as a modal dialog
 * through a coroutine result. Deactivating the shell raises Closing before the base deactivation
 * runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Xceed.Wpf.AvalonDock.Layout;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Menus;
using Core.Framework.Plugins;
using Core.Framework.Services;
using Core.Framework.Services.Settings;
using Core.Framework.Instruments;
using System.Reflection;
using Melvilix.Settings.ViewModels;
using Melvilix.Settings.Result;

namespace Melvilix.Shell.ViewModels
{
    [Export(typeof(IShell))]
    [Export(typeof(IMenagedShell))]
    public class ShellViewModel : Conductor<IScreen>.Collection.OneActive, IShell
    {
        private string _title = "[Default Title]";


        [ImportMany(typeof(IModule))]
        private IEnumerable<IModule> _modules;

        /// <summary>
        /// Tools are kept apart from the document Items, so conductor activation and closing do not
        /// act on them.
        /// </summary>
        private readonly BindableCollection<ITool> _tools;
        private ImageSource _icon;



        [Import]
        private IResourceManager _resource;
        [Import]
        private IWindowManager _wManager;



        [Import]
        private IMenu _mainMenu;
        [Import]
        private IStatusBar _statusBar;
        [Import]
        private IInstrumentBar _instruments;

        /// <summary>
        /// Settings screen supplied by MEF and shown as a dialog from the Settings menu item.
        /// </summary>
        [Import]
        private SettingsViewModel Settings { get; set; }





        public BindableCollection<ITool> Tools
        {
            get { return _tools; }
        }
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }

        public ImageSource Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                NotifyOfPropertyChange(() => Icon);
            }
        }
        public IMenu MainMenu { get { return _mainMenu; } }
        public IStatusBar StatusBar { get { return _statusBar; } }
        public IInstrumentBar Instruments { get { return _instruments; } }






        public ShellViewModel()
        {
            Title = "FrogIs Controller " + Assembly.GetExecutingAssembly().GetName().Version;

            _tools = new BindableCollection<ITool>();
        }

        protected override void OnViewLoaded(object view)
        {
            // Modules are initialized on each view load, before the Settings and Exit entries
            // below are added.
            foreach (var module in _modules)
            {
                module.Initialize();
            }

            // Requires the main menu to already hold a top-level entry at index 0.
            MainMenu[0].Add(new MenuItem("_Settings", OpenSettings),
                            MenuItemBase.Separator,
                            new MenuItem("E_xit", Exit));
            
            StatusBar.Message = "Ready";

            base.OnViewLoaded(view);
        }





        #region IShell Members

        /// <summary>
        /// A tool that is already in the collection is only made visible again, so showing it twice
        /// does not add it twice.
        /// </summary>
        public void ShowTool(ITool model)
        {
            if (Tools.Contains(model))
                model.IsVisible = true;
            else
                Tools.Add(model);
        }

        public void OpenDocument(IDocument model)
        {
            ActivateItem(model);
        }
        public void CloseDocument(IDocument document)
        {
            // Passing true closes the document rather than only deactivating it, so the conductor
            // removes it from Items.
            DeactivateItem(document, true);
        }
        public void ActivateDocument(IDocument document)
        {
            ActivateItem(document);
        }

        public void Close()
        {
            Application.Current.MainWindow.Close();
        }


        /// <summary>
        /// Coroutine for the Settings menu item: Caliburn executes the yielded result, which shows
        /// the dialog and then reports completion.
        /// </summary>
        IEnumerable<IResult> OpenSettings()
        {
            yield return OpenSettingsResult.OpenSetting(openSettig);
        }
        
        /// <summary>
        /// ShowDialog is modal, so the result's completion is reported only after the settings
        /// window closes.
        /// </summary>
        private void openSettig()
        {
            _wManager.ShowDialog(this.Settings);
        }


        public void AddSetting(ISetting setting)
        {
            this.Settings.Add(setting);
        }

        /// <summary>
        /// Returns the live document collection itself; the lock is held only while the reference
        /// is read.
        /// </summary>
        public IObservableCollection<IScreen> GetDocuments()
        {
            lock (this.Items)
                return this.Items;
        }


        /// <summary>
        /// Coroutine for the Exit menu item: it closes the main window and yields no results, so it
        /// completes at once.
        /// </summary>
        IEnumerable<IResult> Exit()
        {
            Close();

            yield break;
        }
        #endregion

        public override void DeactivateItem(IScreen item, bool close)
        {
            base.DeactivateItem(item, close);

        }

        #region implementazione IShell


        /// <summary>
        /// Explicit IShell member that exposes the conductor's currently active document.
        /// </summary>
        IScreen IShell.ActiveItem
        {
            get
            {
                return base.ActiveItem;
            }
        }

        #endregion


        #region implementazione IMenagedShell

        public event EventHandler Closing;

        /// <summary>
        /// Closing is raised before the base deactivation, and any exception from the handlers or
        /// the base call is caught here and not rethrown.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            try
            {
                OnClosing();
                base.OnDeactivate(close);
            }
            catch (System.Exception ex)
            {
                ex.ToString();
            }
        }

        protected void OnClosing()
        {
            EventHandler handler = Closing;
            if (handler != null)
            {
                // Handlers receive a null sender, not the shell instance.
                handler(null, EventArgs.Empty);
            }
        }


        #endregion





    }
}
