namespace Meltavex.Common.ComponentModel
{
	using System;
	using System.Diagnostics;

	/// <summary>
	/// Times one operation of a model: Stop asks for the description and the time taken since
	/// Start to be logged at Debug level (see Model.CreateMetricTimer).
	/// </summary>
	public sealed class MetricTimer
	{
		private readonly string _description;
		private readonly Action<LogRequestEventArgs> _log;
		private readonly Stopwatch _stopwatch = new Stopwatch();

		public MetricTimer(string description, Action<LogRequestEventArgs> log)
		{
			this._description = description;
			this._log = log;
		}

		public void Start()
		{
			this._stopwatch.Restart();
		}

		public void Stop()
		{
			this._stopwatch.Stop();
			this._log(new LogRequestEventArgs(string.Format("{0} took {1:N0} ms.", this._description, this._stopwatch.Elapsed.TotalMilliseconds), LogLevel.Debug, null));
		}
	}
}
