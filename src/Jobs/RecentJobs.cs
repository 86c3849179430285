/*
 * Keeps observable collections of job folders under the Jobs folder in local application data: the
 * recent ones, in descending name order, and those of running jobs. The static constructor creates
 * the folder and loads the initial list. Reading RecentJobDirectories drops entries whose folders
 * have been deleted, and RefreshRecentJobDirectories reloads the list from disk without the
 * running jobs.
 */
using ABBInternal.GUISupport;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;

namespace RobotStudio.FleetManagement.Addin.Jobs
{
	static class RecentJobs
	{
		#region Constructors

		static ObservableCollection<DirectoryInfo> _recentJobDirectories;

		static RecentJobs()
		{
			// CreateDirectory does nothing if the folder already exists, so the listing below
			// always has a folder to read on first use.
			Directory.CreateDirectory(JobsFolder);

			// Load all directories in the Job directory, but sort in reverse order
			var dirs = new DirectoryInfo(JobsFolder).GetDirectories()
				.OrderBy(d => d.Name)
				.Reverse();

			RecentJobDirectories = new ObservableCollection<DirectoryInfo>(dirs);
			RunningJobDirectories = new ObservableCollection<DirectoryInfo>();
		}

		#endregion
		#region Properties

		public static string JobsFolder
		{
			get { return Path.Combine(AppConfiguration.LocalAppDataDirectory, "Jobs"); }
		}

		public static ObservableCollection<DirectoryInfo> RecentJobDirectories
		{
			get
			{
				// Every read culls first, so callers get no entries for folders that are missing
				// at that moment.
				CullRecentJobDirectories();
				return _recentJobDirectories;
			}
			private set
			{
				_recentJobDirectories = value;
			}
		}

		public static ObservableCollection<DirectoryInfo> RunningJobDirectories
		{
			get;
			private set;
		}

		#endregion
		#region Methods
		public static void CullRecentJobDirectories()
		{
			// Walks backwards so RemoveAt does not shift entries that have not been checked yet.
			for (int i = _recentJobDirectories.Count - 1; i >= 0; --i)
			{
				if (!Directory.Exists(_recentJobDirectories[i].FullName))
				{
					_recentJobDirectories.RemoveAt(i);
				}
			}
		}

		public static void RefreshRecentJobDirectories()
		{
			// Load all directories in the Job directory, except for any that are running
			var dirs = new DirectoryInfo(JobsFolder).GetDirectories()
				.Where(d => !RunningJobDirectories.Any(x=>string.Equals(x.FullName, d.FullName)))
				.OrderBy(d => d.Name)
				.Reverse();

			// The collection is cleared and refilled in place rather than replaced, so views bound
			// to it see the change.
			_recentJobDirectories.Clear();
			foreach (var dir in dirs)
			{
				_recentJobDirectories.Add(dir);
			}
		}
		#endregion
	}
}
