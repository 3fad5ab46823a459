/*
 * Backs a canvas-like workspace document that holds deck entities wrapping devices, labels and
 * groups. It exposes layout tools as instruments that the shell shows only while this workspace is
 * active. Entities arrive by drag-and-drop, through SpeakerDeckRequest messages, or by importing a
 * saved workspace, and each is activated through the Caliburn conductor. The selection service is
 * given this conductor's Items collection, so it works on the same entities. Layout coroutines
 * read the current selection, act only on top-level entities (empty ParentID), and move every
 * member returned by GetGroupMembers, while the z-order coroutines renumber ZIndex values. Import
 * clears the workspace and rebuilds it by publishing aggregator requests; their callbacks create
 * devices, load presets and recreate groups.
 */
namespace MelviLix.SpeakerDeck.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Caliburn.Micro;
    using Core.Framework;
    using Core.Framework.Instruments;
    using Core.Framework.Services;
    using Core.Framework.Services.Device;
    using Core.Framework.Services.Events;
    using Core.Framework.Services.Preset;
    using Core.Framework.Utility;
    using Microsoft.Win32;
    using MelviLix.SpeakerDeck.Adorners;
    using MelviLix.SpeakerDeck.Views;

    /// <summary>
    /// Implements a simple workspace.
    /// </summary>
    [Export(typeof(SpeakersDeckViewModel))]
    public class SpeakersDeckViewModel :
                        Conductor<IDeckEntity>.Collection.OneActive,
                        IDocument,
                        IHandle<SpeakerDeckRequest>
    {
        /// <summary>
        ///  Keep track of where the mouse first went down to start dragging.
        /// </summary>
        private Point? m_SelectionStartPoint;

        /// <summary>
        /// Reference to the service that handles all the selection.
        /// </summary>
        private SelectionService m_SelectionService;

        /// <summary>
        /// Field for the Close command (on the menu).
        /// </summary>
        private ICommand _closeCommand;

        /// <summary>
        /// Gets the command instance for Close
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                // The command is created lazily on first read and then reused. Its can-execute
                // result starts false and becomes true only if CanClose invokes the callback
                // before returning; a callback that runs later leaves the command disabled for
                // that query.
                return _closeCommand ??
                        (
                        _closeCommand = new RelayCommand(
                            p => TryClose(),
                            p => { var canClose = false; CanClose(r => canClose = r); return canClose; }));
            }
        }

        /// <summary>
        /// Reference to the shell.
        /// </summary>
        private IShell m_Shell;

        /// <summary>
        /// Reference to the Event aggregator. 
        /// </summary>
        private IEventAggregator m_Aggregator;

        /// <summary>
        /// Gets the instruments.
        /// </summary>
        public BindableCollection<IInstrument> Instruments { get; private set; }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="shell">The shell service.</param>
        /// <param name="eventAggregator">The event aggregator service.</param>
        [ImportingConstructor]
        public SpeakersDeckViewModel(IShell shell, IEventAggregator eventAggregator)
        {
            this.DisplayName = "Workspace";
            this.m_Shell = shell;

            // Awake the seleciton service.
            this.m_SelectionService = IoC.Get<SelectionService>();
            // The conductor's live Items collection is handed over here, so selection calls such
            // as SelectAll, ClearSelection and GetGroupMembers work on the same entities this
            // conductor activates and closes.
            this.m_SelectionService.SetItems(this.Items);

            // Recive all published event on the eventaggregatore
            this.m_Aggregator = eventAggregator;
            // Subscribing registers this instance as an IHandle<SpeakerDeckRequest>, which is how
            // add and remove requests reach the Handle method at the end of the class.
            this.m_Aggregator.Subscribe(this);

            // Initialize the collection of visi available in the workspace
            this.Instruments = new BindableCollection<IInstrument>();

            // Add it to the available instruments.
            var export = new StandardInstrument("Export Workspace", this.ExportDeckCoroutine).WhitGeometry("PRESET_SAVE");
            // Instruments are only collected in this list; OnActivate copies them into the shell
            // and OnDeactivate takes them out again.
            this.Instruments.Add(export);

            var import = new StandardInstrument("Import Workspace", this.ImportDeckCoroutine).WhitGeometry("PRESET_LOAD");
            this.Instruments.Add(import);

            var label = new StandardInstrument("Add Label", this.AddLabelCoroutine)
                                .WhitGeometry("LABEL");
            this.Instruments.Add(label);

            // The same local is reused for each later instrument; each Add stores the current
            // instance before the variable is reassigned.
            var item = new StandardInstrument("BringToFront", this.BringToFrontCoroutine)
                                .WhitGeometry("BringToFront");
            this.Instruments.Add(item);

            item = new StandardInstrument("SendToBack", this.SendToBackCoroutine)
                                .WhitGeometry("SendToBack");
            this.Instruments.Add(item);

            item = new StandardInstrument("AlignTop", this.AlignTopCoroutine)
                                .WhitGeometry("AlignTop");
            this.Instruments.Add(item);

            item = new StandardInstrument("AlignVertical", this.AlignVerticalCentersCoroutine)
                                .WhitGeometry("AlignVerticalCenter");
            this.Instruments.Add(item);

            item = new StandardInstrument("AlignBottom", this.AlignBottomCoroutine)
                                .WhitGeometry("AlignBottom");
            this.Instruments.Add(item);

            item = new StandardInstrument("AlignHorizontal", this.AlignHorizontalCentersCoroutine)
                                .WhitGeometry("AlignHorizontalCenter");
            this.Instruments.Add(item);

            item = new StandardInstrument("Dist Horiz", this.DistributeHorizontalCoroutine)
                                .WhitGeometry("DistributeHorizontal");
            this.Instruments.Add(item);

            item = new StandardInstrument("Dist Vert", this.DistributeVerticalCoroutine)
                                .WhitGeometry("DistributeVertical");
            this.Instruments.Add(item);

            item = new StandardInstrument("SelectAll", this.SelectAllCoroutine)
                                .WhitGeometry("SelectAll");
            this.Instruments.Add(item);

            // Remove closes every selected entity that implements IScreen; entities that are not
            // screens stay on the canvas.
            item = new StandardInstrument("Remove", this.RemoveSelectedCoroutine)
                                .WhitGeometry("TRASH");
            this.Instruments.Add(item);
       }

        /// <summary>
        /// This method is called when an item is dropped into the canvas.
        /// </summary>
        /// <param name="sender">The item dropped.</param>
        /// <param name="e">The drag event argument.</param>
        public void ItemDrop(FrameworkElement sender, DragEventArgs e)
        {
            //Get the drag event data from the dataformat
            string[] formats = e.Data.GetFormats();
            // Only the first format the data object reports is read, so that format decides what
            // payload is added. An empty formats array makes this index throw
            // IndexOutOfRangeException.
            Object o = e.Data.GetData(formats[0]);
            object itemToAdd = o;
            // The drop point is measured relative to the sender element and becomes the entity's X
            // and Y.
            this.AddItemHelper(itemToAdd, e.GetPosition(sender).X, e.GetPosition(sender).Y);
        }

        /// <summary>
        /// Helper method for adding an item.
        /// </summary>
        /// <param name="itemToAdd">Item to add to the collection.</param>
        /// <param name="itemxPos">Item x position.</param>
        /// <param name="itemyPos">Item y position.</param>
        private void AddItemHelper(object itemToAdd, double itemxPos, double itemyPos)
        {
            var deckEntityContent = itemToAdd;
            // Device view models are deduplicated: if an entity already wraps an equal device,
            // that entity is activated again instead of a second wrapper being made. Any other
            // content always gets a new DeckEntityViewModel<object>.
            if (deckEntityContent is GenericDeviceViewModel)
            {
                IDeckEntity item = this.Items.FirstOrDefault(x => x.Content.Equals(deckEntityContent));
                if (item != null)
                {
                    this.ActivateItem(item);
                }
                else
                {
                    var itemToSave = new DeckEntityViewModel<GenericDeviceViewModel>(deckEntityContent as GenericDeviceViewModel);
                    this.ActivateItem(itemToSave);
                }
            }
            else
            {
                this.ActivateItem(new DeckEntityViewModel<object>(deckEntityContent));
            }

            // The entity is looked up again by content equality, so whether the wrapper was reused
            // or newly created, the one found here receives the coordinates. Position is set only
            // after activation.
            var newItemToMove = this.Items.FirstOrDefault(x => x.Content.Equals(deckEntityContent));

            newItemToMove.X = itemxPos;
            newItemToMove.Y = itemyPos;
        }

        /// <summary>
        /// Handles the mouse move event to implement Rubberbanding.
        /// </summary>
        /// <param name="element">Element inside the workspace.</param>
        /// <param name="arg">The mouse event argument.</param>
        public void MouseMove(FrameworkElement element, MouseEventArgs arg, FrameworkElement view)
        {
            // Releasing the left button clears the start point, which ends rubberbanding until the
            // next MouseDown on the deck view.
            if (arg.LeftButton != MouseButtonState.Pressed)
            {
                this.m_SelectionStartPoint = null;
            }

            if (this.m_SelectionStartPoint != null)
            {
                // While a start point exists, each mouse move adds a new RubberbandAdorner to the
                // element's adorner layer. If the element has no adorner layer, nothing is added.
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
                if (layer != null)
                {
                    // The canvas is located by the child name designerCanvas. The adorner receives
                    // that canvas, the start point and the conductor's Items.
                    Canvas designerCanvas = UIHelper.FindChild<Canvas>(element, "designerCanvas");
                    var adorner = new RubberbandAdorner(designerCanvas, this.m_SelectionStartPoint,this.Items);
                    if (adorner != null)
                    {
                        layer.Add(adorner);
                    }
                }
            }

            //Mark as handled so we don't get anything else.
            arg.Handled = true;
        }

        /// <summary>
        /// Keep track of where the mouse went down to start the drag.
        /// </summary>
        /// <param name="element">The workspace element.</param>
        /// <param name="arg">The mouse event argument.</param>
        public void MouseDown(FrameworkElement element, MouseEventArgs arg, FrameworkElement view)
        {

            // Only presses whose view is the SpeakersDeckView start a band. The start point is
            // taken relative to that view, and the selection is cleared so the band begins a fresh
            // selection.
            if (view is SpeakersDeckView)
            {
                this.m_SelectionStartPoint = arg.GetPosition(view);
                this.m_SelectionService.ClearSelection();
            }
        }

        /// <summary>
        ///  Called when the workspace is activaed.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            // Add instrumet of the current workspace in run panel
            foreach (var instrument in this.Instruments)
            {
                // Each workspace instrument is added to the shell's shared collection while this
                // document is active.
                this.m_Shell.Instruments.Add(instrument);
            }
        }

        /// <summary>
        /// Called when the document if closed (becomes inactive).
        /// </summary>
        /// <param name="close">Indicates if the workspace should be closed.</param>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            foreach (var instrument in this.Instruments)
            {
                // This runs on every deactivation, not only on close, so switching to another
                // document also removes these tools. The Contains check leaves alone instruments
                // that are already gone.
                if (this.m_Shell.Instruments.Contains(instrument))
                {
                    this.m_Shell.Instruments.Remove(instrument);
                }
            }
        }

        /// <summary>
        /// Like every coroutine here, this is an iterator, so its body runs only when enumeration
        /// starts. The label entity is activated without a position being set.
        /// </summary>
        private IEnumerable<IResult> AddLabelCoroutine()
        {
            this.ActivateItem(new DeckEntityViewModel<LabelViewModel>(new LabelViewModel()));
            yield break;
        }

        /// <summary>
        /// Selected entities are handled from highest ZIndex down. Each one moves up one step,
        /// capped at itemCount - 1 - i so it cannot pass the selected entities already placed above
        /// it. With four items and only ZIndex 1 selected, newIndex is min(3, 2) = 2, and the
        /// entity that held 2 drops to 1.
        /// </summary>
        private IEnumerable<IResult> BringForwardCoroutine()
        {
            var sortedSelection = (from item in this.m_SelectionService.CurrentSelection
                                   orderby ((IDeckEntity)item).ZIndex descending
                                   select item as IDeckEntity).ToList();

            int itemCount = this.Items.Count;

            for (int i = 0; i < sortedSelection.Count; i++)
            {
                var selectedItem = sortedSelection[i];
                int oldIndex = selectedItem.ZIndex;
                int newIndex = Math.Min(itemCount - 1 - i, oldIndex + 1);

                if (oldIndex != newIndex)
                {
                    selectedItem.ZIndex = newIndex;

                    // This is a swap: the first other entity holding newIndex takes oldIndex, and
                    // the break stops after one entity so ZIndex values stay unique if they were
                    // unique before.
                    var query = from item in this.Items.OfType<IDeckEntity>()
                                where item.ZIndex == newIndex
                                select item;

                    foreach (var item in query)
                    {
                        if (item != selectedItem)
                        {
                            item.ZIndex = oldIndex;
                            break;
                        }
                    }
                }
            }

            yield break;
        }

        /// <summary>
        /// Walking every entity in ascending ZIndex order, unselected ones are renumbered 0, 1, 2
        /// and selected ones take the top block starting at Count - selection count. Relative order
        /// is kept within both groups. With five items and ZIndex 1 and 3 selected, the unselected
        /// 0, 2, 4 become 0, 1, 2, and the selected become 3 and 4.
        /// </summary>
        private IEnumerable<IResult> BringToFrontCoroutine()
        {
            var currentSelection = (from item in this.m_SelectionService.CurrentSelection
                                    orderby ((IDeckEntity)item).ZIndex ascending
                                    select item as IDeckEntity).ToList();

            var items = (from item in this.Items.Cast<IDeckEntity>() orderby item.ZIndex ascending select item).ToList();

            int i = 0;
            int j = 0;
            foreach (var item in items)
            {
                if (currentSelection.Contains(item))
                {
                    item.ZIndex = items.Count - currentSelection.Count + j++;
                }
                else
                {
                    item.ZIndex = i++;
                }
            }

            yield break;
        }

        /// <summary>
        /// This mirrors BringForwardCoroutine: selected entities are handled lowest first, and each
        /// moves down one step but not below i. If ZIndex 0 and 2 are selected, the first stays at
        /// max(0, -1) = 0 and the second goes to max(1, 1) = 1, swapping with the entity that held
        /// 1.
        /// </summary>
        private IEnumerable<IResult> SendBackwardCoroutine()
        {
            var sortedSelection = (from item in this.m_SelectionService.CurrentSelection
                                   orderby ((IDeckEntity)item).ZIndex
                                   select item as IDeckEntity).ToList();

            for (int i = 0; i < sortedSelection.Count; i++)
            {
                var selectedItem = sortedSelection[i];
                int oldIndex = selectedItem.ZIndex;
                int newIndex = Math.Max(i, oldIndex - 1);

                if (oldIndex != newIndex)
                {
                    selectedItem.ZIndex = newIndex;

                    var query = from item in this.Items.OfType<IDeckEntity>()
                                where item.ZIndex == newIndex
                                select item;

                    foreach (var item in query)
                    {
                        if (item != selectedItem)
                        {
                            item.ZIndex = oldIndex;
                            break;
                        }
                    }
                }
            }

            yield break;
        }

        /// <summary>
        /// Selected entities are renumbered 0 to k-1 in their existing order, and all others follow
        /// from k upward. With four items and ZIndex 2 selected, it becomes 0, and the others at 0,
        /// 1 and 3 become 1, 2 and 3.
        /// </summary>
        private IEnumerable<IResult> SendToBackCoroutine()
        {
            var sortedSelectionList = (from item in this.m_SelectionService.CurrentSelection
                                       orderby ((IDeckEntity)item).ZIndex
                                       select item as IDeckEntity).ToList();

            var itemsList = (from item in this.Items.Cast<IDeckEntity>() orderby item.ZIndex ascending select item).ToList();

            int j = 0, k = 0;
            foreach (var item in itemsList)
            {
                if (sortedSelectionList.Contains(item))
                {
                    item.ZIndex = k++;
                }
                else
                {
                    item.ZIndex = sortedSelectionList.Count + j++;
                }
            }

            yield break;
        }

        private IEnumerable<IResult> AlignTopCoroutine()
        {
            var currentSelection = this.m_SelectionService.CurrentSelection.OfType<IDeckEntity>();
            // Only entities with an empty ParentID are aligned; members of a group move through
            // their top-level entity instead. This is a deferred query, so Count, First and
            // foreach each re-read the selection.
            var itemstToAlign = currentSelection.Where(item => item.ParentID == Guid.Empty);

            // With fewer than two top-level entities there is nothing to align against, so nothing
            // moves.
            if (itemstToAlign.Count() > 1)
            {
                var firstitem = itemstToAlign.First();

                // The reference is the first entity in selection order, not the topmost one.
                double top = firstitem.Y;

                foreach (var item in itemstToAlign)
                {
                    var offSet = top - item.Y;

                    // The offset found for the top-level entity is added to every entity
                    // GetGroupMembers returns, so a group moves as one block and keeps its
                    // internal layout.
                    foreach (var i in this.m_SelectionService.GetGroupMembers(item))
                    {
                        i.Y += offSet;
                    }
                }
            }

            yield break;
        }

        private IEnumerable<IResult> AlignVerticalCentersCoroutine()
        {
            var currentSelection = this.m_SelectionService.CurrentSelection.OfType<IDeckEntity>();
            var itemstToAlign = currentSelection.Where(item => item.ParentID == Guid.Empty);

            if (itemstToAlign.Count() > 1)
            {
                var firstitem = itemstToAlign.First();

                // Centers are compared instead of tops. If the first entity has Y 10 and Height
                // 40, its center is 30; an entity with Y 50 and Height 20 has center 60, so it
                // gets offset -30 and Y becomes 20.
                var center = firstitem.Y + (firstitem.Height / 2);

                foreach (var item in itemstToAlign)
                {
                    var itemCenter = item.Y + (item.Height / 2);

                    var offSet = center - itemCenter;

                    foreach (var i in this.m_SelectionService.GetGroupMembers(item))
                    {
                        i.Y += offSet;
                    }
                }
            }

            yield break;
        }

        private IEnumerable<IResult> AlignBottomCoroutine()
        {
            var currentSelection = this.m_SelectionService.CurrentSelection.OfType<IDeckEntity>();
            var itemstToAlign = currentSelection.Where(item => item.ParentID == Guid.Empty);

            if (itemstToAlign.Count() > 1)
            {
                var firstitem = itemstToAlign.First();

                // Bottom edges are matched. If the first entity spans Y 0 to 50, an entity with Y
                // 70 and Height 30 has bottom 100, so it moves by -50 to Y 20.
                double bottom = firstitem.Y + (firstitem.Height);

                foreach (var item in itemstToAlign)
                {
                    var offSet = bottom - (item.Y + item.Height);
                    
                    foreach (var i in this.m_SelectionService.GetGroupMembers(item))
                    {
                        i.Y += offSet;
                    }
                }
            }

            yield break;
        }

        private IEnumerable<IResult> AlignLeftCoroutine()
        {
            var currentSelection = this.m_SelectionService.CurrentSelection.OfType<IDeckEntity>();
            var itemstToAlign = currentSelection.Where(item => item.ParentID == Guid.Empty);

            if (itemstToAlign.Count() > 1)
            {
                var firstitem = itemstToAlign.First();

                // This is the horizontal counterpart of AlignTopCoroutine: every top-level entity,
                // with its group members, is shifted so its X equals the first selected entity's
                // X.
                double left = firstitem.X;

                foreach (var item in itemstToAlign)
                {
                    var offSet = left - item.X;
                    foreach (var i in this.m_SelectionService.GetGroupMembers(item))
                    {
                        i.X += offSet;
                    }
                }
            }

            yield break;
        }

        private IEnumerable<IResult> AlignHorizontalCentersCoroutine()
        {
            var currentSelection = this.m_SelectionService.CurrentSelection.OfType<IDeckEntity>();
            var itemstToAlign = currentSelection.Where(item => item.ParentID == Guid.Empty);

            if (itemstToAlign.Count() > 1)
            {
                var firstitem = itemstToAlign.First();

                // Horizontal centers are matched. If the first entity has X 0 and Width 100, its
                // center is 50; an entity with X 200 and Width 20 has center 210 and moves by
                // -160.
                var center = firstitem.X + (firstitem.Width / 2);

                foreach (var item in itemstToAlign)
                {
                    var itemCenter = item.X + (item.Width / 2);
                    var offSet = center - itemCenter;
                    foreach (var i in this.m_SelectionService.GetGroupMembers(item))
                    {
                        i.X += offSet;
                    }
                }
            }

            yield break;
        }

        private IEnumerable<IResult> AlignRightCoroutine()
        {
            var currentSelection = this.m_SelectionService.CurrentSelection.OfType<IDeckEntity>();
            var itemstToAlign = currentSelection.Where(item => item.ParentID == Guid.Empty);

            if (itemstToAlign.Count() > 1)
            {
                var firstitem = itemstToAlign.First();

                // Right edges are matched by shifting each top-level entity by the gap between its
                // X + Width and the first entity's.
                double right = firstitem.X + (firstitem.Width);

                foreach (var item in itemstToAlign)
                {
                    var itemRight = item.X + (item.Width);
                    var offSet = right - itemRight;
                    foreach (var i in this.m_SelectionService.GetGroupMembers(item))
                    {
                        i.X += offSet;
                    }
                }
            }

            yield break;
        }

        private IEnumerable<IResult> DistributeHorizontalCoroutine()
        {
            var currentSelection = this.m_SelectionService.CurrentSelection.OfType<IDeckEntity>();
            var itemsToAlign = currentSelection.Where(item => item.ParentID == Guid.Empty);

            if (itemsToAlign.Count() > 1)
            {
                // Entities are ordered by X. Because sortedItems is deferred, each Count, First
                // and foreach sorts again, but OrderBy captures every key when a pass starts, so
                // moves made inside the final loop do not reorder that pass.
                var sortedItems = itemsToAlign.Select(item => new { item, itemLeft = item.X }).OrderBy(e => e.itemLeft).Select(e => e.item);

                double minLeft = double.MaxValue;
                double maxRight = double.MinValue;
                double sumItemWidth = 0;

                foreach (var item in sortedItems)
                {
                    minLeft = Math.Min(minLeft, item.X);
                    maxRight = Math.Max(maxRight, item.X + item.Width);
                    sumItemWidth += item.Width;
                }

                // The gap is the free space in the overall span divided among the n-1 spaces,
                // clamped at 0 so overlapping entities are packed edge to edge. For entities at X
                // 0, 15 and 50, each 10 wide, the span is 60 and the widths sum to 30, so the gap
                // is 15 and the new X values are 0, 25 and 50.
                double horizOffset = Math.Max(0, ((maxRight - minLeft - sumItemWidth) / (sortedItems.Count() - 1)));

                // The leftmost entity keeps its position, and each later entity starts where the
                // previous one ends plus the gap.
                double left = sortedItems.First().X;

                foreach (var item in sortedItems)
                {
                    var offSet = left - item.X;

                    foreach (var i in this.m_SelectionService.GetGroupMembers(item))
                    {
                        i.X += offSet;
                    }

                    left += item.Width + horizOffset;
                }
            }

            yield break;
        }

        private IEnumerable<IResult> DistributeVerticalCoroutine()
        {
            var currentSelection = this.m_SelectionService.CurrentSelection.OfType<IDeckEntity>();
            var itemsToAlign = currentSelection.Where(item => item.ParentID == Guid.Empty);

            if (itemsToAlign.Count() > 1)
            {
                // This works like the horizontal distribution, using Y and Height. Three entities
                // all at Y 100 with Height 50 give a span of 50 against a total height of 150, so
                // the gap clamps to 0 and they are stacked at Y 100, 150 and 200.
                var sortedItems = itemsToAlign.Select(item => new { item, itemTop = item.Y }).OrderBy(e => e.itemTop).Select(e => e.item);

                double minTop = double.MaxValue;
                double maxBottom = double.MinValue;
                double sumItemHeight = 0;

                foreach (IDeckEntity item in sortedItems)
                {
                    minTop = Math.Min(minTop, item.Y);
                    maxBottom = Math.Max(maxBottom, item.Y + item.Height);
                    sumItemHeight += item.Height;
                }

                // The divisor is at least 1 here, because fewer than two entities never reach this
                // line.
                double vertOffset = Math.Max(0, ((maxBottom - minTop - sumItemHeight) / (sortedItems.Count() - 1)));

                double top = sortedItems.First().Y;

                foreach (var item in sortedItems)
                {
                    var offSet = top - item.Y;
                    foreach (var i in this.m_SelectionService.GetGroupMembers(item))
                    {
                        i.Y += offSet;
                    }

                    top += item.Height + vertOffset;
                }
            }

            yield break;
        }

        private IEnumerable<IResult> SelectAllCoroutine()
        {
            this.m_SelectionService.SelectAll();
            yield break;
        }

        private IEnumerable<IResult> RemoveAllCoroutine()
        {
            // Selecting everything first lets the closing loop reach all entities through
            // CurrentSelection.
            this.m_SelectionService.SelectAll();
            foreach (var toDelete in this.m_SelectionService.CurrentSelection.OfType<IScreen>())
                toDelete.TryClose();
            yield break;
        }

        private IEnumerable<IResult> RemoveSelectedCoroutine()
        {
            // Each selected entity that implements IScreen is asked to close; other selected
            // objects are skipped.
            foreach (var toDelete in this.m_SelectionService.CurrentSelection.OfType<IScreen>())
                toDelete.TryClose();
            yield break;
        }

        private IEnumerable<IResult> ExportDeckCoroutine()
        {
            // The returned task is not awaited, so this coroutine finishes as soon as the helper
            // reaches its first await or returns.
            this.ExportDeckHeler();
            yield break;
        }

        private async Task ExportDeckHeler()
        {
            var save = new SaveFileDialog();
            save.FileName = "preset"; // Default file name
            save.DefaultExt = ".kfrw"; // Default file extension
            save.Filter = "WorkSpace (.kfrw)|*.kfrw"; // Filter files by extension

            var res = save.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true continues; cancel or a
            // closed dialog leaves the workspace untouched.
            if (res == true)
            {
                var result = await SpeakerDeckPresetProvider.Export(save.FileName, this.Items);

                // Any result other than SuccesfullExported is shown as a warning, and the file
                // chosen in the dialog is not checked here.
                if (result != SpeakerDeckPresetResult.SuccesfullExported)
                {
                    MessageBox.Show("This Workspace can not be exported!\nCheck if all device in workspace can be exported", "K-framework", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    MessageBox.Show("Workspace correctly exported", "K-framework", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        private IEnumerable<IResult> ImportDeckCoroutine()
        {
            var open = new OpenFileDialog();
            open.FileName = "preset"; // Default file name
            open.DefaultExt = ".kfrw"; // Default file extension
            open.Filter = "WorkSpace (.kfrw)|*.kfrw"; // Filter files by extension

            var result = open.ShowDialog();
            
            if(result == true)
            {
                // The saved workspace is read before any change is made to the current one.
                var presetInfo = SpeakerDeckPresetProvider.Import(open.FileName);
                List<GenericDeviceViewModel> onlineDevices = new List<GenericDeviceViewModel>();

                // The network browser is asked for devices currently online. Its callback appends
                // to onlineDevices, which the helper reads right after Publish, so it sees only
                // devices delivered by callbacks that have already run.
                var req = new NetworkBrowserRequest()
                {
                    Command = NetworkBrowserCommands.GetOnlineDevices,

                    Parameters =
                    {
                        { NetworkBrowserParameters.Callback, new Action<IEnumerable<GenericDeviceViewModel>>(x => onlineDevices.AddRange(x))}
                    }
                };

                this.m_Aggregator.Publish(req);

                this.ImportSpeakerDeckHelper(presetInfo, onlineDevices);
            }

            yield break;
        }

        private async void ImportSpeakerDeckHelper(SpeakerDeckPresetInfo pinfo, List<GenericDeviceViewModel> onlineDevices)
        {
            // Only OK continues; cancel leaves the current workspace as it is.
            if (MessageBox.Show("The current workspace will be cleared.\nAttention beacause this operation will cause a short MUTE.\nContinue? ", "WorkSpace", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
            {
                // A snapshot array is iterated instead of Items itself, because each TryClose may
                // remove an entity from the conductor's collection.
                var arr = this.Items.ToArray();

                // Disactivate all devices to clean
                for (int i = 0; i < arr.Count(); i++)
                {
                    arr[i].TryClose();
                }

                // online device tag like online in this preset
                // That need to be put like deviceContainer in this SpeakerDeck
                var deviceMetaDataSerialNumber = new Dictionary<string, string>();
                // The map built next pairs a serial number saved in the preset with the serial
                // number of the device view model now used for it. The group callback later reads
                // it backwards, from current serial to saved serial.
                var deviceMetaDataOnlinePresetInfo = new List<DesignerItemMetaData>(pinfo.DesignerItems.Where(desMetaData => desMetaData.Device.Status.State == DeviceLinkState.Online));
                // This query is lazy, and its filter fills the map as a side effect. It is
                // materialised exactly once into the list below; enumerating it a second time
                // would Add the same keys again and throw ArgumentException.
                var onlineDevToPutQuery = onlineDevices.Where(onlineDev => {
                    bool found = false;
                    foreach(var item in deviceMetaDataOnlinePresetInfo)
                    {
                        if(item.Device.SerialNumber == onlineDev.SerialNumber)
                        {
                            deviceMetaDataSerialNumber.Add(item.Device.SerialNumber, onlineDev.SerialNumber);
                            found = true;
                        }
                    }
                    return found;
                });

                var onlineDevToPutQueryList = new List<GenericDeviceViewModel>(onlineDevToPutQuery);

                // Active online device
                foreach(var onlineDevToPut in onlineDevToPutQueryList)
                {
                    var entityToLoad = new DeckEntityViewModel<GenericDeviceViewModel>(onlineDevToPut);
                    // The saved entry with the same serial number supplies the position and preset
                    // path for the live device. The entity is positioned before activation, and
                    // its preset is loaded after.
                    var deviceMetaDataToFactorize = pinfo.DesignerItems.FirstOrDefault(x => x.Device.SerialNumber == onlineDevToPut.SerialNumber);
                    entityToLoad.X = deviceMetaDataToFactorize.Position.X;
                    entityToLoad.Y = deviceMetaDataToFactorize.Position.Y;
                    this.ActivateItem(entityToLoad);
                    this.LoadPresetHelper(onlineDevToPut.GetModel(), deviceMetaDataToFactorize.Device.Preset.FullName);
                }

                // factorize offline device
                // That need to be put like deviceContainer in this SpeakerDeck
                List<DesignerItemMetaData> deviceMetaDataToFactorizeList = new List<DesignerItemMetaData>(pinfo.DesignerItems.Where(desMetaData => desMetaData.Device.Status.State == DeviceLinkState.Online).Where(desMetaData =>
                {
                    // Entries saved as online whose device is not online now are recreated from
                    // their device type, like offline entries, instead of being matched to a live
                    // device.
                    var devQuerySearch = onlineDevices.FirstOrDefault(x => x.SerialNumber == desMetaData.Device.SerialNumber);
                    if (devQuerySearch != null) return false;
                    else return true;
                }));

                foreach(var deviceMetaDataToFactorize in deviceMetaDataToFactorizeList)
                {
                    // A fresh device view model is requested by device type. The callback maps the
                    // saved serial to the new instance's serial, places and activates the entity,
                    // and loads the saved preset; results that are not GenericDeviceViewModel are
                    // ignored.
                    var availableModelReq = new AvailableModelsRequest();
                    availableModelReq.Command = AvailableModelsCommands.GetDeviceVmIstance;
                    availableModelReq.Parameters.Add(AvailableModelsParameters.DeviceType, deviceMetaDataToFactorize.Device.Type);
                    availableModelReq.Parameters.Add(NetworkBrowserParameters.Callback, new Action<object>(x =>
                    {
                        GenericDeviceViewModel gev = x as GenericDeviceViewModel;
                        if (gev != null)
                        {
                            deviceMetaDataSerialNumber.Add(deviceMetaDataToFactorize.Device.SerialNumber, gev.SerialNumber);
                            var offLineDeviceEntityToLoad = new DeckEntityViewModel<GenericDeviceViewModel>(gev);
                            offLineDeviceEntityToLoad.X = deviceMetaDataToFactorize.Position.X;
                            offLineDeviceEntityToLoad.Y = deviceMetaDataToFactorize.Position.Y;
                            this.ActivateItem(offLineDeviceEntityToLoad);
                            this.LoadPresetHelper(gev.GetModel(), deviceMetaDataToFactorize.Device.Preset.FullName);
                        }
                    }));
                    this.m_Aggregator.Publish(availableModelReq);
                }
                
                // Factorize offline devices
                var offLineDevices = pinfo.DesignerItems.Where(desMetaData => desMetaData.Device.Status.State == DeviceLinkState.Offline);

                foreach (var deviceMetaDataToFactorize in offLineDevices)
                {
                    var availableModelReq = new AvailableModelsRequest();
                    availableModelReq.Command = AvailableModelsCommands.GetDeviceVmIstance;
                    availableModelReq.Parameters.Add(AvailableModelsParameters.DeviceType, deviceMetaDataToFactorize.Device.Type);
                    availableModelReq.Parameters.Add(NetworkBrowserParameters.Callback, new Action<object>(x =>
                    {
                        GenericDeviceViewModel gev = x as GenericDeviceViewModel;
                        if (gev != null)
                        {
                            deviceMetaDataSerialNumber.Add(deviceMetaDataToFactorize.Device.SerialNumber, gev.SerialNumber);
                            var offLineDeviceEntityToLoad = new DeckEntityViewModel<GenericDeviceViewModel>(gev);
                            offLineDeviceEntityToLoad.X = deviceMetaDataToFactorize.Position.X;
                            offLineDeviceEntityToLoad.Y = deviceMetaDataToFactorize.Position.Y;
                            this.ActivateItem(offLineDeviceEntityToLoad);
                            this.LoadPresetHelper(gev.GetModel(), deviceMetaDataToFactorize.Device.Preset.FullName);

                        }
                    }));
                    this.m_Aggregator.Publish(availableModelReq);
                }

                //Factorize groupds
                foreach (var groupToFactorize in pinfo.GrouItems)
                {
                    
                    // Groups are rebuilt last because their callback finds member entities in
                    // Items through the serial map, which the device steps above fill. The group
                    // instance is requested using the type of the first saved member.
                    var availableModelReq = new AvailableModelsRequest();
                    availableModelReq.Command = AvailableModelsCommands.GetGroupIstance;
                    availableModelReq.Parameters.Add(AvailableModelsParameters.DeviceType, groupToFactorize.Devices.FirstOrDefault().Type);
                    availableModelReq.Parameters.Add(NetworkBrowserParameters.Callback, new Action<object>(x =>
                    {
                        IEntityGroup group = x as IEntityGroup;
                        // The saved mode is set on the group object and passed again to
                        // InitializeWhitSchema below.
                        group.Mode = groupToFactorize.Mode; // Restore group mode
                        var schema = new Dictionary<GenericDeviceViewModel, Dictionary<int, string>>();
                        foreach(var grouppedItem in groupToFactorize.Devices)
                        {
                            // Each saved member is resolved by taking every device entity's
                            // current serial, mapping it back to the saved serial, and comparing
                            // that with the member's saved serial.
                            var deckE = this.Items.FirstOrDefault(deckE1 => {

                                var devVm = deckE1.Content as GenericDeviceViewModel;

                                if (devVm != null)
                                {
                                    if (grouppedItem.SerialNumber == deviceMetaDataSerialNumber.First(keyvalue => keyvalue.Value == devVm.SerialNumber).Key) return true;
                                    else return false;
                                }
                                else return false;
                            });
                            var channelDictionary = new Dictionary<int, string>();
                            // The channel dictionary is added to the schema before it is filled,
                            // so the entries added in the loop below are part of the schema by
                            // reference.
                            schema.Add(deckE.Content as GenericDeviceViewModel, channelDictionary);
                            foreach (var channel in grouppedItem.ChannelsSchema)
                            {
                                channelDictionary.Add(channel.Id, channel.name);
                            }
                            group.TryAdd(deckE.Content);
                        }
                        // The schema maps each member device to its saved channel ids and names,
                        // and is applied only after all members have been offered to the group
                        // with TryAdd.
                        group.InitializeWhitSchema(schema, groupToFactorize.Mode);
                        
                        // The group is wrapped as a plain object entity, placed at its saved
                        // position, and activated like any other item.
                        var groupToLoad = new DeckEntityViewModel<object>(group);
                        groupToLoad.X = groupToFactorize.Position.X;
                        groupToLoad.Y = groupToFactorize.Position.Y;
                        this.ActivateItem(groupToLoad);
                    }));

                    this.m_Aggregator.Publish(availableModelReq);
                }
            }
        }

        /// <summary>
        /// A preset manager for the device's type is requested through the aggregator, and its
        /// callback imports the preset file into that device with the third argument set to false.
        /// Nothing is loaded unless some handler invokes the callback.
        /// </summary>
        private void LoadPresetHelper(IDevice device, string filepath)
        {
            // Load Preset
            var picksePresetAv = new PresetFactoryRequest();
            picksePresetAv.Command = PresetFactoryAvailableCommand.GetPresetManagerCommand;
            picksePresetAv.Parameters.Add(PresetFactoryAvailableParameters.Type, device.Type);
            picksePresetAv.Parameters.Add(PresetFactoryAvailableParameters.FactorizedCallback, new Action<IPresetManager>(x =>
            {
                x.Import(filepath, device, false);
            }));
            m_Aggregator.Publish(picksePresetAv);
        }

        /// <summary>
        /// Handle Event From aggregator.
        /// </summary>
        void IHandle<SpeakerDeckRequest>.Handle(SpeakerDeckRequest message)
        {
            // Requests whose parameter is not an IEnumerable of GenericDeviceViewModel are
            // ignored. Commands other than AddDevices and RemoveDevices do nothing.
            if (message.Command == SpeakerDeckAvailableCommand.AddDevices)
            {
                var devices = message.Parameters[SpeakerDeckAvailableParameters.Devices] as IEnumerable<GenericDeviceViewModel>;

                if (devices != null)
                {
                    // The selection is cleared first so that only the devices added by this
                    // request end up selected for the distribution step.
                    m_SelectionService.ClearSelection();
                    foreach (var dev in devices)
                    {
                        // Every device is placed at (100, 100), including one that is already on
                        // the canvas, because AddItemHelper also moves a reused entity.
                        this.AddItemHelper(dev, 100, 100);

                        var item = this.Items.FirstOrDefault(x => x.Content.Equals(dev));

                        m_SelectionService.AddToSelection(item);
                        
                    }


                    // ToList forces the iterator body to run. Since the entities all share the
                    // same Y, distribution stacks them vertically in the order CurrentSelection
                    // yields them, because OrderBy keeps ties in their original order.
                    Execute.OnUIThreadAsync(() => this.DistributeVerticalCoroutine().ToList());
                }
            }
            else if (message.Command == SpeakerDeckAvailableCommand.RemoveDevices)
            {
                var devices = message.Parameters[SpeakerDeckAvailableParameters.Devices] as IEnumerable<GenericDeviceViewModel>;

                if (devices != null)
                {
                    foreach (var dev in devices)
                    {
                        // Devices with no matching entity are skipped. A found entity is asked to
                        // close and is then deactivated with close set to true.
                        var x = Items.FirstOrDefault(i => i.Content.Equals(dev));

                        if (x != null)
                        {
                            x.TryClose();
                            this.DeactivateItem(x, true);
                        }   
                    }
                }
            }
        }
    }
}
