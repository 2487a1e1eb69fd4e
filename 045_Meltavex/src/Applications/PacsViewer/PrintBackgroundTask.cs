/*
 * Runs print jobs on worker threads kept in two static pools: one for paper jobs and one for every
 * other PrintJob type. QueuePrintJob creates a pool's workers on first use, gives the job to the
 * worker at that pool's round-robin index, and advances the index. Each worker keeps its own FIFO
 * queue, which Work drains whenever the worker's event is signalled. A job stays queued until it
 * has printed and been disposed, so HasActivePrintJobs and WaitForPrintJobs also count jobs in
 * progress. Status messages go to the log, and failures go to the application's error display.
 */
using System;
using System.Collections;
using System.Threading;

using static Meltavex.Instrumentation.Logging;
using Meltavex.PACS.Data;

namespace Meltavex.Applications.PacsViewer
{
	public class PrintBackgroundTask : BackgroundTask
	{
		#region Data Members

		/// <summary>
		/// Each pool list also serves as the lock for its own round-robin index.
		/// </summary>
		private static ArrayList	paperPrintTasks = new ArrayList();
		private static int			currentPaperPrintTask = 0;
		private static ArrayList	dcmPrintTasks = new ArrayList();
		private static int			currentDcmPrintTask = 0;

		/// <summary>
		/// With one worker per pool, each pool prints its jobs one at a time in queue order.
		/// </summary>
		private const int			MAX_BACKGROUND_PAPER_PRINT_TASKS = 1;
		private const int			MAX_BACKGROUND_DCM_PRINT_TASKS = 1;

		#endregion

		#region Static Methods
		public static void QueuePrintJob( PrintJob printJob )
		{
			if( printJob is PaperPrintJob )
			{
                lock( paperPrintTasks )
				{
				    // Workers are created on the first job of this kind and are never removed, so
				    // later calls skip this block.
				    if( paperPrintTasks.Count == 0 )
				    {
                        // Create the background tasks
					    for( int i=0; i<MAX_BACKGROUND_PAPER_PRINT_TASKS; i++ )
					    {
						    PrintBackgroundTask task = new PrintBackgroundTask();
						    task.AsynchronousErrorOccurred += new EventHandler<AsynchronousErrorArgs>(OnPrintErrorOccurred);
						    task.StatusUpdate += new EventHandler<StatusUpdateArgs>(OnPrintStatusUpdate);
						    task.Start();

						    paperPrintTasks.Add( task );
					    }
				    }
				
					// Queue the print job.
					//
					((PrintBackgroundTask)paperPrintTasks[currentPaperPrintTask]).AddPrintJob( printJob );

					// Increment index
					//
					IncrementTaskIdx( paperPrintTasks, ref currentPaperPrintTask );
				}
			}
			else
			{
                lock ( dcmPrintTasks )
				{
				    if( dcmPrintTasks.Count == 0 )
				    {
                        // Create the background tasks
					    for( int i=0; i<MAX_BACKGROUND_DCM_PRINT_TASKS; i++ )
					    {
						    PrintBackgroundTask task = new PrintBackgroundTask();
						    task.AsynchronousErrorOccurred += new EventHandler<AsynchronousErrorArgs>(OnPrintErrorOccurred);
						    task.StatusUpdate += new EventHandler<StatusUpdateArgs>(OnPrintStatusUpdate);
						    task.Start();

						    dcmPrintTasks.Add( task );
					    }
				    }

					// Queue the print job.
					//
					((PrintBackgroundTask)dcmPrintTasks[currentDcmPrintTask]).AddPrintJob( printJob );

					// Increment index
					//
					IncrementTaskIdx( dcmPrintTasks, ref currentDcmPrintTask );
				}
			}
		}

		private static void OnPrintStatusUpdate( object sender, StatusUpdateArgs e )
		{
			Meltavex.Instrumentation.Logging.Default.Notify( String.Format( Strings.PrintBackgroundTask0001, e.Message ) );
		}

		private static void OnPrintErrorOccurred( object sender, AsynchronousErrorArgs e )
		{
			Meltavex.Pacs.PacsViewer.App.Instance.ShowError( null, e.Message, null, e.Exception );
		}

		public static bool HasActivePrintJobs
		{
			get
			{
				bool result = false;

				lock ( paperPrintTasks )
				{
					// Scanning stops as soon as any worker has a job queued or in progress.
					for ( int i = 0; i < paperPrintTasks.Count && !result; i++ )
					{
						result |= ( ( (PrintBackgroundTask) paperPrintTasks[i]).PrintJobCount > 0 );
					}
				}

				lock ( dcmPrintTasks )
				{
					for ( int i = 0; i < dcmPrintTasks.Count && !result; i++ )
					{
						result |= ( ( (PrintBackgroundTask) dcmPrintTasks[i]).PrintJobCount > 0 );
					}
				}

				return result;
			}
		}

		public static void WaitForPrintJobs()
		{
			while ( HasActivePrintJobs )
			{
				Thread.Sleep( 500 );
			}
		}

		/// <summary>
		/// Advances round-robin with wrap-around: with three workers, index 2 becomes 3, which is
		/// not below Count, so it resets to 0. Callers already hold this lock, which Monitor allows
		/// them to re-enter.
		/// </summary>
		private static void IncrementTaskIdx( ArrayList list, ref int current )
		{
			lock( list )
			{
				if( ++current >= list.Count )
				{
					current = 0;
				}
			}
		}
		#endregion

		#region Members

		/// <summary>
		/// Auto-reset: a Set that arrives while a batch is running stays signalled, so the worker
		/// makes one more pass and either finds the queue empty or picks up the new job.
		/// </summary>
		AutoResetEvent newPrintJobEvent = new AutoResetEvent( false );
		ArrayList queue = new ArrayList();

		#endregion

		#region Constructors

		private PrintBackgroundTask() : base( "PrintBackgroundTask" )
		{
		}
		#endregion

		#region Instance Methods
		private void AddPrintJob( PrintJob printJob )
		{
			lock( queue )
			{
				queue.Add( printJob );
			}

			newPrintJobEvent.Set();
		}

		private int PrintJobCount
		{
			get
			{
				lock ( queue )
				{
					return queue.Count;
				}
			}
		}

		#endregion

		protected override void Work()
		{
			// Set up a wait for array out of the newPrintJobEvent and the exitEvent
			//
			WaitHandle[] handles = new WaitHandle[] { exitEvent, newPrintJobEvent };

			// WaitAny returns the lowest signalled index, so exit wins when both events are set
			// and the loop ends; index 1 starts a drain of the queue.
			while ( WaitHandle.WaitAny( handles ) != 0 )//  Using 0 because exitEvent is the first index in the array and has value 0, avoids hardcoding indexes.
			{
				// Go through the jobs until there are none
				//
				bool hasMoreJobs = true;
				while ( hasMoreJobs )
				{
					// Get the next PrintJob
					//
					PrintJob printJob = null;
					lock ( queue )
					{
						if ( queue.Count == 0 )
						{
						    //  No more print jobs
						    //
							hasMoreJobs = false;
							// With hasMoreJobs now false, continue leaves the inner loop without
							// printing.
							continue;
						}
						else
						{
							//  Print job exists
							//
							printJob = (PrintJob) queue[0];
						}
					}

					// Print the job
					//
					try
					{
                        //  Print the job
						printJob.Print();
						OnStatusUpdate( Strings.R_PrintBackgroundTask0002 );
					}
					catch (Exception ex)
					{
						// A failing job is reported but is still disposed and removed, so the
						// worker moves on to the next job.
						OnErrorOccurred( Strings.R_PrintBackgroundTask0003, ex );
					}
					finally
					{
						printJob.Dispose();
					}

					// Remove the print job
					//
					lock ( queue )
					{
						// Removal happens only after Print and Dispose, which keeps PrintJobCount
						// above zero while a job is printing.
						queue.RemoveAt( 0 );
						hasMoreJobs = ( queue.Count > 0 );
					}
				}
			}
		}
	}
}
