using System;
using System.Collections.Generic;
using System.Threading;
using Meltavex.PACS.Services;
using Meltavex.Common;
using Logging = Meltavex.Instrumentation.Logging;

namespace Meltavex.PACS.Data
{
    /// <summary>
    /// Class for retrieving CRT (client-requested transfer) images from RouteQueue
    /// emergency table, and placing in the local cache. Start 
    /// is the main method for retrieving the CRT images.
    /// </summary>
    public class ClientRequestedTransfer
    {
        #region Private fields
        /// <summary>
        /// Starts unsignalled; Stop sets it to end the polling loops and Start resets it before
        /// creating new threads.
        /// </summary>
        private ManualResetEvent stopEvent = new ManualResetEvent(false);
        private List<Thread> activeThreads = new List<Thread>();
        private Predicate<DataSource> ignoreFilter;
        #endregion Private fields

        #region Public Properties
        /// <summary>
        /// Gets the name used for logging
        /// </summary>
        public string Name { get { return "Client Requested Transfer"; } }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Start the CRT thread for the input data sources. Should be called first as
        /// part of the DataSourceService::Start method. CRT threads continue forever until
        /// Stop is called.
        /// </summary>
        /// <param name="dataSources">The data sources</param>
        /// <param name="ignoreFilter">Predicate to determine whether to start monitoring</param>
        public void Start(IEnumerable<DataSource> dataSources, Predicate<DataSource> ignoreFilter)
        {
            // Stopping first means a second Start never leaves the earlier polling threads running
            // alongside the new ones.
            Stop();

            // Only one thread is started per source identifier; later data sources with the same
            // identifier are logged and skipped.
            var AEsMonitored = new List<string>();
            Logging.Default.Verbose(string.Format(Strings.ClientRequestedTransfer0006, Name));
            // Must follow Stop, which leaves the event set; without the reset the new threads
            // would exit after their first pass.
            stopEvent.Reset();
            this.ignoreFilter = ignoreFilter;
            foreach (DataSource dataSource in dataSources)
            {
                string dataSourceAE = dataSource.SourceIdentifier;
                // Only remote, client-requested sources that have a monitor are polled.
                if (dataSource.Monitor != null && dataSource.ClientRequested && dataSource.Type != DataSource.SourceType.Offline)
                {
                    if (AEsMonitored.Contains(dataSourceAE))
                    {
                        Logging.Default.Notify(string.Format(Strings.ExcludingDatasourceFromCRT, dataSource.Name));
                        continue;
                    }
                    AEsMonitored.Add(dataSourceAE);
                    Thread runningThread = new Thread(ExecClientRequestedTransfer);
                    runningThread.Start(dataSource);
                    activeThreads.Add(runningThread);
                }
            }
        }

        /// <summary>
        /// Stop all threads associated with the CRT retrieval process. Called upon application
        /// exit or when the user logs out of NovaPACS.  Should also be called first in the 
        /// the DataSourceService::Stop method.
        /// </summary>
        public void Stop()
        {
            Logging.Default.Verbose(string.Format(Strings.ClientRequestedTransfer0004, Name));
            // Signals every loop to exit at its next wait; each thread gets one minute to finish
            // before it is aborted.
            stopEvent.Set();
            activeThreads.ForEach(thr => 
            { 
                if (!thr.Join(TimeSpan.FromMinutes(1))) 
                    thr.Abort(); 
            });
            activeThreads.Clear();
            Logging.Default.Verbose(string.Format(Strings.ClientRequestedTransfer0005, Name));
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Begin the Client Reuqested Transfer method execution which is responsible for
        /// polling continuously for new cached images.
        /// </summary>
        /// <param name="dataSourceObject">The data source object.</param>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessSqlException">
        /// Thrown if the connection to the database fails
        /// </exception>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessInvalidDatabaseOperationException">
        /// Thrown if an unexpected error occurs when updating the emergency table to indicate the image transfer status, but the image was successfully sent
        /// </exception>
        /// <exception cref="System.Runtime.Remoting.RemotingException">
        /// Thrown if the connection to the database fails
        /// </exception>
        /// <exception cref="System.Threading.ThreadInterruptedException">
        /// Thrown if the data source retry thread is interrupted while sleeping
        /// </exception>
        /// <exception cref="System.Threading.ThreadAbortException">
        /// Thrown if the data source retry thread is aborted while sleeping
        /// </exception>
        private void ExecClientRequestedTransfer(object dataSourceObject)
        {
            // Thread start passes an object; anything other than a DataSource ends the thread at
            // once.
            if (!(dataSourceObject is DataSource))
                return;

            TimeSpan newRetry;

            DataSource dataSource = (DataSource)dataSourceObject;
            // Background threads do not keep the process alive at exit, and below-normal priority
            // keeps polling from competing with the viewer UI.
            System.Threading.Thread.CurrentThread.IsBackground = true;
            System.Threading.Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

            if (System.Threading.Thread.CurrentThread.Name == null || System.Threading.Thread.CurrentThread.Name.Equals(""))
                System.Threading.Thread.CurrentThread.Name = dataSource.SourceName;

            // Wait used after a failed authentication or exception, against the one-minute normal
            // poll interval.
            int connectRetryTime = 5; // minutes

            do
            {
                // Reset every pass so a longer or zero wait from the previous pass does not carry
                // over.
                newRetry = TimeSpan.FromMinutes(1);

                try
                {
                    if (ignoreFilter(dataSource))
                    {
                        Logging.Default.Verbose(string.Format("Ignoring datasource {0} because it's status is {1}", dataSource.SourceName, dataSource.Status));
                        // continue in a do-while jumps to the loop condition, so skipped sources
                        // still wait the retry interval and still see the stop event.
                        continue;
                    }
                    if (dataSource.AuthenticationExpired)
                    {
                        Logging.Default.Verbose(string.Format("Ignoring datasource {0} because it's authentication is expired", dataSource.SourceName));
                        continue;
                    }

                    dataSource.Authenticate();
                    if (dataSource.Status != DataSourceStatus.OK)
                    {
                        newRetry = TimeSpan.FromMinutes(connectRetryTime);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    Logging.Default.Warning(string.Format(Strings.ClientRequestedTransfer0002, dataSource.SourceName, connectRetryTime.ToString()), ex);
                    newRetry = TimeSpan.FromMinutes(connectRetryTime);
                    continue;
                }

                // A zero wait after a non-empty batch drains the queue back to back; only an empty
                // pass waits the full minute.
                if (GetFiles(dataSource) > 0)
                    // Go around again immediately if stuff was found the last time
                    newRetry = TimeSpan.FromMinutes(0);

            } while (!stopEvent.WaitOne(newRetry, false));

        }

        /// <summary>
        /// Returns how many images were retrieved before any failure; errors are logged, not
        /// thrown, so the polling loop keeps running.
        /// </summary>
        private int GetFiles(DataSource dataSource)
        {
            int numRetrieved = 0;

            try
            {
                Logging.Default.Verbose(string.Format(Strings.ClientRequestedTransfer0007, dataSource.SourceName, Environment.MachineName));

                IRouteQueue routeQueue = dataSource.GetMeltavexServiceInterface<IRouteQueue>();
                // The filter uses this machine's name so only images queued for this workstation
                // are returned.
                ClientRequestedDatasetsFilter filter = new ClientRequestedDatasetsFilter { MachineName = Environment.MachineName };
                foreach (ImagesDetailInfo pacsImage in routeQueue.ReadNextClientRequestedDatasets(filter, true))
                {
                    // RetrieveDicomFile method sets the first temp file name when the instance UID is not specified.
                    dataSource.PatientData.RetrieveDicomFile(
                        new DicomDatasetIdentifier
                        {
                            PatientGroup = pacsImage.PatientGroup,
                            PatientID = pacsImage.PatientID,
                            StudyUID = pacsImage.StudyUID,
                            SeriesModality = pacsImage.Modality,
                            SeriesUID = pacsImage.SeriesUID,
                            ImageNum = pacsImage.ImageNumber,
                            InstanceUID = pacsImage.ImageUID
                        },
                        pacsImage.Version);

                    // Counted only after RetrieveDicomFile returns, so a failure mid-batch leaves
                    // the count at the images already fetched.
                    numRetrieved++;

                    // Allow termination 
                    if (stopEvent.WaitOne(0))
                        break;
                }
            }
            catch (System.Security.SecurityException ex) // While there's no authentication method in place
            {
                // Don't bomb if user doesn't have permission to retrieve CRT images
                // Since this authenticated the data source and succesfully reached this point, it doesn't need to be logged.
                dataSource.Logging.Verbose(string.Format("Authentication Failure while retrieving CRT Images on datasource {0} on client machine {1}", dataSource.SourceName, Environment.MachineName), ex);
            }
            catch (Exception ex)
            {
                dataSource.Logging.Error(string.Format(Strings.ClientRequestedTransfer0008, dataSource.SourceName, Environment.MachineName), ex);
            }
            return numRetrieved;
        }
        #endregion Private Methods
    }
}
