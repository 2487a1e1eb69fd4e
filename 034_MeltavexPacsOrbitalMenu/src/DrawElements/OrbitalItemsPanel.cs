using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.Pacs.OrbitalMenu.ViewModels;

namespace Meltavex.Pacs.OrbitalMenu.DrawElements
{
    /// <summary>
    /// OrbitalItemsPanel - class handles base logic for the OrbitalArcMenus
    /// This class handles changes to model, changes to ItemSource, containers, children etc.
    /// This class also is responsible for calling the initial object positions and sizes.
    /// </summary>
    public class OrbitalItemsPanel : Canvas
    {
        /// <summary>
        /// Children is cleared so only buttons generated from ItemsSource ever appear; ClipToBounds
        /// false lets arcs draw past the canvas edge.
        /// </summary>
        public OrbitalItemsPanel()
        {
            //Clear any children created by the markup to start with
            this.Children.Clear();
            this.ClipToBounds = false;
        }

        /// <summary>
        /// Throws InvalidCastException if DataContext is set to anything other than an
        /// OrbitalMenuViewModel.
        /// </summary>
        public OrbitalMenuViewModel ViewModel => (OrbitalMenuViewModel)DataContext;

        public OrbitalMenuCommandItem Selection
        {
            get { return (OrbitalMenuCommandItem)GetValue(SelectionProperty); }
            set { SetValue(SelectionProperty, value); }
        }

        /// <summary>
        /// Changing Selection only invokes the virtual OnSelectionChanged; the base panel does not
        /// redraw for it.
        /// </summary>
        public static readonly DependencyProperty SelectionProperty =
            DependencyProperty.Register
            (
                "Selection",
                typeof(OrbitalMenuCommandItem),
                typeof(OrbitalItemsPanel),
                new FrameworkPropertyMetadata(
                    null,
                    new PropertyChangedCallback(OnSelectionChanged)
                )
            );

        /// <summary>
        /// This callback is invoked when the SelectionProperty changes.
        /// This callback provides no action but to invoke the overidable virtual.  Derived classes may then override OnSelectionChanged
        /// </summary>
        /// <param name="d">The DependencyObject on which the property has changed value.</param>
        /// <param name="e"> Event data that is issued by any event that tracks changes to the effective value of this property.</param>
#pragma warning disable CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)
        private static void OnSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
#pragma warning restore CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)
        {
            OrbitalItemsPanel panel = (OrbitalItemsPanel)d;
            panel.OnSelectionChanged(e);
        }

        /// <summary>
        /// This callback is invoked when the SelectionProperty changes.  Base class provides no action.  Derived classes may override this method.
        /// </summary>
        /// <param name="e"> Event data that is issued by any event that tracks changes to the effective value of this property.</param>
        protected virtual void OnSelectionChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Retrieves or sets Maximum supported items for the arc control.  Although OrbitalArcMenu can support more button-items, the max is
        /// set at 8, because of item space and readability issues.  Users can set this number as low as '1'.
        /// </summary>

        public int MaxItems
        {
            get { return (int)GetValue(MaxItemsProperty); }
            set { SetValue(MaxItemsProperty, value); }
        }

        /// <summary>
        /// Defaults to 8; the shown code never enforces this limit, so any use of it belongs to
        /// derived classes.
        /// </summary>
        public static readonly DependencyProperty MaxItemsProperty =
            DependencyProperty.Register
            (
                "MaxItems",
                typeof(int), typeof(OrbitalItemsPanel),
                new FrameworkPropertyMetadata(
                    8
                )
            );
        /// <summary>
        /// Returns or sets the ItemSource collection of ArcButtons in OrbitalMenu.
        /// </summary>
        public ObservableCollection<OrbitalMenuCommandItem> ItemsSource
        {
            get { return (ObservableCollection<OrbitalMenuCommandItem>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The default collection is one instance created at registration and shared by every panel
        /// that never sets ItemsSource.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
                "ItemsSource",
                typeof(ObservableCollection<OrbitalMenuCommandItem>),
                typeof(OrbitalItemsPanel),
                new FrameworkPropertyMetadata(
                    new ObservableCollection<OrbitalMenuCommandItem>(),
                    new PropertyChangedCallback(OnItemsSourceChanged)
                    ));

        /// <summary>
        /// Sets the ItemSource collection of ArcButtons in OrbitalMenu.
        /// </summary>
        /// <param name="d">The DependencyObject on which the property has changed value.</param>
        /// <param name="e"> Event data that is issued by any event that tracks changes to the effective value of this property.</param>
#pragma warning disable CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)
        static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
#pragma warning restore CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)
        {
            OrbitalItemsPanel panel = (OrbitalItemsPanel)d;

            ObservableCollection<OrbitalMenuCommandItem> oldValue = (ObservableCollection<OrbitalMenuCommandItem>)e.OldValue;
            ObservableCollection<OrbitalMenuCommandItem> newValue = (ObservableCollection<OrbitalMenuCommandItem>)e.NewValue;

            // Setting ItemsSource to null without a binding empties the old collection, which also
            // clears it for any other holder of that collection.
            if (e.NewValue == null && !BindingOperations.IsDataBound(d, OrbitalItemsPanel.ItemsSourceProperty))
            {
                oldValue.Clear();
                oldValue.CollectionChanged -= new NotifyCollectionChangedEventHandler(panel.CollectionModified);
            }
            else
            {
                //Menu collections have changed, subscribe to item changes
                oldValue.CollectionChanged -= new NotifyCollectionChangedEventHandler(panel.CollectionModified);
                // Reassigning the local only changes which collection the next line subscribes to;
                // the dependency property already holds newValue.
                oldValue = newValue;
                // The old collection is unsubscribed first so that swapping sources does not leave
                // a stale handler that rebuilds this panel.
                oldValue.CollectionChanged += new NotifyCollectionChangedEventHandler(panel.CollectionModified);
            }
            //fire off overridable OnItemsSourceChanged event for derived classes.
            panel.OnItemsSourceChanged(e);
        }

        /// <summary>
        /// CollectionModified - handler for onCollection changed on ItemsSource .  This method will relay to the virtual OnItemsSourceChanged()
        /// so derived classes may take action, while the base class uses this module to update the children.
        /// </summary>
        /// <param name="sender">Object that raised the CollectionChanged event</param>
        /// <param name="e">NotifyCollectionChangedEventArgs change event type</param>
        protected virtual void CollectionModified(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove, move or reset rebuilds every button, so the cost grows with the
            // item count on each change.
            OnItemsSourceChanged(new DependencyPropertyChangedEventArgs());
        }

        /// <summary>
        /// This callback is invoked when the ItemSourceProperty changes for this instance.  This base class implementation subscribes to CollectionChanged event
        /// to keep the ItemsSource(menu data) and UI synchronized.
        /// </summary>
        /// <param name="e"> Event data that is issued by any event that tracks changes to the effective value of this property.</param>
        protected virtual void OnItemsSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // Children must be regenerated before UpdateVisualItems so derived styling sees the
            // current buttons.
            UpdateAll(); //make sure the Children is updated as well.
        }

        public ArcModel Model
        {
            get { return (ArcModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register(
                "Model",
                typeof(ArcModel),
                typeof(OrbitalItemsPanel),
                new FrameworkPropertyMetadata(
                    new ArcModel(),
                    new PropertyChangedCallback(OnModelChanged)
                ));


        /// <summary>
        ///  OnModelChanged - collaboration callback for when content model changes
        /// </summary>
#pragma warning disable CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)
        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
#pragma warning restore CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)
        {
            OrbitalItemsPanel panel = (OrbitalItemsPanel)d;

            // When the new value is null and unbound, the old model is reset in place rather than
            // replaced.
            ArcModel oldModel = (ArcModel)e.OldValue;
            ArcModel newModel = (ArcModel)e.NewValue;

            if (e.NewValue == null && !BindingOperations.IsDataBound(d, OrbitalItemsPanel.ModelProperty))
            {
                oldModel.ResetToDefaults();
            }
            else
            {
                // Only the local changes here; the panel keeps the new model through the
                // dependency property.
                oldModel = newModel;
            }
            panel.OnModelChanged(e);
        }

        /// <summary>
        /// This callback is invoked when the ModelProperty changes for this instance.
        /// This base class implementation will keep the model updated and then call UpdateLayout
        /// to re-render the control ActualSizes and positions.
        /// </summary>
        protected virtual void OnModelChanged(DependencyPropertyChangedEventArgs e)
        {
            // A model change keeps the existing buttons and only restyles and relayouts them.
            UpdateVisualItems();
            this.UpdateLayout();
        }

        /// <summary>
        /// UpdateAll - Utility method to update all automatically adjusting properties of the control (based on other state changes).
        /// This method may be overridden in derived classes.
        /// </summary>
        protected virtual void UpdateAll()
        {
            // Order matters: rebuild buttons, then style them, then force a synchronous layout
            // pass.
            UpdateChildren();
            UpdateVisualItems();
            this.UpdateLayout();
        }

        /// <summary>
        /// UpdateChildren, this method destroys and regenerates the UIElements to match the ItemSource data.
        /// Of worth, unlike the ItemsControl base class, this class doesn't need to create containers, as we iterate
        /// through the collection and create our custom ArcButtons.
        /// </summary>
        protected virtual void UpdateChildren()
        {
            // Existing buttons are discarded, so any state held on an OrbitalButton is lost on
            // every rebuild.
            this.Children.Clear();

            foreach (OrbitalMenuCommandItem item in ItemsSource)
            {
                OrbitalButton button = new OrbitalButton() { CommandItem = item };
                this.Children.Add(button);
            }
        }

        /// <summary>
        /// UpdateVisualItems - This method is declared in OrbitalItemsPanel base to do styling and sizing changes
        /// every loop through the rendering function. No action is done in this base class.  Dervied classes may override this
        /// for additional actions every loop through the measure/arrange.
        /// </summary>
        protected virtual void UpdateVisualItems()
        {
        }

        /// <summary>
        /// Uses the model's own radius, convenient when every ring shares the same radius.
        /// </summary>
        protected void SetButtonProperties(OrbitalButton button, ArcModel model, double startAngle, double endAngle)
        {
            SetButtonProperties(button, model, startAngle, endAngle, model.Radius);
        }

        protected void SetButtonProperties(OrbitalButton button, ArcModel model, double startAngle, double endAngle, double radius)
        {
            // Visibility, centre and thickness come from the panel's Model property, not the model
            // argument; only radius follows the argument.
            button.Visibility = Model.Visibility;
            button.StartAngle = startAngle;
            button.EndAngle = endAngle;
            button.Center = Model.Center;
            button.Radius = radius;
            button.Thickness = Model.Thickness;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size resultSize = base.MeasureOverride(availableSize);
            foreach (UIElement item in Children)
            {
                // Each child gets the full available size because every arc is positioned by
                // Center and Radius, not by canvas offsets.
                item.Measure(availableSize);
            }
            return resultSize;
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement item in Children)
            {
                // All buttons share the same full rectangle, so they overlap and are told apart
                // only by their angles.
                item.Arrange(new Rect(finalSize));
            }
            return finalSize;
        }
    }
}
