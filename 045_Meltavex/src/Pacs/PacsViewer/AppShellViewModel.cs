/*
 * View model for the shell window, resolving its display name and exposing a Go command that
 * raises GoEvent. The injected Unity container is required.
 */
using System;
using Microsoft.Practices.Unity;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ViewerDependencies;

namespace Meltavex.Pacs.PacsViewer
{
    sealed class AppShellViewModel : ViewModel<object>
    {
        private CommandViewModel _goCommand;

        private IUnityContainer Container { get; set; }

        /// <summary>
        /// A null container throws at once, because the Name getter resolves from it on every read.
        /// </summary>
        public AppShellViewModel(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            Container = container;
            InitializeInstance();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DeinitializeInstance();
            }
            base.Dispose(disposing);
        }

        public override string Name
        {
            get
            {
                // Resolved on each read, not cached, so the name tracks whatever the container
                // returns at that moment.
                var model = Container.Resolve<ILicenseManager>();
                return model.Name;
            }

            // Assigned values are discarded; Name always comes from the license manager.
            set
            {
            }
        }

        public CommandViewModel GoCommand
        {
            get
            {
                if (_goCommand == null)
                {
                    // Created once on first read and reused. Its can-execute delegate returns
                    // true, and executing it raises GoEvent.
                    _goCommand = new CommandViewModel(new DelegateCommand(GoCommandExecute, GoCommandCanExecute)) {Name = "Go", Description = "Go man go"};
                }

                return _goCommand;
            }
        }

        public event EventHandler GoEvent;

        private void OnGo()
        {
            // Copying the delegate to a local keeps a handler that unsubscribes between the null
            // check and the call from causing a null dereference.
            EventHandler handler = GoEvent;
            if (handler != null)
            {
                // Subscribers receive null for both sender and event args.
                handler(null, null);
            }
        }

        private bool GoCommandCanExecute(object parameter)
        {
            return true;
        }

        private void GoCommandExecute(object parameter)
        {
            OnGo();
        }

        private void InitializeInstance()
        {
        }

        private void DeinitializeInstance()
        {
        }
    }
}
