#region Using directives

using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Common.ComponentModel;
using Meltavex.Instrumentation;

#endregion

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// QuickAccessControl is a combo box drawn on the toolstrip for applying hanging protocols from a drop down list.
    /// This control is shared for both the ToolbarControl, and the MenuBarControl.    
    /// </summary>
    internal class StudyPresenterQuickAccessControl : ToolStripComboBox
    {
        /// <summary>
        /// Combo box listing hanging protocol commands. Picking an item runs its command, and the
        /// box flashes when loading and when the protocol changes.
        /// </summary>
        private IObservableEnumerable<CommandViewModel> _dataContext;
        private Timer _flashTimer;
        private int _flashCounter;
        /// <summary>
        /// A flash count of 12 gives 6 blue/original cycles after a study loads. A count of 6 gives
        /// 3 cycles on a protocol change.
        /// </summary>
        private int _maxFlash; //dynamically changed to be larger for hps being loaded
        private const int MenuFlashCountForLoadingStudy = 12;
        private const int MenuFlashCountForHpTransition = 6;
        private readonly Color _flashColor;
        private readonly Color _originalBackColor;
        private bool _ignoreSelectionChangedEvent;


        #region Constructor

        public StudyPresenterQuickAccessControl()
        {            
            _flashColor = Color.Blue;
            // The default Color is Color.Empty, so restoring it makes BackColor fall back to its
            // inherited value.
            _originalBackColor = new Color();
        }
        #endregion
        #region Disposing

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DataContext = null;
            }
            // Even if disposing is true, it is important to make sure the base implementation
            // is called after everything else is cleaned up
            // This prevents objects from being disposed prematurely.
            base.Dispose(disposing);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the data context.
        /// This is an IList of CommandViewModels that represents the collection of hanging protocol ribbon buttons that will be displayed.
        /// </summary>
        /// <value>The data context.</value>
        public IObservableEnumerable<CommandViewModel> DataContext
        {
            get { return _dataContext; }
            set
            {
                // Assigning the same collection again is a no-op, so the initial flash does not
                // restart.
                if (value != _dataContext)
                {
                    if (_dataContext != null)
                    {
                        DeinitializeDataContext(_dataContext);
                    }
                    _dataContext = value;
                    if (_dataContext != null)
                    {
                        InitializeDataContext(_dataContext);
                    }
                }
            }
        }
        #endregion

        #region Extended Control Properties

        /// <summary>
        /// Selection changes made by this code are flagged, so only a user pick runs a command. A
        /// flash starts on every change, including flagged ones.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {            
            //StartFlashing
            _maxFlash = MenuFlashCountForHpTransition; 
            StartFlashTimer();

            //With the set SelectedItem = cmd in CommandAddedToModel(cmd), double and triple events were being issued and a flag ensures that only one of these events was processed       
            if (!_ignoreSelectionChangedEvent)
            {
                //Manually execute the command
                CommandViewModel lastActiveCmd = SelectedItem as CommandViewModel;
                _ignoreSelectionChangedEvent = true;

                // The box snaps back to the currently active command. The picked command then runs
                // only if it was not already active, and the model's Active state updates the
                // selection later.
                SelectedItem = Items.Cast<CommandViewModel>().FirstOrDefault(o => o.Active);
                
                _ignoreSelectionChangedEvent = false;
                //If the command is not already the active command (meaning it was not the highlighted command in the border) then automatically execute
                //this will occur if the user clicks the down arrow next to the text box and just selects a new value
                if(lastActiveCmd != null)
                {
                    if(!lastActiveCmd.Active)
                    {
                        if(lastActiveCmd.CanExecute(null))
                        {
                            lastActiveCmd.Execute(null);
                        }
                    }
                }
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Removals are handled before additions, so a Replace swaps the item. A Reset clears
        /// everything, including any items just added from NewItems.
        /// </summary>
        private void OnModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (CommandViewModel oldItem in e.OldItems)
                {
                    CommandRemovedFromModel(oldItem);
                }
            }
            if (e.NewItems != null)
            {
                foreach (CommandViewModel newItem in e.NewItems)
                {
                    CommandAddedToModel(newItem);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                AllCommandsRemovedFromModel();
            }
        }


        private void OnFlashTimerTick(object sender, EventArgs e)
        {
            try
            {
                // After _maxFlash ticks the original colour is restored and the timer is dropped.
                // With 6, the ticks alternate blue, original, blue, original, blue, original, then
                // stop.
                if (_flashCounter >= _maxFlash)
                {
                    BackColor = _originalBackColor;
                    _flashCounter = 0;
                    _flashTimer.Stop();
                    _flashTimer = null;
                }
                else
                {
                    Color flashColor = (_flashCounter++ % 2 == 0) ? _flashColor : _originalBackColor;
                    BackColor = flashColor;
                }
            }
            catch (Exception)
            {
                // A failed tick stops flashing without restoring the colour, so it cannot throw on
                // every later tick.
                if (_flashTimer != null)
                {
                    _flashTimer.Stop();
                    _flashTimer = null;
                }
            }
        }

        private void OnCommandPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var property = e.PropertyName;
            switch (property)
            {
                case "Name":
                    {
                        UpdateCommandName(sender as CommandViewModel);
                        break;
                    }
            }
        }

        #endregion

        #region Private Methods

        //On Loading of the user control OR on opening of a study, the hanging protocol ribbon is initialized with hps from the Core and we begin flashing Blue
        private void InitializeDataContext(IObservableEnumerable<CommandViewModel> dataContext)
        {
            // Existing commands are loaded before subscribing, so changes that arrive after that
            // point are not missed.
            foreach (CommandViewModel cvm in dataContext)
            {
                CommandAddedToModel(cvm);
            }
            dataContext.CollectionChanged += OnModelCollectionChanged;

            Enabled = true;
            UpdateSize();

            //flash after loading a study
            _maxFlash = MenuFlashCountForLoadingStudy; 
            StartFlashTimer();
        }

        /// <summary>
        /// Semantically unloads all the ribbon bar items in the control when study is closed.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        private void DeinitializeDataContext(IObservableEnumerable<CommandViewModel> dataContext)
        {
            dataContext.CollectionChanged -= OnModelCollectionChanged;
            AllCommandsRemovedFromModel();
            //disable the user control when the study is closed
            Enabled = false;
        }

        /// <summary>
        /// Commands with a null Name are logged and never added or subscribed to.
        /// </summary>
        private void CommandAddedToModel(CommandViewModel cmd)
        {
            if (cmd.Name != null)
            {
                Items.Add(cmd);
            }
            else
            {                               
                Logging.Default.Warning("StudyPresenterQuickAccessControl.CommandAddedToModel Attempt to add a CommandViewModel with a null Name to combo control. cmd.Model info: " + ((cmd.Model == null) ? "Null cmd.Model" : cmd.Model.ToString()));

                return; ;
            }

            if (cmd.Active)
            {
                // The flag stops this selection from executing the command in
                // OnSelectedIndexChanged.
                _ignoreSelectionChangedEvent = true;
                SelectedItem = cmd;
                _ignoreSelectionChangedEvent = false;
            }
            cmd.PropertyChanged += OnCommandPropertyChanged;
            UpdateDropDownWidth();
            UpdateDropDownHeight();
        }

        private void CommandRemovedFromModel(CommandViewModel cmd)
        {
            cmd.PropertyChanged -= OnCommandPropertyChanged;
            Items.Remove(cmd);
        }

        private void AllCommandsRemovedFromModel()
        {
            // The items are copied before Clear so their handlers can still be detached
            // afterwards.
            var oldItems = Items.Cast<CommandViewModel>().ToList();
            Items.Clear();
            foreach (CommandViewModel oldItem in oldItems)
            {
                oldItem.PropertyChanged -= OnCommandPropertyChanged;
            }
        }

        //when you make hp changes, first your current active hp name in the ribbon should flash
        private void StartFlashTimer(int interval = 180)
        {
            // A running flash restarts from the new setting. The old timer is stopped but not
            // disposed, and _flashCounter is not reset here.
            if (_flashTimer != null)
            {
                _flashTimer.Stop();
                _flashTimer = null;
            }
            _flashTimer = new Timer { Enabled = true, Interval = interval };
            _flashTimer.Tick += OnFlashTimerTick;
        }

        /// <summary>
        /// Sizes the drop-down to the longest name by character count, not by measured pixels. The
        /// result is clamped to the parent's screen working area, with a minimum of three times the
        /// horizontal DPI, for example 288 px at 96 DPI.
        /// </summary>
        private void UpdateDropDownWidth()
        {
            int longestIndex = -1;
            for (int i = 0; i < Items.Count; i++)
            {
                if (longestIndex == -1)
                {
                    if (!string.IsNullOrEmpty((Items[i] as CommandViewModel).Name))
                    {
                        longestIndex = i;
                    }
                }
                else
                {
                    var comboItem = (Items[longestIndex] as CommandViewModel);
                    var compareItem = (Items[i] as CommandViewModel);
                    var compareItemName = compareItem.Name;
                    if (!string.IsNullOrEmpty(compareItemName) &&(compareItemName.Length > (comboItem.Name.Length)))
                    {
                        longestIndex = i;                           
                    }
                }
            }
            if (longestIndex != -1)
            {
                int dropDownWidth = TextRenderer.MeasureText((Items[longestIndex] as CommandViewModel).Name, Font).Width;

                //We need to set the dropdown width to the value that the control doesn't change its width
                var parent = GetCurrentParent();
                if (parent != null)
                {
                   if (dropDownWidth > Screen.GetWorkingArea(parent).Width)
                   {                        
                        dropDownWidth = Screen.GetWorkingArea(parent).Width;
                    }
                    //if item is tiny, make it bigger..
                    int minWidth; 
                    using (Graphics graphics = parent.CreateGraphics())
                    {
                        minWidth = ((int)graphics.DpiX) * 3;
                    }

                    //Assign item an adequate min width if it's too small
                    if (dropDownWidth < minWidth)
                    {
                        dropDownWidth = minWidth;
                    }
                }
                DropDownWidth = dropDownWidth;
            }
        }

        /// <summary>
        /// Update the height based on the height of the drop-down
        /// </summary>
        private void UpdateDropDownHeight()
        {
            int heightSum = 0; 
            foreach (CommandViewModel item in Items)
            {
                if (!string.IsNullOrEmpty(item.Name))
                {
                    heightSum += TextRenderer.MeasureText(item.Name, Font).Height;
                }
            }
            if(heightSum != 0)
            { 
                //Can be a little too low so choose a little larger
                DropDownHeight = heightSum * 2;
            }
        }

        /// <summary>
        /// Forces a re-measure of the parent toolstrip, so the combo box
        /// can appear at its correct size.
        /// </summary>
        private void UpdateSize()
        {
            var parent = GetCurrentParent();
            if (parent != null)
            {
                //The DropDownWidth is the width of the longest element in the dropdown list.  This is calculated in UpdateDropDownWidth()
                //Adding this change to the current width of the combobox makes the combobox just big enough to show the current selected combobox item.
                //Without this calculation, the combo would not have behaved predictably when the text of the combobox were to update dynamically
                //because the combobox would resize in both directions around its (x,y). Insteda the Combobox remains within fixed boundaries while
                //the text of the combobox changes.
                Size newSize = new Size(Size.Width + (DropDownWidth - parent.Size.Width),
                                        Size.Height);
                Size = newSize;
            }
        }

        /// <summary>
        /// Removing and reinserting the item at the same index makes the list redraw its new name.
        /// Reselecting while active keeps the displayed text in step.
        /// </summary>
        private void UpdateCommandName(CommandViewModel cmd)
        {
            int index = Items.IndexOf(cmd);
            Items.Remove(cmd);
            Items.Insert(index, cmd);

            if (cmd.Active)
            {
                // This is not flagged, so it goes through OnSelectedIndexChanged, which flashes
                // and reselects the active command.
                SelectedItem = cmd;
            }
        }
        #endregion
    }
}
