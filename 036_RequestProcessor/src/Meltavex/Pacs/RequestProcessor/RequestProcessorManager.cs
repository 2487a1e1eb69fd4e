namespace Meltavex.Pacs.RequestProcessor
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Forms.Integration;
    using System.Windows.Threading;
    using Meltavex.Pacs.RequestProcessor.Diagnostics.Views;

    /// <summary>
    /// Manages all <see cref="IRequestProcessor"/> objects for an 
    /// application.
    /// </summary>
    public class RequestProcessorManager : IDisposableBase
    {
        #region Member Variables

        private object mLock;
        // Held as its dispatcher object: a field of the WPF window's own type would make the manager
        // unloadable where WPF's window assembly is absent (Mono); the window is made on its thread.
        private DispatcherObject requestProcessormanagerView = null;
        private IList<IRequestProcessor> requestProcessors = null;

        #endregion Member Variables

        #region Constructors and Destructors

        /// <summary>
        /// Creates a new RequestProcessorManager.
        /// </summary>
        public RequestProcessorManager()
        {
            mLock = new object();                        
        }

        /// <summary>
        /// Any open diagnostics window is shut down first, then every registered processor is
        /// disposed, including processors the caller created and registered itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Shut down the diagnostics view
                if (requestProcessormanagerView != null)
                {
                    // The window runs on its own dispatcher thread, so shutting down that
                    // dispatcher ends the thread's message loop.
                    requestProcessormanagerView.Dispatcher.InvokeShutdown();
                    requestProcessormanagerView = null;
                }

                // Clean request processors
                if (requestProcessors != null)
                {
                    foreach (IRequestProcessor requestProcessor in requestProcessors)
                    {
                        requestProcessor.Dispose();
                    }

                    requestProcessors.Clear();
                    requestProcessors = null;
                }
                // Once the lock object is cleared, RPList and ShowRequestProcessorManager cannot
                // be used; callers are stopped earlier by ValidateNotDisposed.
                mLock = null;                
            }
        }

        #endregion Constructors and Destructors

        #region Propeties

        /// <summary>
        /// Gets the request processors created and maintained by the 
        /// <see cref="RequestProcessorManager"/>
        /// </summary>
        public IEnumerable<IRequestProcessor> RequestProcessors
        {
            get
            {
                ValidateNotDisposed();
                return RPList;
            }            
        }
        #endregion Propeties

        #region Methods

        /// <summary>
        /// Retrieves the request processor list object.  If the request processor has
        /// not yet been instantiated, the proper operation is performed to instantiate the
        /// list processor.
        /// </summary>
        /// <returns>
        /// The list of current request processors for the application.
        /// </returns>
        private IList<IRequestProcessor> RPList
        {
            get
            {
                // Only the lazy creation of the list is locked; the list itself is returned and
                // used outside the lock.
                lock (mLock)
                {
                    // Create the request processors list if necessary
                    if (requestProcessors == null)
                    {
                        requestProcessors = new List<IRequestProcessor>();
                    }
                }
                return requestProcessors;
            }
        }

        /// <summary>
        /// Create and save a new request processor, registering it with the 
        /// manager.  The resulting request processor will need to add threads as 
        /// needed.  This method is a convenient wrapper that allows construction 
        /// of a list processor and registration with the request processor manager 
        /// by one call.
        /// </summary>
        /// <param name="name">
        /// The name for the list processor to be registered.
        /// </param>
        /// <param name="description">
        /// A description for the list processor, which can be more involved than the 
        /// name.
        /// </param>
        /// <returns>
        /// The list processor created, which is already registered for processing by 
        /// this <see cref="RequestProcessorManager"/> object.
        /// </returns>
        public IRequestProcessor CreateRequestProcessor(string name, string description)
        {
            ValidateNotDisposed();
            // Name and description are handed over unchecked; null and duplicate names are not
            // rejected here.
            IRequestProcessor requestProcessor = new RequestProcessor2(name, description);
            RegisterRequestProcessor(requestProcessor);
            return requestProcessor;
        }
    
        
        /// <summary>
        /// Registers a <see cref="IRequestProcessor"/> with the 
        /// manager.  The manager will be responsible for shutting down the 
        /// request processor if and when needed.
        /// </summary>
        /// <param name="requestProcessor">
        /// The request processor to register for manager management.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="requestProcessor"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the <paramref name="requestProcessor"/> has already been registered.
        /// </exception>
        public void RegisterRequestProcessor(IRequestProcessor requestProcessor)
        {
            ValidateNotDisposed();
            if (requestProcessor == null)
            {
                throw new ArgumentNullException("requestProcessor");
            }

            // Registration is matched on the processor instance, so registering the same instance
            // twice throws, while two different processors that share a name are both accepted.
            if (RPList.Contains(requestProcessor) == true)
            {
                throw new InvalidOperationException("requestProcessor already registered.");
            }
            RPList.Add(requestProcessor);
        }

        /// <summary>
        /// Unregister the <see cref="IRequestProcessor"/> with the manager.  This method
        /// is the opposite of the <see cref="RegisterRequestProcessor"/> method. 
        /// This method allows the caller to cleanly unregister the request processor
        /// without performing the cleanup of the request processor.  The caller is 
        /// responsible for cleaning up the request processor.
        /// </summary>
        /// <param name="requestProcessor">
        /// The request processor to unregister.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="requestProcessor"/> is <c>null</c>.
        /// </exception>
        public void UnregisterRequestProcessor(IRequestProcessor requestProcessor)
        {
            ValidateNotDisposed();
            if (requestProcessor == null)
            {
                throw new ArgumentNullException("requestProcessor");
            }

            // The caller is responsible for cleaning up the request processor
            RPList.Remove(requestProcessor);
        }


        /// <summary>
        /// Shows the diagnostics view for the monitor.
        /// </summary>
        public void ShowRequestProcessorManager()
        {
            ValidateNotDisposed();
            lock (mLock)
            {
                // Only one diagnostics window exists at a time; repeated calls while it is open do
                // nothing.
                if (requestProcessormanagerView == null)
                {
                    StartRequestProcessorManagerView();
                }
            }
        }

        /// <summary>
        /// Sets the main monitor view to null to prevent memory leaks.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RequestProcessorManagerViewClosed(object sender, EventArgs e)
        {
            // Runs on the window's own thread when the user closes it. It clears the field so a
            // later ShowRequestProcessorManager can open a new window.
            lock (mLock)
            {
                ((RequestProcessorManagerView)requestProcessormanagerView).Closed -= RequestProcessorManagerViewClosed;
                // Ends Dispatcher.Run in the worker thread so that thread can exit.
                requestProcessormanagerView.Dispatcher.InvokeShutdown();
                requestProcessormanagerView = null;
            }

        }

        /// <summary>
        /// Starts the operator view window on its own thread.
        /// </summary>
        private void StartRequestProcessorManagerView()
        {
            Thread thread = new Thread(new ThreadStart(RequestProcessorManagerViewWorker));
            // WPF windows need an STA thread, so the window gets a dedicated thread instead of
            // running on the caller's thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Thread that spawns and manages the operator view.
        /// </summary>
        private void RequestProcessorManagerViewWorker()
        {
            // The field is assigned on the new thread, after StartRequestProcessorManagerView has
            // already returned and its lock is released.
            var view = new RequestProcessorManagerView();
            requestProcessormanagerView = view;
            view.DataContext = new RequestProcessorManagerViewModel(this);
            view.Closed += RequestProcessorManagerViewClosed;

            // Allows keyboard input in the modeless window when hosted by Windows Forms
            ElementHost.EnableModelessKeyboardInterop(view);
            view.Show();
            // Blocks this thread and pumps its messages until the dispatcher is shut down, either
            // when the window closes or on Dispose.
            Dispatcher.Run();
        }

        #endregion Methods
    }
}
