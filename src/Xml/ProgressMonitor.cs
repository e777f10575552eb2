/*
 * Tracks progress across a series of files and reports it through DispatchProgress. Callers set
 * TotalFileCount, then assign each file to CurrentFile and update ProgressOfCurrentFile as they
 * go. With the interval constructor, a timer calls NotifyProgress on its own thread between
 * StartMonitoring and Pause or Stop. Without a timer, reports come only from PauseMonitoring.
 * Interrupt is a flag that construction resets to false.
 */
using System;
using System.Timers;

namespace CALBETO.Visual.Components.CPI.Xml
{
	public class ProgressMonitor
	{
		public delegate void ProgressDispatcher(ProgressInfo progressInfo);
		public event ProgressDispatcher DispatchProgress;

		private System.Timers.Timer _timer;
		private readonly object _progressLock = new object();

		public ProgressInfo Progress { get; private set; }
		public long? StreamLength { get; set; }

		public ProgressMonitor()
		{
			Init();
		}

		public ProgressMonitor(int timerInterval)
		{
			Init();

			_timer = new System.Timers.Timer(timerInterval);
			_timer.Elapsed += new ElapsedEventHandler(NotifyProgress);
		}

		private void Init()
		{
			Interrupt = false;
			Progress = new ProgressInfo();
			StreamLength = null;
		}

		private void NotifyProgress(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Nothing is reported before a total is set and a first file has started, which also
			// avoids dividing by zero.
			if (Progress.TotalFileCount == 0 || Progress.CurrentFileCount == 0)
				return;

			// Files finished plus the current fraction, over the total. For example, the second of
			// 4 files at 0.5 gives (2 - 1 + 0.5) / 4 = 0.375.
			double progressValue = (Progress.CurrentFileCount - 1 + Progress.ProgressOfCurrentFile) / Progress.TotalFileCount;
			// Progress only moves forward, except for a zero value, which is always passed on. The
			// lock keeps a timer tick and StopMonitoring from interleaving check and set.
			lock (_progressLock)
			{
				if (progressValue > Progress.ProgressValue || progressValue == 0)
				{
					Progress.ProgressValue = progressValue;
					if (DispatchProgress != null)
					{
						DispatchProgress(Progress);
					}
				}
			}
		}

		public bool Interrupt { get; set; }

		public void StartMonitoring()
		{
			// File counts are not reset here, only the fractional progress.
			Progress.ProgressOfCurrentFile = 0;
			Progress.ProgressValue = 0;
			if (_timer != null)
			{
				_timer.Start();
			}
		}

		public void PauseMonitoring()
		{
			if (_timer != null)
			{
				_timer.Stop();
			}
			// Reports once immediately, even when there is no timer.
			NotifyProgress(this, null);
		}

		public void ContinueMonitoring()
		{
			if (_timer != null)
			{
				_timer.Start();
			}
		}

		public void StopMonitoring()
		{
			if (_timer != null)
			{
				_timer.Stop();
				lock (_progressLock)
				{
					// 1.0 is forced only when every file has been started and 1.0 has not already
					// been reported. This runs only when a timer exists.
					if ((Progress.ProgressValue < 1.0) && (Progress.CurrentFileCount == Progress.TotalFileCount))
					{
						Progress.ProgressValue = 1.0;
						if (DispatchProgress != null)
						{
							DispatchProgress(Progress);
						}
					}
				}
				StreamLength = null;
			}
		}

		public class ProgressInfo
		{
			private string _currentFile = null;
			private int _totalFileCount = 0;

			public double ProgressOfCurrentFile { get; set; }

			public double ProgressValue { get; set; }

			public int TotalFileCount
			{
				get
				{
					return _totalFileCount;
				}
				set
				{
					// Setting the total resets the file counter and current file, so it must be
					// set before files are assigned.
					_totalFileCount = value;
					CurrentFileCount = 0;
					_currentFile = null;
				}
			}

			public int CurrentFileCount { get; private set; }

			public string CurrentFile
			{
				get
				{
					return _currentFile;
				}
				set
				{
					// The count rises only when the name changes to a non-empty value. Assigning
					// "a", "a", "b" counts 2. Assigning null keeps the count but clears the name,
					// so the same file assigned again counts once more.
					if ((_currentFile != value) && (!String.IsNullOrEmpty(value)))
					{
						CurrentFileCount++;
					}
					_currentFile = value;
				}
			}

			public ProgressInfo()
			{
				TotalFileCount = 0;
				ProgressOfCurrentFile = 0;
				ProgressValue = 0;
				CurrentFileCount = 0;
				_currentFile = null;
			}
		}
	}
}
