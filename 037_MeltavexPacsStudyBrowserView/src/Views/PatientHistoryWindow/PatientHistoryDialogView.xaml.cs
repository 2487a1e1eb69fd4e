/*
 * Opens a patient-history window for a study when a mediator message asks for one. It keeps every
 * open window in a static list so that later "study closed" and "visibility" messages can find the
 * right one. LoadPatientHistory builds the window from the preferences in the message and shows it
 * either modally or not. On Loaded the window restores its docking, grid and grouping layout, then
 * announces its primary study on an internal mediator channel keyed by its own hash code. On
 * Closing it unregisters, sends back its current geometry and layouts, leaves the list and reports
 * that it has closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.PatientHistoryWindow;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Report;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.ViewModels;
using Meltavex.Pacs.StudyBrowserView.ViewModels.PatientHistoryWindow;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Series;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Studies;
using Meltavex.Pacs.StudyBrowserView.Views.Reports;
using Meltavex.Pacs.StudyBrowserView.Views.Series;
using Meltavex.Pacs.StudyBrowserView.Views.Studies;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using Size = System.Drawing.Size;

namespace Meltavex.Pacs.StudyBrowserView.Views.PatientHistoryWindow
{
    /// <summary>
    /// Interaction logic for PatientHistoryDialogView.xaml
    /// </summary>
    ///
    // ReSharper disable once InconsistentNaming -- surpress naming warning here
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public partial class PatientHistoryDialogView : Window
    {
        #region Instance Variables

        /// <summary>
        /// Every open history window is listed here. A window is added before it is shown and
        /// removed in its Closing handler, so the static message handlers can search this list.
        /// </summary>
        private static readonly List<PatientHistoryDialogView> _Instances = new List<PatientHistoryDialogView>();

        /// <summary>
        /// Layout preferences passed in at creation. They are applied on Loaded, and their docking
        /// string is the fallback when the current docking layout cannot be serialized.
        /// </summary>
        private PatientHistoryWindowSharedPreferences _sharedPreferencesAtCreationTime;
        private PatientHistoryWindowInstancePreferences _instancePreferences;
        private BrowserStudyModel _study;
        /// <summary>
        /// This window's hash code, used as the key on the internal mediator so that messages go
        /// only between this window and its own child views.
        /// </summary>
        private readonly int _context;
        private bool _modal;
        private string _patientKey;

        #endregion

        public PatientHistoryDialogView()
        {
            // CreationContext.Value holds this window's hash code while InitializeComponent runs,
            // so controls created from the XAML read this window's context. It is reset to 1
            // afterwards.
            _context = CreationContext.Value = GetHashCode();
            // ReportView takes its creation context from a separate static. That static is also
            // filled before InitializeComponent so report views built inside this window carry the
            // same hash code.
            ReportView.CreationContext = new ReportViewCreationContext
                                  {
                                      CreationType = ReportViewCreationType.PatientHistoryDialogView, 
                                      HashCodeContext = GetHashCode()
                                  };
            InitializeComponent();
            DataContext = new PatientHistoryDialogViewModel();       

            // Resets the shared static once the child controls exist, so windows created later do
            // not inherit this window's context.
            CreationContext.Value = 1;

            // Register for internal messages (needs _context to be set first)
            PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.StudyOpened, _context, OnStudyOpened);
        }

        #region Static Helpers

        /// <summary>
        /// Registers the static handlers that create windows, show or hide them, and close them.
        /// These handlers do nothing until this method has been called.
        /// </summary>
        public static void RegisterForMessages()
        {
            // Register for PatientHistory Window messages
            PatientHistoryIncomingMediator.Instance.Register(PatientHistoryIncomingMessages.PatientHistoryRequested, 0, LoadPatientHistory);
            PatientHistoryIncomingMediator.Instance.Register(PatientHistoryIncomingMessages.FormVisibilityChanged, 0, OnStudyVisibilityChanged);

            // Register for external messages
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.StudyClosed, OnStudyClosed, null);
        }

        #endregion

        #region Docking

        /// <summary>
        /// For each pane, counts the panes in its group that are both pinned and not hidden.
        /// Example: a group holding one pinned, visible pane gets a collapsed tab and cannot be
        /// closed. With two such panes, both tabs are shown and both can be closed.
        /// </summary>
        private void UpdateDockingTabVisibility()
        {
            foreach (var pane in RadDocking.Panes)
            {
                var paneGroup = pane.PaneGroup;

                var numOfVisiblePanes = 0;
                // A pane with no group is left with a count of 0, but the null check below still
                // shows its tab.
                if (paneGroup != null)
                {
                    foreach (var vPane in paneGroup.EnumeratePanes())
                    {
                        if (!vPane.IsHidden && vPane.IsPinned)
                        {
                            numOfVisiblePanes++;
                        }
                    }
                }

                // If we do not have a pane group or we have more than one pane, show
                // the tab and enable the close button.
                if (paneGroup == null || numOfVisiblePanes > 1 || !pane.IsPinned)
                {
                    pane.Visibility = Visibility.Visible;
                    pane.CanUserClose = true;
                }
                else
                {
                    // Otherwise hide the tab and disable the close button
                    pane.Visibility = Visibility.Collapsed;
                    pane.CanUserClose = false;
                }

            }
        }

        /// <summary>
        /// Attached on Loaded to LayoutChangeEnded, Pin and Unpin, so tab visibility is recomputed
        /// after every docking change.
        /// </summary>
        private void RadDockingLayoutUpdated(object sender, EventArgs e)
        {
            UpdateDockingTabVisibility();
        }
        #endregion

        #region Events

        /// <summary>
        /// Closes only the first window whose study matches and then stops. The return also ends
        /// the foreach before Close, through its Closing handler, removes that window from
        /// _Instances.
        /// </summary>
        private static void OnStudyClosed(object obj)
        {
            var message = obj as UniqueStudyIdentifier;
            if(message != null)
            {
                foreach (var f in _Instances)
                {
                    if (f.IsForStudy(message))
                    {
                        f.Close();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Hidden keeps the window and its state alive, so a later message can make it visible
        /// again.
        /// </summary>
        private static void OnStudyVisibilityChanged(object obj)
        {
            var message = obj as PatientHistoryVisibilityMessage;
            if (message != null)
            {
                foreach (var f in _Instances)
                {
                    if (f.IsForStudy(message.StudyIdentifier))
                    {
                        f.Visibility = message.Visible ? Visibility.Visible : Visibility.Hidden;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// A window matches only when both the StudyUID and the PatientGroup equal those of the
        /// study it was created for.
        /// </summary>
        private bool IsForStudy(UniqueStudyIdentifier studyId)
        {
            return studyId.StudyUID == _study.StudyUID && studyId.PatientGroup == _study.PatientGroup;
        }

        /// <summary>
        /// The object initializer sets the fields after the constructor has run but before Show, so
        /// Loaded already sees _study and the preferences.
        /// </summary>
        private static void LoadPatientHistory(object obj)
        {
            // Unbox our message
            var loadMsg = obj as LoadPatientHistoryMessage;
            if (loadMsg != null)
            {
                var theForm = new PatientHistoryDialogView
                {
                    Title = string.Format(Strings.PatientHistoryAndPatientName, loadMsg.Study.LastName, loadMsg.Study.FirstName), 
                    _study = loadMsg.Study, 
                    _sharedPreferencesAtCreationTime = loadMsg.SharedPrefs,
                    _instancePreferences = loadMsg.InstancePrefs, 
                    _modal = loadMsg.Modal, 
                    _patientKey = loadMsg.InstancePrefs.PatientKey,
                    Left = loadMsg.InstancePrefs.Location.X,
                    Top = loadMsg.InstancePrefs.Location.Y,
                    Width = loadMsg.InstancePrefs.Size.Width,
                    Height = loadMsg.InstancePrefs.Size.Height
                };
                // The window is added before it is shown, so it can be found by the other handlers
                // while a modal dialog is open.
                _Instances.Add(theForm);

                AutomationOutgoingMediator.Instance.NotifyColleagues(AutomationOutgoingMessages.PatientHistoryDialogCreated, theForm);

                var vm = theForm.DataContext as PatientHistoryDialogViewModel;
                if(vm != null)
                {                    
                    // The "select a study" prompt is shown only in modal windows, which close as
                    // soon as a study is opened.
                    vm.SelectStudyMessageVisibility = loadMsg.Modal ? Visibility.Visible : Visibility.Collapsed;
                }

                // set modal/show accordingly
                if (loadMsg.Modal)
                {
                    // NOTE: ShowDialog blocks until the dialog is closed, 
                    // and so must go after the other calls that need 
                    // to happen when the form is shown.
                    theForm.ShowDialog();
                }
                else
                {
                    // Show returns at once, so the owner assignment below runs while a non-modal
                    // window is open.
                    theForm.Show();
                }

                // Set window parent as main form
                var tmpWindow = new WindowInteropHelper(theForm);
                // The owner handle is set only when ParentWindow is a WinForms Form. For any other
                // value the window keeps no owner.
                var form = loadMsg.InstancePrefs.ParentWindow as System.Windows.Forms.Form;
                if (form != null)
                {
                    tmpWindow.Owner = form.Handle;
                }                
            }
        }

        /// <summary>
        /// Applies, in order, the docking layout, then the study grid's columns and sort, then the
        /// series grid's columns and sort, then the study-relationship grouping.
        /// </summary>
        private void LoadPreferences(PatientHistoryWindowSharedPreferences sharedPrefs)
        {
            LoadDockSettings(sharedPrefs.DockingPreferences);

            StudiesView.PatientHistoryStudiesGrid.UpdateGridLayout(sharedPrefs.GridPreferences.PatientHistoryGridLayout);
            ((PatientStudyGridViewModel)StudiesView.PatientHistoryStudiesGrid.DataContext).UpdateSortPriorityFromPreferences
                (sharedPrefs.GridPreferences.PatientHistoryFirstPriority, sharedPrefs.GridPreferences.PatientHistorySecondPriority);

            SeriesInfoView.UpdateGridLayout(sharedPrefs.GridPreferences.SeriesGridLayout);
            ((SeriesViewModel)SeriesInfoView.DataContext).UpdateSortPriorityFromPreferences
                (sharedPrefs.GridPreferences.SeriesFirstPriority, sharedPrefs.GridPreferences.SeriesSecondPriority);

            StudiesView.SetGroupByRelationship(sharedPrefs.GroupByStudyRelationship);
        }

        /// <summary>
        /// A null or empty string leaves the docking layout defined in the XAML.
        /// </summary>
        private void LoadDockSettings(string dockingPreferences)
        {
            if (String.IsNullOrEmpty(dockingPreferences))
            {
                return;
            }

            try
            {
                // The string is written into a memory stream, because RadDocking loads its layout
                // from a stream.
                var stream = new MemoryStream();

                using (var sw = new StreamWriter(stream))
                {
                    sw.Write(dockingPreferences);
                    sw.Flush();
                    // Writing leaves the stream position at the end, so it is rewound before the
                    // layout is read back.
                    stream.Position = 0;
                    RadDocking.LoadLayout(stream);
                }
            }
            catch(Exception)
            {
                // Do nothing - this means there's an issue with the preferences...
                // Either the docking version isn't the same, or they're corrupt.  In either case,
                // we want to just kick to the defaults, so we do nothing here.
            }
        }

        /// <summary>
        /// The layout handlers are attached only after LoadLayout has run. The explicit
        /// UpdateDockingTabVisibility call then covers the restored layout.
        /// </summary>
        private void PatientHistoryDialogOnLoaded(object sender, RoutedEventArgs e)
        {
            LoadPreferences(_sharedPreferencesAtCreationTime);
            // Child views listening on this window's context receive the primary study here.
            PatientHistoryInternalMediator.Instance.NotifyColleagues(PatientHistoryInternalMessages.PrimaryStudyAvailable, _context, _study);
            RadDocking.LayoutChangeEnded += RadDockingLayoutUpdated;
            RadDocking.Pin += RadDockingLayoutUpdated;
            RadDocking.Unpin += RadDockingLayoutUpdated;
            UpdateDockingTabVisibility();
        }

        /// <summary>
        /// Child views are told to unregister first. Settings are saved while the controls still
        /// exist, then the window leaves _Instances and reports closure with its accession, or ""
        /// when there is no study, and its patient key.
        /// </summary>
        private void PatientHistoryDialogOnClosing(object sender, CancelEventArgs e)
        {
            PatientHistoryInternalMediator.Instance.NotifyColleagues(PatientHistoryInternalMessages.UnRegisterMessages, _context, _context);
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.StudyOpened, _context);
            
            SaveSettings();

            _Instances.Remove(this);

            var msg = new ClosePatientHistoryMessage
            {
                Accession = _study != null ? _study.Accession : "",
                PatientKey = _patientKey
            };
            PatientHistoryOutgoingMediator.Instance.NotifyColleagues(PatientHistoryOutgoingMessages.PatientHistoryDialogClosed, msg);
        }

        /// <summary>
        /// Only modal windows close when a study is opened from them. Non-modal windows stay open.
        /// </summary>
        private void OnStudyOpened(object obj)
        {
            if (_modal)
            {
                Close();
            }
        }

        #endregion

        #region Preferences

        /// <summary>
        /// Left and Top become floats and Width and Height are truncated to int, so a width of
        /// 812.7 is saved as 812. The shared preferences are rebuilt from the current grids and
        /// docking layout, with Schema set to 1.
        /// </summary>
        private void SaveSettings()
        {
            _instancePreferences.Location = new PointF { X = (float)Left, Y = (float)Top };
            _instancePreferences.Size = new Size { Width = (int)Width, Height = (int)Height };

            var msg = new SavePatientHistorySettingsMessage
            {
                InstancePrefs = _instancePreferences,
                SharedPrefs =
                    new PatientHistoryWindowSharedPreferences
                    {
                        GridPreferences =
                            new DataGridDisplayPreferences
                            {
                                PatientHistoryGridLayout = StudiesView.PatientHistoryStudiesGrid.GetColumnInfo(),
                                PatientHistoryFirstPriority = StudiesView.PatientHistoryStudiesGrid.Model.FirstSortPriority,
                                PatientHistorySecondPriority = StudiesView.PatientHistoryStudiesGrid.Model.SecondSortPriority,
                                SeriesGridLayout = SeriesInfoView.GetColumnInfo(),
                                SeriesFirstPriority = SeriesInfoView.Model.FirstSortPriority,
                                SeriesSecondPriority = SeriesInfoView.Model.SecondSortPriority
                            },
                        GroupByStudyRelationship = StudiesView.GetGroupByRelationship(),
                        Schema = 1,
                        DockingPreferences = GetDockingPreferences()
                    }
            };
            PatientHistoryOutgoingMediator.Instance.NotifyColleagues(PatientHistoryOutgoingMessages.UpdatePatientHistoryDialogSettings, msg);
        }

        /// <summary>
        /// Serializes the current docking layout to a string. If that fails for any reason, it
        /// returns the string from creation time, which may itself be null or empty.
        /// </summary>
        private string GetDockingPreferences()
        {
            string dockingPreferences;
            var stream = new MemoryStream();
            try
            {
                RadDocking.SaveLayout(stream);
                // SaveLayout leaves the position at the end of the stream, so it is rewound before
                // reading.
                stream.Position = 0;

                using (var reader = new StreamReader(stream))
                {
                    dockingPreferences = reader.ReadToEnd();
                }
            }
            catch
            {
                // Fallback to the last used values, if any
                dockingPreferences = _sharedPreferencesAtCreationTime.DockingPreferences;
            }

            return dockingPreferences;
            }

        #endregion
    }
}
