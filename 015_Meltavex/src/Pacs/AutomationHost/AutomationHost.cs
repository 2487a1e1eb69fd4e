using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Windows;
using System.ComponentModel;
using System.Windows.Threading;
using System.Globalization;

namespace Meltavex.Pacs.AutomationHost
{
    /// <summary>
    /// A simple wrapper interface on top of service host for the applications to adhere.
    /// </summary>
    public interface IAutomationHost
    {
        void Start();
        void Stop();
        void SignalReady();
        Dictionary<string, Dictionary<string, string>> GetDataSourceLogin();
        bool IsAutomated { get; set; }
        void SetUIDispatcher(Dispatcher dispatcher);
    }

    /// <summary>
    /// This class is a wrapper around the Service host to show the
    /// visibility that the application is under automation.
    /// </summary>
    public abstract class AutomationHost : IAutomationHost
    {
        /// <summary>
        /// The Service host List.
        /// </summary>
        private List<ServiceHost> _hosts = new List<ServiceHost>();

        /// <summary>
        /// A mapping from the service interface to its implementation.
        /// </summary>
        protected readonly Dictionary<Type, Type> InterfacesMap = new Dictionary<Type, Type>();

        /// <summary>
        /// the application like viewer/service or the image processor sets their own credential maps 
        /// like Server type -> user name , passowrd in the host as how to behind the scene
        /// register to a particular service and how for authentication. All these maps though the host
        /// is none the wiser.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> _dataSourceLogin;

        /// <summary>
        /// the viewer / image processor registers its dispatcher with a none UI objectscan understand
        /// their dispatcher to pump the data to UI.
        /// </summary>
        private static Dispatcher _dispatcher;

        /// <summary>
        /// the hosted http end point name for the application.
        /// </summary>
        private string _applicationName;

        /// <summary>
        /// Says if the host is being hit by automation service
        /// </summary>
        private static bool _isAutomated;

        /// <summary>
        /// Gets and sets the DataSourceLogin
        /// </summary>
        public static Dictionary<string,Dictionary<string,string>> DataSourceLogin
        {
            get { return _dataSourceLogin; }
            set { _dataSourceLogin = value; }
        }


        /// <summary>
        /// The dispatcher, which the modules can update the UI with - in case the 
        /// automation host runs a module under test.
        /// </summary>
        public static Dispatcher UIDispatcher
        {
            get { return _dispatcher; }
            set { _dispatcher = value; }
        }

        /// <summary>
        /// A flag that says - if automation host is called or not.
        /// </summary>
        public static bool IsAutomated
        {
            get { return _isAutomated; }
            set { _isAutomated = value; }
        }

        /// <summary>
        /// a boilerplate wrapper of the interface around the static flag.
        /// </summary>
        bool IAutomationHost.IsAutomated
        {
            get
            {
                return AutomationHost.IsAutomated;
            }
            set
            {
                AutomationHost.IsAutomated = value;
            }
        }
       
        /// <summary>
        /// A wrapper around service host to inialize the service host for the service interface
        /// and its implementation.
        /// </summary>
        /// <param name="applicationName"></param>
        /// <param name="address"></param>
        protected void InitializeHost(string applicationName, string address)
        {
            _applicationName = applicationName;
            foreach (KeyValuePair<Type, Type> iface in InterfacesMap)
            {
                Type atype = iface.Key;
                ServiceHost serviceHost = new ServiceHost(iface.Value);
                ServiceDebugBehavior sdb = serviceHost.Description.Behaviors.Find<ServiceDebugBehavior>();
                if (sdb == null)
                {
                    serviceHost.Description.Behaviors.Add(
                        new ServiceDebugBehavior { IncludeExceptionDetailInFaults = true });
                }
                else
                {
                    if (!sdb.IncludeExceptionDetailInFaults) sdb.IncludeExceptionDetailInFaults = true;
                }

                BasicHttpBinding binding = new BasicHttpBinding();
                #region Open() timeout fix
                // open timeout fix
                binding.SendTimeout = new TimeSpan(0, 15, 0);
                #endregion
                serviceHost.AddServiceEndpoint(atype, binding, address + "/" + atype.Name);

                _hosts.Add(serviceHost);

            }
        }

        /// <summary>
        /// Starts the service host.
        /// </summary>
        public void Start()
        {

            foreach (ServiceHost host in _hosts)
            {
                try
                {
                    host.Open();
                    string message = String.Format("{0} hosted at {1} - {2}",
                        _applicationName, DateTime.Now.ToString(CultureInfo.InvariantCulture), host.Description.Endpoints[0].ListenUri);
                }
                catch (Exception)
                {
                }
                
            }
        }

        /// <summary>
        /// Stops the service host.
        /// </summary>
        public void Stop()
        {
            foreach (ServiceHost host in _hosts)
            {
                if (host.State != CommunicationState.Faulted)
                {
                    host.Close();
                }
            }
        }

        /// <summary>
        /// a best exercised method to be called by the module where the 
        /// host uses the callback object to signal the ready method of its observer.
        /// </summary>
        public void SignalReady()
        {
            HostReadyClientNotifier.NotifyClients();
        }


        /// <summary>
        /// gives the user name / password for the viewers for various
        /// AuthenticationProvider interfaces. eg:
        /// EcologicalSurvey Server : UserName, Password map.
        /// using the interface AuthenticationProviderOfDICOM can be created.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, string>> GetDataSourceLogin()
        {
            return AutomationHost.DataSourceLogin;
        }

        /// <summary>
        /// sets the dispatcher of the module for the host to update the UI in case something
        /// is running behind the main UI module (pacsviewer UI or image processor UI).
        /// </summary>
        public void SetUIDispatcher(Dispatcher dispatcher)
        {
            AutomationHost.UIDispatcher = dispatcher;
        }
    }
}
