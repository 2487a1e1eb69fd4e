using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Timer = System.Windows.Forms.Timer;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// <para>
    /// Monitors user input and raises events whenever the user appears to be idle
    /// (has not pressed any keys or moved the mouse). The <see cref="UsageDetected"/>
    /// event is raised whenever detected input indicates that the user is not idle,
    /// The <see cref="IdleLimitExceeded"/> event is raised whenever no input has been
    /// detected for the specified <see cref="IdleLimit"/> period.
    /// </para>
    /// <para>
    /// Whenever the <see cref="IdleLimitExceeded"/> event is raised it is raised
    /// repeatedly at the specified <see cref="Granularity"/>, until the next time that
    /// <see cref="UsageDetected"/> is raised at which point <see cref="IdleLimitExceeded"/>
    /// will continue to be raised in intervals specified by <see cref="IdleLimit"/>.
    /// If no <see cref="IdleLimit"/> is set, <see cref="IdleLimitExceeded"/> is never raised.
    /// </para>
    /// </summary>
    /// <example>
    /// The following code example demonstrates the use of
    /// the <see cref="UsageMonitor"/> class, including the
    /// use of the <see cref="IdleLimitExceeded"/> and
    /// <see cref="UsageDetected"/> events.
    /// <code>
    /// UsageMonitor monitor = new UsageMonitor(
    ///     TimeSpan.FromSeconds(5), TimeSpan.FromMinutes(5));
    /// monitor.IdleLimitExceeded += delegate
    /// {
    ///    // Save work or lock application here
    /// };
    /// monitor.UsageDetected += delegate
    /// {
    ///    // Restore work or application state here
    /// };
    /// </code>
    /// </example>
    public class UsageMonitor : IMessageFilter
    {
        #region Fields
        /// <summary>
        /// Windows Forms timer, so Tick runs on the UI thread and its handlers can touch controls
        /// directly.
        /// </summary>
        Timer timer;
        DateTime lastUsageTime = DateTime.Now;
        TimeSpan? idleLimit;
        private EventHandler idleLimitExceeded;
        private EventHandler usageDetected;
        #endregion

        #region Construction

        /// <summary>
        /// Intializes a new UsageMonitor with the specified <paramref name="granularity"/>.
        /// </summary>
        /// <param name="granularity">
        /// The interval by which periodic checks are performed and periodic
        /// notifications are sent.
        /// </param>
        public UsageMonitor(TimeSpan granularity)
            : this(granularity, null)
        { }

        /// <summary>
        /// Intializes a new UsageMonitor with the specified <paramref name="granularity"/>
        ///  and <paramref name="idleLimit"/>.
        /// </summary>
        /// <param name="granularity">
        /// The interval by which periodic checks are performed and periodic
        /// notifications are sent.
        /// </param>
        /// <param name="idleLimit">
        /// The amount of time UsageMonitor should wait before deeming the
        /// user to be idle. UsageMonitor will raise its <see cref="IdleLimitExceeded"/>
        /// event if the user is deemed idle.
        /// </param>
        public UsageMonitor(TimeSpan granularity, TimeSpan? idleLimit)
        {
            this.idleLimit = idleLimit;
            timer = new Timer();
            // Granularity is cut to whole milliseconds. It must lie between 1 ms and
            // Int32.MaxValue ms or the Interval setter throws.
            timer.Interval = (Int32)granularity.TotalMilliseconds;
            timer.Tick += new System.EventHandler(tmr_Tick);
            // The timer is started here, but input is only seen once this object is registered as
            // a message filter through Application.AddMessageFilter.
            timer.Start();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the interval by which periodic checks are performed and periodic
        /// notifications areis sent.
        /// </summary>
        /// <value></value>
        public TimeSpan Granularity
        {
            get { return TimeSpan.FromMilliseconds(timer.Interval); }
        }

        /// <summary>
        /// Gets or sets the amount of time UsageMonitor should wait before deeming
        /// the user to be idle. UsageMonitor will raise its <see cref="IdleLimitExceeded"/>
        /// event if the user is deemed idle.
        /// </summary>
        /// <value>The idle limit.</value>
        public TimeSpan? IdleLimit
        {
            get { return idleLimit; }
            set { idleLimit = value; }
        }
        #endregion

        #region Events

        /// <summary>
        /// Gets and sets the <see cref="EventHandler"/> called
        /// when <see cref="IdleLimit"/> has been exceeded, that is when an amount
        /// of time greater than <see cref="IdleLimit"/> has passed without the
        /// user using the system.
        /// </summary>
        /// <value>The <see cref="EventHandler"/> to call.</value>
        public event EventHandler IdleLimitExceeded
        {
            add { idleLimitExceeded = (EventHandler)Delegate.Combine(idleLimitExceeded, value); }
            remove { idleLimitExceeded = (EventHandler)Delegate.Remove(idleLimitExceeded, value); }
        }

        /// <summary>
        /// Gets and sets the <see cref="EventHandler"/> to call when the
        /// system has detected usage by the user.
        /// </summary>
        /// <value>The <see cref="EventHandler"/> to call.</value>
        public event EventHandler UsageDetected
        {
            add { usageDetected = (EventHandler)Delegate.Combine(usageDetected, value); }
            remove { usageDetected = (EventHandler)Delegate.Remove(usageDetected, value); }
        }
        #endregion

        #region Methods
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            // 0x0201 to 0x020A covers mouse button and wheel messages, and 0x0100 to 0x0109 covers
            // keyboard messages. Plain mouse movement, 0x0200, is outside both ranges.
            if (m.Msg >= 0x0201 && m.Msg <= 0x020A ||
                m.Msg >= 0x0100 && m.Msg <= 0x0109)
            {
                lastUsageTime = DateTime.Now;
            }
            // Returning false leaves every message to be processed as usual.
            return false;
        }

        private void tmr_Tick(Object sender, EventArgs e)
        {
            if (idleLimit != null)
            {
                DateTime now = DateTime.Now;
                // If idleLimit is null this sum is null, and the check above keeps that case out.
                // Example: last use at 10:00:00 with a 5 minute limit gives 10:05:00.
                DateTime? idleLimitTime = lastUsageTime + idleLimit;
                if (now > idleLimitTime)
                {
                    OnIdleLimitExceeded();
                    // While the limit is exceeded, each tick raises IdleLimitExceeded and
                    // UsageDetected is skipped.
                    return;
                }
            }
            // Usage is reported only when input fell within the last tick interval, so each tick
            // raises at most one event.
            if (lastUsageTime >= DateTime.Now - Granularity)
            {
                OnUsageDetected();
            }
        }

        /// <summary>
        /// Raises the <see cref="IdleLimitExceeded"/> event, indicating that the user
        /// has not provided any input to the system for an amount of time
        /// indicated by <see cref="IdleLimit"/>.
        /// </summary>
        protected void OnIdleLimitExceeded()
        {
            if (idleLimitExceeded != null)
            {
                idleLimitExceeded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="UsageDetected"/> event, indicating that the user
        /// has provided input to the application.
        /// </summary>
        protected void OnUsageDetected()
        {
            if (usageDetected != null)
            {
                usageDetected(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
