/*
 * Lists the MEF-imported shells for the user to choose from. Choosing one opens it as a window and
 * closes the current shell. When exactly one shell is available, that choice is made automatically
 * during activation.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Plugins;
using Core.Framework.Services;

namespace Core.Modules.Selector.ViewModels
{
    [Export(typeof(SelectorViewModel))]
    public class SelectorViewModel : Screen
    {
        /// <summary>
        /// Filled by MEF with every exported IMenagedShell. OnActivate reads its count, so
        /// composition must finish before activation.
        /// </summary>
        [ImportMany]
        BindableCollection<IMenagedShell> _shells;
        [Import]
        IWindowManager winManager;
        [Import]
        IShellManager _shell;
        private string _textCheckBox;
        public SelectorViewModel()
        {
            
        }

        public BindableCollection<IMenagedShell> Shells
        {
            get { return _shells; }
            set { _shells = value; NotifyOfPropertyChange(() => Shells); }
        }

        public string TextCheckBox
        {
            get { return _textCheckBox; }
            set { _textCheckBox = value; NotifyOfPropertyChange(() => TextCheckBox); }
        }

       
        public void SelectMode(object datacontext)
        {
            winManager.ShowWindow(datacontext);
            _shell.Close();
        }

        /// <summary>
        /// With exactly one shell, the selector opens it at once and skips its own activation. Zero
        /// or several shells fall through to normal activation.
        /// </summary>
        protected override void OnActivate()
        {
            if (_shells.Count == 1)
                SelectMode(_shells[0]);
            else
                base.OnActivate();
        }

        protected override void OnViewAttached(object view, object context)
        {
         
            base.OnViewAttached(view, context);
        }
      
    }
}
