/*
 * Lays out the orbital menu's command buttons for editing and lets them be rearranged by drag and
 * drop. While a drag moves over the panel, the pointer angle is mapped to a list position. A
 * fractional position opens a placeholder gap between buttons, and a whole position marks a button
 * to replace or swap. Changes to InsertWidth, whether animated or set directly, rerun
 * UpdateVisualItems, which shares the drag state in DragModel to choose how the arcs are split. On
 * drop, ItemsSource is edited in place, the gap widens to a full slot, and when the animation
 * completes DragDropLeaveOrDone resets the state and rebuilds everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using Meltavex.Pacs.OrbitalMenu.Helpers;
using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.Pacs.OrbitalMenu.ViewModels;
using Meltavex.Pacs.WPFCommon.Models;
using Meltavex.Pacs.WPFCommon;

namespace Meltavex.Pacs.OrbitalMenu.DrawElements
{
    /// <summary>
    /// Derived panel used for administration of the orbital menu. Allows for layout modification of command items as well as through Drag and Drop operations.
    /// </summary>
    public class CustomizableOrbitalItemsPanel : OrbitalItemsPanel
    {
        /// <summary>
        /// A single placeholder button, made once in SetupForDragDrop and moved in and out of
        /// Children for every drag. Its Drop handler marks the drag state so that OnDrop treats the
        /// drop as an insert.
        /// </summary>
        protected OrbitalButton placeholderInsertButton;
        protected OrbitalDragModel DragModel { get; set; }

        public static readonly DependencyProperty IsMouseInArcProperty =
            DependencyProperty.Register("IsMouseInArc", typeof(bool), typeof(CustomizableOrbitalItemsPanel),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnIsMouseInArcChanged)));

        /// <summary>
        /// Gap width in radians. It is the width the placeholder grows to, the slot width handed to
        /// AngleToListPosition, and the start value of the drop animation.
        /// </summary>
        protected double _dragButtonWidth = 0.2;
        private int _duration = 100;
        /// <summary>
        /// Both animations drive InsertWidth on this panel. The enter animation reuses this
        /// storyboard, while the drop animation replaces it with a new one.
        /// </summary>
        private Storyboard _storyBoard = new Storyboard();

        public CustomizableOrbitalItemsPanel()
        {
            AllowDrop = true;
            SetupForDragDrop();
        }

        protected void SetupForDragDrop()
        {
            placeholderInsertButton = new OrbitalButton { ShowIndicatorColor = false };

            DragModel = new OrbitalDragModel();

            placeholderInsertButton.Drop += insertButton_Drop;
        }

        public bool IsMouseInArc
        {
            get { return (bool)GetValue(IsMouseInArcProperty); }
            set
            {
                SetValue(IsMouseInArcProperty, value);
            }
        }

        /// <summary>
        /// Cleanup runs only on a true-to-false change, so leaving the arc ends any drag feedback
        /// that is in progress.
        /// </summary>
        private static void OnIsMouseInArcChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomizableOrbitalItemsPanel control = (CustomizableOrbitalItemsPanel)d;
            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;

            if (oldValue != newValue && newValue == false)
            {
                control.DragDropLeaveOrDone();
            }
        }

        public static readonly DependencyProperty InsertWidthProperty =
            DependencyProperty.Register("InsertWidth", typeof(double), typeof(CustomizableOrbitalItemsPanel),
            new FrameworkPropertyMetadata(0.2, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnInsertWidthChanged)));
       
        public double InsertWidth
        {
            get { return (double)GetValue(InsertWidthProperty); }
            set
            {
                SetValue(InsertWidthProperty, value);
            }
        }

        /// <summary>
        /// Every InsertWidth change, including each animation frame, relays out the buttons. This
        /// is how the gap appears to grow smoothly.
        /// </summary>
        private static void OnInsertWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomizableOrbitalItemsPanel control = (CustomizableOrbitalItemsPanel)d;
            var oldValue = (double)e.OldValue;
            var newValue = (double)e.NewValue;

            control.OnInsertWidthChanged(e);
        }

        private void OnInsertWidthChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateVisualItems();
        }

        /// <summary>
        /// Relayout happens only when the pointer moves to a different list position, not on every
        /// drag-over event.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            if (DragMousePositionChanged(OrbitalMenuHelper.GetUnsignedAngle(Model.Center, e.GetPosition(this)), e))
            {
                UpdateVisualItems();

                UpdateLayout();
            }

            base.OnDragOver(e);
        }

        /// <summary>
        /// Returns true whenever the mapped position changes, whatever the dragged data is. Drag
        /// state is updated only for CommandItem data.
        /// </summary>
        protected bool DragMousePositionChanged(double angle, DragEventArgs e)
        {
            double position = OrbitalMenuHelper.AngleToListPosition(angle, _dragButtonWidth, Model.StartAngle, Model.EndAngle,
                                                                        Model.SmallAngle, ItemsSource.Count);

            if (position != DragModel.Position)
            {
                DragModel.Position = position;

                if (e.Data.GetDataPresent(typeof(CommandItem)))
                {
                    // Insert mode needs the DropTarget flag already set, a non-negative fractional
                    // position (between two buttons) and room under MaxItems. For example,
                    // position 2.5 gives insert index Ceiling(2.5) = 3. Any other case drops the
                    // placeholder and targets the button at the truncated position.
                    if ((DragModel.State & DragState.DropTarget) != 0 &&
                        DragModel.Position > -1 && DragModel.Position % 1 != 0 && ItemsSource.Count < MaxItems)
                    {
                        DragModel.State = DragState.DropTarget | DragState.InsertingItem;
                        DragModel.Index = (int)Math.Ceiling(DragModel.Position);
                        AddInsertButton();
                    }
                    else
                    {
                        RemovePlaceholderButton();
                        DragModel.State = DragState.DropTarget;
                        DragModel.Index = (int)DragModel.Position;
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// The placeholder is removed before it is inserted again so it is never in Children twice.
        /// An index past ItemsSource.Count leaves it out, but the enter animation has already
        /// started.
        /// </summary>
        public void AddInsertButton()
        {
            if (DragModel.Index >= 0)
            {
                DragInsertEnterAnimation();
                Children.Remove(placeholderInsertButton);
                if (DragModel.Index < ItemsSource.Count)
                {
                    Children.Insert(DragModel.Index, placeholderInsertButton);
                }
                else if (DragModel.Index == ItemsSource.Count)
                {
                    Children.Add(placeholderInsertButton);
                }
            }
        }

        /// <summary>
        /// On the drag source side, feedback of no effect while the pointer is outside the panel is
        /// taken as the drag having left, so the gap is closed.
        /// </summary>
        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            if (e.Effects == DragDropEffects.None && !IsMouseOver)
            {
                DragDropLeaveOrDone();
            }
            base.OnGiveFeedback(e);
        }

        private void DragDropLeaveOrDone()
        {
            RemovePlaceholderButton();
            DragModel.Reset();
            UpdateAll();
        }

        /// <summary>
        /// Drop bubbles from the placeholder to the panel, so this flag is set before OnDrop runs
        /// and selects the insert path there.
        /// </summary>
        private void insertButton_Drop(object sender, DragEventArgs e)
        {
            DragModel.State = DragState.DroppedInsertingItem;
        }

        /// <summary>
        /// Only OrbitalMenuCommandItem data is accepted. An index of -1 means the item comes from
        /// outside this list.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(OrbitalMenuCommandItem)))
            {
                return;
            }

            OrbitalMenuCommandItem draggedCommandItem = (OrbitalMenuCommandItem)e.Data.GetData(typeof(OrbitalMenuCommandItem));
            int index = ItemsSource.IndexOf(draggedCommandItem);

            if ((DragModel.State & DragState.DroppedInsertingItem) != 0 && index > -1)
            {
                // Inserting an item directly before or after its own slot would not change the
                // order, so the drag just ends.
                if (index == DragModel.Index || index + 1 == DragModel.Index)
                {
                    RemovePlaceholderButton();
                    DragDropLeaveOrDone();
                    return;
                }
            }

            if (index == DragModel.Index)
            {
                DragDropLeaveOrDone();
                return;
            }

            // CollectionModified is detached while ItemsSource is edited and reattached
            // afterwards, so the edits below do not reach it while Children still holds the
            // placeholder.
            ItemsSource.CollectionChanged -= CollectionModified;

            if (ItemsSource.Count == 0 && (DragModel.State & DragState.DroppedInsertingItem) != 0)
            {
                ItemsSource.Add(draggedCommandItem);
                DragDropLeaveOrDone();
            }
            else if ((DragModel.State & DragState.DroppedInsertingItem) != 0)
            {
                if (index > -1)
                {
                    ItemsSource.RemoveAt(index);
                    // When the item comes from before the gap, its button sits at index in
                    // Children and the target index shifts down by one. When it comes from after
                    // the gap, the placeholder comes before it, so its button is at index + 1.
                    if (index < DragModel.Index)
                    {
                        DragModel.Index--;
                        Children.RemoveAt(index);
                    }
                    else if (index > DragModel.Index)
                    {
                        Children.RemoveAt(index + 1);
                    }
                }
                // After the removal above, the adjusted index can equal the new count, in which
                // case the item is appended.
                if (DragModel.Index >= ItemsSource.Count)
                {
                    ItemsSource.Add(draggedCommandItem);
                }
                else
                {
                    ItemsSource.Insert(DragModel.Index, draggedCommandItem);
                }
                // Cleanup waits for the drop animation's Completed event instead of running here.
                DropInsertAnimation();
            }
            else if (index >= 0 && DragModel.Index >= 0 && index != DragModel.Index)
            {
                ItemsSource[index] = ItemsSource[DragModel.Index];
                ItemsSource[DragModel.Index] = draggedCommandItem;
                DragDropLeaveOrDone();
            }
            else if (DragModel.Index >= 0)
            {
                ItemsSource[DragModel.Index] = draggedCommandItem;
                DragDropLeaveOrDone();
            }

            ItemsSource.CollectionChanged += CollectionModified;

            base.OnDrop(e);
        }

        /// <summary>
        /// Detaching the drop handler keeps an earlier drop storyboard from resetting the drag when
        /// it completes. The gap opens from 0 to _dragButtonWidth over _duration milliseconds.
        /// </summary>
        private void DragInsertEnterAnimation()
        {
            _storyBoard.Completed -= _storyBoard_Dropped;

            var animation = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromMilliseconds(_duration)),
                From = 0,
                To = _dragButtonWidth
            };

            _storyBoard.Children.Clear();
            _storyBoard.FillBehavior = FillBehavior.HoldEnd;
            _storyBoard.Children.Add(animation);

            Storyboard.SetTarget(animation, this);
            Storyboard.SetTargetProperty(animation, new PropertyPath("InsertWidth"));

            _storyBoard.Begin(this, true);
        }

        private void DropInsertAnimation()
        {
            _storyBoard.Completed -= _storyBoard_Dropped;

            double startAngle = Model.StartAngle;
            double endAngle = Model.EndAngle;

            OrbitalMenuHelper.SetupStartEndAngle(ref startAngle, ref endAngle, Model.SmallAngle);

            // The animation ends at the width every slot gets once all items share the span
            // equally, so the placeholder finishes the same size as the other buttons.
            double radiansOffset = (endAngle - startAngle) / ItemsSource.Count;

            var animation = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromMilliseconds(_duration)),
                From = _dragButtonWidth,
                To = radiansOffset
            };

            _storyBoard = new Storyboard();
            _storyBoard.Children.Add(animation);
            _storyBoard.FillBehavior = FillBehavior.HoldEnd;
            _storyBoard.Completed += _storyBoard_Dropped;

            Storyboard.SetTarget(animation, this);
            Storyboard.SetTargetProperty(animation, new PropertyPath("InsertWidth"));

            _storyBoard.Begin(this, true);
        }

        private void _storyBoard_Dropped(Object sender, EventArgs e)
        {
            DragDropLeaveOrDone();
        }

        protected override void UpdateChildren()
        {
            this.Children.Clear();
            foreach (OrbitalMenuCommandItem commandItem in ItemsSource)
            {
                var button = new OrbitalButton { CommandItem = commandItem };
                // A lone button is drawn with SmallAngle off because it covers the whole span.
                if (ItemsSource.Count == 1)
                {
                    button.SmallAngle = false;
                }
                this.Children.Add(button);
            }
        }

        protected override void UpdateVisualItems()
        {
            // With an empty list, the placeholder alone fills the span, so SmallAngle is turned
            // off for it.
            placeholderInsertButton.SmallAngle = (ItemsSource.Count != 0);

            var startAngle = Model.StartAngle;
            var endAngle = Model.EndAngle;
            OrbitalMenuHelper.SetupStartEndAngle(ref startAngle, ref endAngle, Model.SmallAngle);

            var radiansOffset = (endAngle - startAngle) / ItemsSource.Count;

            var currentCenter = startAngle;

            if ((DragModel.State & DragState.InsertingItem) != 0)
            {
                DrawWithPlaceholderButton(startAngle, endAngle, radiansOffset);
            }
            else if ((DragModel.State & DragState.DroppedInsertingItem) != 0)
            {
                DrawDroppedOnPlaceholderButton(startAngle, endAngle);
            }
            else
            {
                if (ItemsSource == null || ItemsSource.Count == 0)
                {
                    Children.Clear();
                    SetButtonProperties(placeholderInsertButton, Model, startAngle, endAngle);
                    Children.Add(placeholderInsertButton);
                }
                else
                {
                    // Buttons get equal consecutive slices from the start angle. For example, a
                    // span of 2π with 4 items gives π/2 each.
                    foreach (OrbitalButton button in Children)
                    {
                        button.UpdateLayout();
                        SetButtonProperties(button, Model, currentCenter, currentCenter + radiansOffset);
                        currentCenter += radiansOffset;
                    }
                }
            }
        }

        /// <summary>
        /// Children here includes the placeholder at DragModel.Index. Its neighbours give up the
        /// placeholder's width so the total span stays the same.
        /// </summary>
        private void DrawWithPlaceholderButton(double startAngle, double endAngle, double radiansOffset)
        {
            var currentCenter = startAngle;

            var wrapItemAround = false;

            var halfInsertWidthForOffset = (InsertWidth * 0.50);
            // Used when inserting item at the beggining or end of list
            var prevIndex = DragModel.Index - 1;
            var nextIndex = DragModel.Index + 1;
            // At either end of the list only one neighbour exists, so that neighbour gives up the
            // whole InsertWidth instead of half.
            if (prevIndex < 0 || nextIndex >= Children.Count)
            {
                wrapItemAround = true;
                //full menu support
                if ((Math.Round(endAngle - startAngle, 2)) == (Math.Round(Math.PI * 2, 2)))
                {
                    // On a full circle, where the span rounds to 2π, the neighbours are taken as
                    // the last child and child 1. The start point also moves back by half the gap.
                    // For example, with 4 items, π/2 slots and a width of 0.2, the result is 0.2 +
                    // 2(π/2 − 0.1) + 2(π/2) = 2π.
                    prevIndex = Children.Count - 1;
                    nextIndex = 1;
                    currentCenter -= (InsertWidth * 0.50);
                    wrapItemAround = false;
                }
            }

            for (int i = 0; i < Children.Count; i++)
            {
                var element = (OrbitalButton)Children[i];

                if (DragModel.Index == i)
                {
                    SetButtonProperties(element, Model, currentCenter, currentCenter + InsertWidth);
                    currentCenter += InsertWidth;
                }
                else if (i == prevIndex || i == nextIndex)
                {
                    if (wrapItemAround)
                    {
                        SetButtonProperties(element, Model, currentCenter, currentCenter + radiansOffset - (halfInsertWidthForOffset * 2));
                        currentCenter += radiansOffset - (halfInsertWidthForOffset * 2);
                    }
                    else
                    {
                        SetButtonProperties(element, Model, currentCenter, currentCenter + radiansOffset - halfInsertWidthForOffset);
                        currentCenter += radiansOffset - halfInsertWidthForOffset;
                    }
                }
                else
                {
                    SetButtonProperties(element, Model, currentCenter, currentCenter + radiansOffset);
                    currentCenter += radiansOffset;
                }
                element.UpdateLayout();
            }
        }

        /// <summary>
        /// After a drop, ItemsSource already holds the new item while Children still holds the
        /// placeholder, so the two counts match. The placeholder takes InsertWidth and the other
        /// buttons share the rest. For example, with a span of 2π, 4 items and a width of 0.2, each
        /// of the others gets (2π − 0.2)/3 until the gap reaches π/2.
        /// </summary>
        private void DrawDroppedOnPlaceholderButton(double startAngle, double endAngle)
        {
            var radiansOffset = (endAngle - startAngle - InsertWidth) / (ItemsSource.Count - 1);
            for (int i = 0; i < Children.Count; i++)
            {
                var element = (OrbitalButton)Children[i];

                if (DragModel.Index == i)
                {
                    element.SmallAngle = true;
                    SetButtonProperties(element, Model, startAngle, startAngle + InsertWidth);
                    startAngle += InsertWidth;
                }
                else
                {
                    // SmallAngle is turned on only when a slice is at most π. Otherwise the button
                    // keeps its current setting.
                    if (radiansOffset <= Math.PI)
                    {
                        element.SmallAngle = true;
                    }
                    SetButtonProperties(element, Model, startAngle, startAngle + radiansOffset);
                    startAngle += radiansOffset;
                }
                element.UpdateLayout();
            }
        }

        public void RemovePlaceholderButton()
        {
            Children.Remove(placeholderInsertButton);
        }
    }
}
