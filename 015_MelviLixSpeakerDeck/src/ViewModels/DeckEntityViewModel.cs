/*
 * Wraps a content object of type T with the state a deck canvas needs: position, size, z-order,
 * selection, an identity and a group parent. The position, size, z-order and selection setters
 * raise change notifications so bound views refresh. A left-button press updates the shared
 * SelectionService according to Ctrl/Shift and then activates this entity in the
 * SpeakersDeckViewModel. Closing also tidies up the content: shell documents managing the same
 * device view model are closed, and grouped content is closed too. The lifecycle overrides only
 * defer to the Caliburn.Micro base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using System.Windows;
using System.Windows.Input;
using Core.Framework;
using Core.Framework.Services;
using Core.Framework.Services.UI;

namespace MelviLix.SpeakerDeck.ViewModels
{
    /// <summary>
    /// Deck Entity View Model
    /// </summary>
    public class DeckEntityViewModel<T> : Screen, IDeckEntity<T>, ISelectable, IGroupable where T : class
    {
        #region private members

        private double m_X;
        private double m_Y;
        private int m_ZIndex;
        private T m_Content;
        private bool m_IsSelected;
        private double m_Height;
        private double m_Width;
        private Guid m_Id;
        /// <summary>
        /// Stays Guid.Empty, the default, until a caller assigns a parent.
        /// </summary>
        private Guid m_ParentID;
        private bool m_IsGroup;
        #endregion

        #region public properties
        /// <summary>
        /// Canvas X position
        /// </summary>
        public double X
        {
            get
            {
                return m_X;
            }
            set
            {
                m_X = value;
                // The lambda names the X property, so PropertyChanged carries "X" and bindings to
                // it update.
                NotifyOfPropertyChange(() => X);
            }
        }
        /// <summary>
        /// Canvas Y position
        /// </summary>
        public double Y
        {
            get
            {
                return m_Y;
            }
            set
            {
                m_Y = value;
                NotifyOfPropertyChange(() => Y);
            }
        }

        /// <summary>
        /// Canvas ZIndex position
        /// </summary>
        public int ZIndex
        {
            get
            {
                return m_ZIndex;
            }
            set
            {
                m_ZIndex = value;
                NotifyOfPropertyChange(() => ZIndex);
            }
        }

        /// <summary>
        /// Content or ViewModel
        /// </summary>
        public T Content
        {
            get
            {
                // There is no setter; the content is fixed by the constructor for the life of this
                // wrapper.
                return m_Content;
            }
        }

        /// <summary>
        /// ctor
        /// </summary>
        public DeckEntityViewModel(T content)
        {
            m_Content = content;
            // Every wrapper gets a new Guid, so two wrappers around the same content still have
            // different IDs.
            ID = Guid.NewGuid();
        }
        #endregion

        #region IDeckEntity implementation

        /// <summary>
        /// Gives callers that only know the non-generic IDeckEntity the same content object, typed
        /// as object.
        /// </summary>
        object IDeckEntity.Content
        {
            get { return m_Content; }
        }
        /// <summary>
        /// Get called before activate
        /// </summary>
        protected override void OnInitialize()
        {
            // This and the following lifecycle overrides add nothing beyond the base behaviour.
            base.OnInitialize();
        }
        /// <summary>
        /// Get called when activated
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
        }
        /// <summary>
        /// Get called when a view is attached
        /// </summary>
        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);
        }
        /// <summary>
        /// Get called after the view has been loaed
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
        }

        /// <summary>
        /// Called from container by X button
        /// </summary>
        public override void TryClose()
        {
            // The base close runs first, and the content cleanup below follows it in every call.
            base.TryClose();

            // The "as" casts give null for other content types, so each branch runs only for
            // matching content; content matching both types gets both cleanups.
            GenericDeviceViewModel deviceVm = Content as GenericDeviceViewModel;

            if (deviceVm != null)
            {
                RemoveDeckEntityUIHelper(deviceVm);
            }

            IEntityGroup Group = Content as IEntityGroup;

            if (Group != null)
            {
                ((Screen)Group).TryClose();
            }
            
        }

        #endregion

        #region ISelectable/ IGroupable implementation
        /// <summary>
        /// Has the UI been Selected
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return m_IsSelected;
            }
            set
            {
                m_IsSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }
        /// <summary>
        /// Unique Id
        /// </summary>
        public Guid ID
        {
            get
            {
                return m_Id;
            }
            // Unlike the position and size setters, ID, ParentID and IsGroup raise no change
            // notification.
            set
            {
                m_Id = value;
            }
        }
        /// <summary>
        /// Parent Unique Id
        /// </summary>
        public Guid ParentID
        {
            get
            {
                return m_ParentID;
            }
            set
            {
                m_ParentID = value;
            }
        }
        /// <summary>
        /// Is the UI a group
        /// </summary>
        public bool IsGroup
        {
            get
            {
                return m_IsGroup;
            }
            set
            {
                m_IsGroup = value;
            }
        }
        /// <summary>
        /// Mouse left button down event
        /// </summary>
        public void PreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The service is resolved from the IoC container on each press; if it is null,
            // selection is left alone but activation below still happens.
            SelectionService selection = Caliburn.Micro.IoC.Get<SelectionService>();

            if (selection != null)
            { 
               //ctrl/shift manipulating the multple item selection logic
                if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0)
                {
                    if (IsSelected)
                        selection.RemoveFromSelection(this);
                    else
                        selection.AddToSelection(this);
                }
                else if (!IsSelected)
                {
                    selection.SelectItem(this);
                }
           }
            
            // Activation happens on every press, whatever the modifiers.
            SpeakersDeckViewModel root = Caliburn.Micro.IoC.Get<SpeakersDeckViewModel>();
            root.ActivateItem(this);
            
            // Leaving the preview event unhandled lets routing continue, so the bubbling
            // MouseLeftButtonDown and other handlers still see the press.
            e.Handled = false;

        }
        #endregion

        #region public properties

        /// <summary>
        /// UI Height
        /// </summary>
        public double Height
        {
            get
            {
                return m_Height;
            }
            set
            {
                m_Height = value;
                NotifyOfPropertyChange(() => Height);
            }
        }
        /// <summary>
        /// UI Width
        /// </summary>
        public double Width
        {
            get
            {
                return m_Width;
            }
            set
            {
                m_Width = value;
                NotifyOfPropertyChange(() => Width);
            }
        }

        #endregion
        #region private functions
        /// <summary>
        /// Called when deactivating.
        /// </summary>
        /// <param name="close">Inidicates whether this instance will be closed.</param>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
        }
        /// <summary>
        /// Helper - Remove UI if a devices has been removed from the Collection
        /// </summary>
        private void RemoveDeckEntityUIHelper(GenericDeviceViewModel deviceVm)
        {
            // Iterates a copy of the shell's documents, so closing one during the loop doesn't
            // alter the sequence being enumerated.
            List<IScreen> Documents = new List<IScreen>(IoC.Get<IShell>().GetDocuments());
            foreach (IScreen document in Documents)
            {            IManagedUI managedUI = document as IManagedUI;

                // Documents that don't implement IManagedUI are skipped.
                if (managedUI != null)
                {
                    object vm = managedUI.GetManageableViewModel();

                    if (vm != null)
                    {
                       // The loop never breaks, so every document whose managed view model equals
                       // the device is closed, not only the first.
                       if (vm.Equals(deviceVm))
                           ((IClose)(IDocument)managedUI).TryClose();                   
                    }
                }
            }
            
        }
        #endregion
    }
}
