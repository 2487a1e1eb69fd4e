/*
 * Turns per-stage progress into an overall percentage across several benchmark runs and raises it
 * through ProgressChanged, with a ProgressStatus as the user state. Callers are expected to call
 * StartRun, then StartStage for each weighted part of that run, then ReportProgress with a
 * fraction of the current stage. ReportProgressCustom skips that weighting and reports its
 * fraction as the overall value.
 */
using System.ComponentModel;

namespace Meltavex.PACS.Graphics.Benchmark {
	public class ProgressStatus {
		public string RunName;
		public string StageName;
		public string Status;
	}

	public class BenchmarkProgressTracker {
		/// <summary>
		/// Defaults describe a single run whose one implicit stage covers the whole run.
		/// </summary>
		public BenchmarkProgressTracker() {
			_totalRuns = 1;
			_completedRuns = 0;
			_segmentPortion = 1;
			_accumulatedProgress = 0;
		}

		/// <summary> Constructs a new BenchmarkProgressTracker for a set of runs </summary>
		public BenchmarkProgressTracker(int totalRuns) : this() {
			_totalRuns = totalRuns;
		}

		/// <summary>
		/// These flags keep the first StartRun and the first StartStage of a run from counting a
		/// previous run or stage as finished.
		/// </summary>
		bool _firstTask = true;
		bool _firstStage = true;
		int _totalRuns;
		int _completedRuns;
		float _segmentPortion;
		float _accumulatedProgress;
		// progress information
		string _currentRunName;
		string _currentStageName;
		// progress changes
		public event ProgressChangedEventHandler ProgressChanged;
		protected virtual void OnProgressChanged(float progressFraction, string status) {
			var _ = ProgressChanged;
			if (_ != null)
				_(this, GetProgressChangedArgs(status, progressFraction));
		}

		public void StartRun(string runName) {
			_currentRunName = runName;
			if (_firstTask)
				_firstTask = false;
			else
				_completedRuns++;
			_firstStage = true;

			_segmentPortion = 1.0f;
			_accumulatedProgress = 0;
			_currentStageName = "";
			OnProgressChanged(0, null);
		}

		public void StartStage(string stageName, float size) {
			if (_firstStage)
				_firstStage = false;
			else
				_accumulatedProgress += _segmentPortion;
			_currentStageName = stageName;
			_segmentPortion = size;
			OnProgressChanged(0, null);
		}

		public void ReportProgress(string status, float stageFraction) {
			OnProgressChanged(stageFraction, status);
		}

		public void ReportProgressCustom(string status, float progressFraction) {
			var _ = ProgressChanged;
			if (_ != null) {
				var progressStatus = new ProgressStatus();
				progressStatus.RunName = _currentRunName;
				progressStatus.StageName = _currentStageName;
				progressStatus.Status = status;
				ProgressChanged(this, new ProgressChangedEventArgs((int)(100 * progressFraction), progressStatus));
			}
		}

		protected ProgressChangedEventArgs GetProgressChangedArgs(string status, float stageFraction) {
			// Finished runs, plus the sizes of finished stages, plus the current stage's share,
			// divided by the run count; e.g. 4 runs, 1 done, 0.3 accumulated, stage size 0.5 at
			// fraction 0.4 gives (1 + 0.3 + 0.2) / 4 = 0.375, reported as 37.
			float totalProgress = (_completedRuns + _accumulatedProgress + _segmentPortion * stageFraction) / _totalRuns;
			var progressStatus = new ProgressStatus();
			progressStatus.RunName = _currentRunName;
			progressStatus.StageName = _currentStageName;
			progressStatus.Status = status;
			return new ProgressChangedEventArgs((int)(100 * totalProgress), progressStatus);
		}
	}
}
