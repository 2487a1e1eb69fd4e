/*
 * Panels that build OrbitalButton children from ItemsSource command items in UpdateChildren and
 * then place them on concentric arcs in UpdateVisualItems, giving each button a start angle, end
 * angle and radius through SetButtonProperties. Every layout first passes the model's angles
 * through OrbitalMenuHelper.SetupStartEndAngle and splits the resulting range evenly among the
 * buttons of one ring. MultiLevelOrbitalItemsPanel pads its source with placeholder items and
 * swaps items on drag and drop. FavoritesOrbitalItemsPanel keeps MaxItems slots on a single ring,
 * OrbitalSubMenuPanel stacks rings outward, and OrbitalMenuPanel draws one ring of expandable
 * buttons.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Meltavex.Pacs.OrbitalMenu.DrawElements;
using Meltavex.Pacs.OrbitalMenu.Helpers;
using Meltavex.Pacs.OrbitalMenu.Models;

namespace Meltavex.Pacs.OrbitalMenu.Views
{
    public class FavoritesOrbitalItemsPanel : MultiLevelOrbitalItemsPanel
    {
        public FavoritesOrbitalItemsPanel() : base()
        { }

        protected override void UpdateChildren()
        {
            Children.Clear();

            int numButtons = 0;

            // With no source the panel stays empty. The padding step below needs a non-null
            // ItemsSource.
            if (ItemsSource == null)
                return;

            if (ItemsSource.Count > 0)
            {
                foreach (var cmd in ItemsSource)
                {
                    // Source items past MaxItems get no button but stay in ItemsSource.
                    if (numButtons >= MaxItems)
                        break;

                    OrbitalButton newButton;
                    // An item with at least one child command gets an expandable button whose
                    // CommandParameter is the button itself, so its command receives the pressed
                    // button.
                    if ((cmd.ChildrenCommands != null) && (cmd.ChildrenCommands.Count > 0))
                    {
                        newButton = new ExpandableOrbitalButton() { CommandItem = cmd };
                        newButton.CommandParameter = newButton;
                    }
                    else
                    {
                        newButton = new OrbitalButton() { CommandItem = cmd };
                    }
                    newButton.DroppedOnto += OnOrbitalButtonDroppedOnto;
                    Children.Add(newButton);
                    ++numButtons;
                }
            }
            //if the number of ButtonItems is less than the number of buttons
            // add buttons of Empty Type
            ItemsSource.CollectionChanged -= CollectionModified;
            // Fills the remaining slots with placeholder items that are also appended to
            // ItemsSource, with CollectionModified detached so these adds are not reported to this
            // panel. For example, with MaxItems 8 and 5 items, placeholders "5", "6" and "7" are
            // added, and a later rebuild finds 8 items and adds none.
            for (int i = numButtons; i < MaxItems; ++i)
            {
                var newButton = new OrbitalButton() { CommandItem = new OrbitalMenuCommandItem() { CommandIdentifier = "" + i } };
                newButton.DroppedOnto += OnOrbitalButtonDroppedOnto;
                ItemsSource.Add(newButton.CommandItem);
                Children.Add(newButton);
            }
            ItemsSource.CollectionChanged += CollectionModified;
        }

        protected override void UpdateVisualItems()
        {
            if (Children.Count == 0)
                return;

            double startAngle = Model.StartAngle;
            double endAngle = Model.EndAngle;

            OrbitalMenuHelper.SetupStartEndAngle(ref startAngle, ref endAngle, Model.SmallAngle);

            // The arc is split by MaxItems rather than by the source count. For example, with
            // MaxItems 6 and a range of 0 to 180, dA is 30 and the buttons span 0–30, 30–60 and so
            // on, all at Model.Radius.
            double dA = (endAngle - startAngle) / MaxItems;
            double angle = startAngle;

            double newRadius = Model.Radius;

            foreach (OrbitalButton b in Children)
            {
                // Forces a WPF layout pass on the button before its angles and radius are
                // assigned.
                b.UpdateLayout();
                SetButtonProperties(b, Model, angle, angle + dA, newRadius);
                angle += dA;
            }
        }

    }

    public class OrbitalSubMenuPanel : OrbitalItemsPanel
    {
        public OrbitalSubMenuPanel() : base()
        {
            AllowDrop = false;
        }

        protected override void UpdateVisualItems()
        {
            double startAngle = Model.StartAngle,
                endAngle = Model.EndAngle;

            OrbitalMenuHelper.SetupStartEndAngle(ref startAngle, ref endAngle, Model.SmallAngle);

            // The first ring holds at most subMenuItemsLevelCounts[0] buttons, or fewer when there
            // are fewer children.
            int numButtonsPerLevel = (OrbitalMenuHelper.subMenuItemsLevelCounts[0] > Children.Count) ? Children.Count : OrbitalMenuHelper.subMenuItemsLevelCounts[0];

            double angleRange = endAngle - startAngle;
            double dA = (angleRange / numButtonsPerLevel);
            double angle = startAngle;
            double newRadius = Model.Radius;

            int inlevel = 0;
            int level = 1;
            for (int i = 0; i < Children.Count; ++i)
            {
                OrbitalButton b = Children[i] as OrbitalButton;
                // When a ring is full, the next ring sits one Thickness further out and restarts
                // at startAngle. Its capacity is the next table entry, capped at the children
                // still left, so the last ring spreads its buttons over the whole range. For
                // example, with counts {4, 6}, 7 children and a range of 0 to 120, the first ring
                // gets 4 buttons 30 apart and the second gets min(6, 3) = 3 buttons 40 apart.
                if (inlevel >= numButtonsPerLevel)
                {
                    numButtonsPerLevel = OrbitalMenuHelper.subMenuItemsLevelCounts[level];
                    ++level;
                    inlevel = 0;
                    newRadius += Model.Thickness;

                    if ((numButtonsPerLevel) > (Children.Count - i))
                        numButtonsPerLevel = (Children.Count - i);
                    angle = startAngle;
                    dA = angleRange / numButtonsPerLevel;
                }

                b.UpdateLayout();
                SetButtonProperties(b, Model, angle, angle + dA, newRadius);
                angle += dA;
                ++inlevel;
            }
        }
    }

    public class OrbitalMenuPanel : OrbitalItemsPanel
    {
        public OrbitalMenuPanel() : base()
        {
            AllowDrop = false;
        }

        protected override void UpdateChildren()
        {
            Children.Clear();
            // Each item becomes an expandable button with no null check on ItemsSource, so a
            // source must be set before this runs.
            foreach (var commandItem in ItemsSource)
            {
                var button = new ExpandableOrbitalButton() { CommandItem = commandItem };
                Children.Add(button);
            }
        }

        protected override void UpdateVisualItems()
        {
            double startAngle = Model.StartAngle;
            double endAngle = Model.EndAngle;
            OrbitalMenuHelper.SetupStartEndAngle(ref startAngle, ref endAngle, Model.SmallAngle);
            // Dividing by ItemsSource.Count matches the number of children built above. The
            // overload without a radius places every button on one ring.
            double dA = (endAngle - startAngle) / ItemsSource.Count;
            double baseAngle = startAngle;
            
            foreach(OrbitalButton button in Children)
            {
                button.UpdateLayout();
                SetButtonProperties(button, Model, baseAngle, baseAngle + dA);
                baseAngle += dA;
            }
        }

        protected override void OnSelectionChanged(DependencyPropertyChangedEventArgs e)
        {
            foreach (OrbitalButton item in Children)
            {
                // Selection is matched by reference. The selected button gets the "Selected" style
                // resource and every other button gets the plain one.
                if (item.CommandItem == Selection)
                    item.Style = FindResource("GreyOrbitalCategoryMenuButtonSelected") as System.Windows.Style;
                else
                    item.Style = FindResource("GreyOrbitalCategoryMenuButton") as System.Windows.Style;
            }
        }
    }

    public class MultiLevelOrbitalItemsPanel : OrbitalItemsPanel
    {
        private StyleConverter _styleConverter;

        public MultiLevelOrbitalItemsPanel() : base()
        {
            _styleConverter = new StyleConverter();
        }

        protected override void UpdateChildren()
        {
            Children.Clear();

            // The ring index is tracked only so the padding step knows how many slots remain in
            // the last ring; capacities come from OrbitalMenuHelper.levelCounts.
            int level = 0;
            int numButtonsInLevel = 0;

            if (ItemsSource == null)
                return;

            if (ItemsSource.Count > 0)
            {
                foreach(var cmdItem in ItemsSource)
                {
                    if (numButtonsInLevel >= OrbitalMenuHelper.levelCounts[level])
                    {
                        ++level;
                        numButtonsInLevel = 0;
                    }
                    OrbitalButton newButton;
                    if((cmdItem.ChildrenCommands != null) && (cmdItem.ChildrenCommands.Count > 0))
                    { 
                        newButton = new ExpandableOrbitalButton() { CommandItem = cmdItem };
                        newButton.CommandParameter = newButton;
                    }
                    else
                    {
                        newButton = new OrbitalButton() { CommandItem = cmdItem };
                    }
                    newButton.DroppedOnto += OnOrbitalButtonDroppedOnto;
                    Children.Add(newButton);
                    ++numButtonsInLevel;
                }
            }
            //if the number of ButtonItems is less than the number of buttons
            // add buttons of Empty Type
            ItemsSource.CollectionChanged -= CollectionModified;
            // Pads the current ring to its capacity. For example, with levelCounts {6, 10} and 8
            // items, ring 0 takes 6, ring 1 holds 2, and placeholders "2" to "9" are added, giving
            // 16. An empty source gets levelCounts[0] placeholders.
            for (int i = numButtonsInLevel; i < OrbitalMenuHelper.levelCounts[level]; ++i)
            {
                var newButton = new OrbitalButton() { CommandItem = new OrbitalMenuCommandItem() { CommandIdentifier = "" + i } };
                newButton.DroppedOnto += OnOrbitalButtonDroppedOnto;
                ItemsSource.Add(newButton.CommandItem);
                Children.Add(newButton);
            }
            ItemsSource.CollectionChanged += CollectionModified;
        }

        protected override void UpdateVisualItems()
        {
            if (Children.Count == 0) return;

            int numButtonsInLevel = 0;
            int level = 1;
            
            double startAngle = Model.StartAngle;
            double endAngle = Model.EndAngle;

            OrbitalMenuHelper.SetupStartEndAngle(ref startAngle, ref endAngle, Model.SmallAngle);
            // Here ring capacities come from how many ButtonWidth divisions fit, not from
            // levelCounts. Each fit is measured at the ring's radius plus one Thickness, which is
            // why level starts at 1.
            int numButtonsPerLevel = OrbitalMenuHelper.GetNumberOfFittingDivisions(startAngle, endAngle, Model.SmallAngle,
                                        Model.Radius + Model.Thickness, OrbitalMenuHelper.ButtonWidth);
            double angleRange = endAngle - startAngle;
            double dA = angleRange / numButtonsPerLevel;
            double angle = startAngle;

            double newRadius = Model.Radius;

            foreach (OrbitalButton b in Children)
            {
                if (numButtonsInLevel >= numButtonsPerLevel)
                {
                    ++level;
                    numButtonsInLevel = 0;
                    numButtonsPerLevel = OrbitalMenuHelper.GetNumberOfFittingDivisions(startAngle, endAngle,
                                                Model.SmallAngle, Model.Radius + level * Model.Thickness,
                                                OrbitalMenuHelper.ButtonWidth);
                    dA = angleRange / numButtonsPerLevel;
                    // Each new ring moves one Thickness outward and restarts at startAngle with an
                    // angle step recomputed for its own capacity.
                    newRadius += Model.Thickness;
                    angle = startAngle;
                }

                b.UpdateLayout();
                SetButtonProperties(b, Model, angle, angle + dA, newRadius);
                angle += dA;
                ++numButtonsInLevel;
            }
        }

        /// <summary>
        /// Lets Panel.ZIndex be set through binding or styling. The change callback copies the
        /// value onto the attached ZIndex, and since it runs only on a change, the default value
        /// itself is never copied.
        /// </summary>
        public int BindableZIndex
        {
            get { return (int)GetValue(BindableZIndexProperty); }
            set { SetValue(BindableZIndexProperty, value); }
        }

        // Using a DependencyProperty as the backing store for BindableZIndex.
        // This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BindableZIndexProperty =
            DependencyProperty.Register("BindableZIndex", typeof(int), typeof(OrbitalItemsPanel),
            new FrameworkPropertyMetadata(893, OnZIndexChanged));

        private static void OnZIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MultiLevelOrbitalItemsPanel).OnZIndexChanged(e);
        }

        protected virtual void OnZIndexChanged(DependencyPropertyChangedEventArgs e)
        {
            Panel.SetZIndex(this, BindableZIndex);
        }

        /// <summary>
        /// The sender is expected to be a DragDropModel, and any other sender is ignored. The
        /// dragged and dropped items swap places in ItemsSource, with CollectionModified detached
        /// during the swap and a single UpdateAll afterwards. For example, dragging A onto C in [A,
        /// B, C] gives [C, B, A]. If either item is not in the source, only the side that is found
        /// is written.
        /// </summary>
        protected void OnOrbitalButtonDroppedOnto (object sender, EventArgs e)
        {
            var dragDropModel = sender as DragDropModel;
            if(dragDropModel != null)
            {
                if (dragDropModel.DraggedCommandItem != dragDropModel.DroppedCommandItem)
                {
                    var draggedCmndItemsIndex = ItemsSource.IndexOf(dragDropModel.DraggedCommandItem);
                    var droppedCmndItemsIndex = ItemsSource.IndexOf(dragDropModel.DroppedCommandItem);
                    
                    ItemsSource.CollectionChanged -= CollectionModified;
                    if(droppedCmndItemsIndex >=0)
                        ItemsSource[droppedCmndItemsIndex] = dragDropModel.DraggedCommandItem;
                    if(draggedCmndItemsIndex >=0)
                        ItemsSource[draggedCmndItemsIndex] = dragDropModel.DroppedCommandItem;
                    ItemsSource.CollectionChanged += CollectionModified;
                    UpdateAll();
                }
            }

        }

        protected override void OnSelectionChanged(DependencyPropertyChangedEventArgs e)
        {
            foreach (OrbitalButton item in Children)
            {
                // The StyleConverter picks each button's style from whether its item is the
                // current selection.
                item.Style = (System.Windows.Style)_styleConverter.Convert(item.CommandItem == Selection, typeof(OrbitalButton), item, CultureInfo.InvariantCulture);
            }
        }
    }
}
