/*
 * Tracks registered display sets and image documents and unloads their image memory when a
 * MemoryMonitor reports pressure. The constructor starts a below-normal background thread. It does
 * this unless the process is 64-bit and the machine rates High. The thread wakes every 250 ms,
 * snapshots the registered display sets, and unloads images according to the latest status pushed
 * by OnMemoryStatusUpdated. Registration lists are guarded by their own locks. Documents and
 * display sets unregister themselves through their Disposed events. Dispose signals ExitEvent and
 * waits for the thread to finish.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Instrumentation;
using static Meltavex.Instrumentation.MemoryMonitor;
using MemoryStatus=Meltavex.Instrumentation.MemoryMonitor.MemoryStatus;
using SystemQuality=Meltavex.Instrumentation.MemoryMonitor.SystemQuality;

namespace Meltavex.Applications.PacsViewer.Services
{
    public class MemoryManagementService 
        : IMemoryManagementService,IDisposable
    {

        #region << Private Data >>
        #region << Private Data >>
        /// <summary>
        /// Written by the monitor's status event and read by the worker loop on every pass and
        /// inside each unload loop.
        /// </summary>
        private MemoryStatus _currentMemoryStatus;
        private SystemQuality _systemQuality;
        private Thread _workingSetMonitorThread;
        private MemoryMonitor _memoryMonitor;
        private List<DisplaySetDocumentViewModel> _displaySets = new List<DisplaySetDocumentViewModel>();
        private List<ImageDocumentViewModel> _documents = new List<ImageDocumentViewModel>();
        /// <summary>
        /// A manual-reset event, so it stays set once signalled. StartWorkingSetThread resets it
        /// before starting a new thread.
        /// </summary>
        protected ManualResetEvent ExitEvent { get; set; }
        private AutoResetEvent _workingsetChangedEvent = new AutoResetEvent( false );
        /// <summary>
        /// Separate locks let display-set and document registration proceed independently. The
        /// worker holds the display-set lock only while copying the list.
        /// </summary>
        private Object displaySetsLock = new object();
        private Object documentsLock = new object();
        #endregion
        #endregion

        #region << Constructor / Destructor >>
        #region << Constructor / Destructor >>
        public MemoryManagementService()
        {
            ExitEvent = new ManualResetEvent( false );
            StartWorkingSetThread();
        }
        #endregion
        #endregion

        #region << Public Methods >>
        #region << Public Methods >>
        public void RegisterDisplaySet( DisplaySetDocumentViewModel displaySet )
        {
            // The list holds each display set at most once, checked with == before adding.
            displaySet.Disposed += OnDisplaySetDisposed;
            lock( displaySetsLock )
            {
                if( _displaySets.FindIndex( d => d == displaySet ) < 0 )
                {
                    _displaySets.Add( displaySet );
                }
            }
        }

        public void UnRegisterDisplaySet( DisplaySetDocumentViewModel displaySet )
        {
            displaySet.Disposed -= OnDisplaySetDisposed;
            lock( displaySetsLock )
            {
                // Removes the single matching entry. An unregistered display set is ignored.
                var index = _displaySets.FindIndex( d => d == displaySet );
                if( index >= 0 )
                {
                    _displaySets.RemoveAt( index );
                }
            }
        }

        public void RegisterImageDocument( ImageDocumentViewModel document )
        {
            document.Disposed += OnDocumentDisposed;
            lock( documentsLock )
            {
                // The list holds each document at most once, checked with == before adding.
                if( _documents.FindIndex( d => d == document ) < 0 )
                {
                    _documents.Add( document );
                }
            }
        }

        public void UnRegisterImageDocument( ImageDocumentViewModel document )
        {
            document.Disposed -= OnDocumentDisposed;
            lock( documentsLock )
            {
                var index = _documents.FindIndex( d => d == document );
                if( index >= 0 )
                {
                    _documents.RemoveAt( index );
                }
            }
        }

        /// <summary>
        /// Returns without logging when no monitor exists, as on a 64-bit High machine.
        /// </summary>
        public void TraceMemoryStatus()
        {
            if( _memoryMonitor == null )
            {
                return;
            }
            // Byte counts are divided by 2^20 to give MiB. For example, a working set of
            // 524,288,000 bytes logs as 500.
            var msg = String.Format( "MemoryStatus: {0}, System: {1}%, Physical: {2}/{3}, Virtual: {4}/{5}",
                                     _memoryMonitor.CurrentMemoryStatus,
                                     MemoryMonitor.MemoryLoad,
                                     (int)( _memoryMonitor.WorkingSet / (long)Math.Pow( 2, 20 ) ),
                                     (int)( MemoryMonitor.TotalPhysicalMemory / (ulong)Math.Pow( 2, 20 ) ),
                                     (int)( _memoryMonitor.VirtualMemorySize / (long)Math.Pow( 2, 20 ) ),
                                     (int)( MemoryMonitor.TotalVirtualMemory / (ulong)Math.Pow( 2, 20 ) ) );
            Logging.Default.Verbose( msg );
        }
        #endregion
        #endregion

        #region << Public Properties >>
        #region << Current Memory Status >>
        public MemoryStatus CurrentMemoryStatus
        {
            get
            {
                return _currentMemoryStatus;
            }
            private set
            {
                _currentMemoryStatus = value;
            }
        }
        #endregion

        #region << System Quality >>

        /// <summary>
        /// Computed on the first read and cached once it is not Unknown.
        /// </summary>
        public SystemQuality SystemQuality
        {
            get
            {
                if( _systemQuality == SystemQuality.Unknown )
                {
                    bool is64 = IntPtr.Size == 8;
                    // Total physical memory in GiB (2^30 bytes), compared with MaxMemoryToManage
                    // in the same unit.
                    double totalMemory = MemoryMonitor.TotalPhysicalMemory / Math.Pow( 2, 30 );
                    if( is64 )
                    {
                        // On 64-bit, with MaxMemoryToManage 16: 20 GiB rates High, 8 to 16 GiB
                        // rates Medium, and 6 GiB rates Low.
                        if( totalMemory > Meltavex.Pacs.PacsViewer.App.Instance.AppSettings.MaxMemoryToManage )
                        {
                            _systemQuality = SystemQuality.High; // good
                        }
                        else if( ( Meltavex.Pacs.PacsViewer.App.Instance.AppSettings.MaxMemoryToManage / 2.0 <= totalMemory )
                            && ( totalMemory <= Meltavex.Pacs.PacsViewer.App.Instance.AppSettings.MaxMemoryToManage ) )
                        {
                            _systemQuality = SystemQuality.Medium; // OK
                        }
                        else
                        {
                            _systemQuality = SystemQuality.Low; // Unacceptable and/or unable to run
                        }
                    }
                    else
                    {
                        // A 32-bit process never rates High. It rates Low at 2 GiB or less and
                        // Medium above that.
                        if( totalMemory <= 2 )
                        {
                            _systemQuality = SystemQuality.Low;
                        }
                        else
                        {
                            _systemQuality = SystemQuality.Medium;
                        }
                    }
                }
                return _systemQuality;
            }
        }
        #endregion
        #endregion

        #region << Protected Methods >>
        #region << Protected Methods >>
        /// <summary>
        /// Has no finalizer, so threads and events are released only through this call.
        /// </summary>
        public void Dispose()
        {
            Dispose( true );
        }
        /// <summary>
        /// Unsubscribes from the monitor only when disposing. The exit signal and thread join
        /// happen either way.
        /// </summary>
        protected void Dispose( Boolean disposing )
        {
            if( disposing && _memoryMonitor != null )
            {
                _memoryMonitor.MemoryStatusUpdated -= OnMemoryStatusUpdated;
                _memoryMonitor = null;
            }

            // Makes WaitAny in MonitorWorkingSet return 0, ending its loop. Join then blocks until
            // the current pass finishes, including any unload loop still sleeping.
            ExitEvent.Set();
            if( _workingSetMonitorThread != null )
            {
                if( _workingSetMonitorThread.IsAlive )
                {
                    _workingSetMonitorThread.Join(); // wait for thread to die...
                }
                _workingSetMonitorThread = null;
            }
        }
        #endregion
        #endregion

        #region << Private Methods >>
        #region << Private Methods >>

        /// <summary>
        /// The unload loops re-read CurrentMemoryStatus, so a status drop reported here is what
        /// lets them stop.
        /// </summary>
        private void OnMemoryStatusUpdated( MemoryMonitor sender, MemoryStatus status )
        {
            CurrentMemoryStatus = status;
        }

        private void OnDocumentDisposed( Object sender, EventArgs e )
        {
            // A sender of any other type is ignored.
            var document = sender as ImageDocumentViewModel;
            if( document != null )
            {
                UnRegisterImageDocument( document );
            }
        }

        private void OnDisplaySetDisposed( Object sender, EventArgs e )
        {
            var displaySet = sender as DisplaySetDocumentViewModel;
            if( displaySet != null )
            {
                UnRegisterDisplaySet( displaySet );
            }
        }

        private void StartWorkingSetThread()
        {
            bool is64 = IntPtr.Size == 8;
            // A 64-bit High machine gets no monitor and no thread, so CurrentMemoryStatus keeps
            // its default value.
            if( is64 && this.SystemQuality == SystemQuality.High )
            {
                return;
            }
            if( _memoryMonitor == null )
            {
                _memoryMonitor = new MemoryMonitor();
                _memoryMonitor.MemoryStatusUpdated += OnMemoryStatusUpdated;
            }

            // An existing thread is signalled and joined before a new one starts, so at most one
            // worker runs.
            if( _workingSetMonitorThread != null )
            {
                ExitEvent.Set();
                _workingSetMonitorThread.Join(); // wait for thread to die...
                _workingSetMonitorThread = null;
            }

            // Must come after the join and before Start. If the event were still set, the new
            // thread would exit on its first wait.
            ExitEvent.Reset();

            _workingSetMonitorThread = new Thread( MonitorWorkingSet );
            _workingSetMonitorThread.Name = "Memory Management";
            _workingSetMonitorThread.Priority = ThreadPriority.BelowNormal;
            // A background thread does not keep the process alive.
            _workingSetMonitorThread.IsBackground = true;
            _workingSetMonitorThread.Start();
        }

        private void MonitorWorkingSet()
        {
            // WaitAny returns 0 when ExitEvent is set and WaitHandle.WaitTimeout after 250 ms, so
            // each timeout runs one pass.
            while( WaitHandle.WaitAny( new[]
                                           {
                                               ExitEvent,
                                           },
                                       250, true ) != 0 )
            {
                List<DisplaySetDocumentViewModel> visibleDisplaySets;
                List<DisplaySetDocumentViewModel> invisibleDisplaySets;

                lock( displaySetsLock )
                {
                    // Copies are taken under the lock so that the slow unloading below runs
                    // without blocking registration.
                    invisibleDisplaySets = _displaySets.FindAll( ds => ds.Visible == false );
                    visibleDisplaySets = _displaySets.FindAll( ds => ds.Visible );
                }
                // Any status other than Normal unloads invisible display sets. The predicate
                // reports whether an image is also contained in a live visible display set.
                if( CurrentMemoryStatus != MemoryStatus.Normal )
                {
                    foreach( var displaySet in invisibleDisplaySets )
                    {
                        try
                        {
                            UnloadImagesFromDisplaySet( displaySet, image => visibleDisplaySets != null
                                                                             && visibleDisplaySets.Exists(
                                                                                 ds => ds.IsDisposed == false
                                                                                       && image.IsDisposed == false
                                                                                       && ds.ContainsImage( image ) ) );
                        }
                        catch( Exception ex )
                        {
                            // Errors are reported and logged per display set, so one failure
                            // neither skips the rest nor ends the thread.
                            ex.CreateMeltavexExceptionReport( GetDataSource( displaySet ) );
                            Logging.LogExceptionReport( "MemoryManagementService.MonitorWorkingSet()", ex );
                        }
                    }
                }

                // At Critical, visible display sets are unloaded too, with a predicate that never
                // marks an image as visible elsewhere.
                if( CurrentMemoryStatus == MemoryStatus.Critical )
                {
                    // free up any images we can, obviously not including the current slice...
                    foreach( var displaySet in visibleDisplaySets )
                    {
                        try
                        {
                            UnloadImagesFromDisplaySet( displaySet, image => false ); // this will only unload images where current slice is greater than delta distance from range...
                        }
                        catch( Exception ex )
                        {
                            ex.CreateMeltavexExceptionReport( GetDataSource( displaySet ) );
                            Logging.LogExceptionReport( "MemoryManagementService.MonitorWorkingSet()", ex );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the display set or any link in its parent chain is missing.
        /// </summary>
        private Meltavex.PACS.Data.DataSource GetDataSource( DisplaySetDocumentViewModel displaySet )
        {
            Meltavex.PACS.Data.DataSource dataSource = null;
            if( displaySet != null && displaySet.Parent != null && displaySet.Parent.Model != null && displaySet.Parent.Model.DocumentData != null && displaySet.Parent.Model.DocumentData.Datasource != null )
            {
                dataSource = displaySet.Parent.Model.DocumentData.Datasource;
            }

            return dataSource;
        }

        private void UnloadImagesFromDisplaySet( DisplaySetDocumentViewModel displaySet,
                                                 Predicate<ImageDocumentViewModel> isInVisibleDisplaySet )
        {
            // Video memory is released first for every renderer except GDI+.
            if( RenderingProviders.ProviderType != RenderingProviders.RendererType.GDIplus )
            {
                displaySet.UnloadVideoMemory();
            }

            // Covers every index. For example, 120 images give the range 0 to 119.
            var range =
                new DisplaySetDocumentViewModel.Range
                    {
                        Start = 0,
                        End = displaySet.ImageCount - 1,
                    };

            // unload images on either end of the index until we've freed up a bunch of memory...
            while( CurrentMemoryStatus == MemoryStatus.Critical
                   || ( CurrentMemoryStatus == MemoryStatus.Warning && displaySet.Visible == false ) )
            {
                // A false result ends the loop. Otherwise the loop repeats until the status
                // changes.
                if( displaySet.UnloadImages( range, isInVisibleDisplaySet ) == false )
                {
                    break;
                }

                // let the image memory be released before we check again...
                Thread.Sleep( 100 );
            }
        }
        #endregion
        #endregion
    }
}
