using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Obratia.Soa.Application.Pipeline.Properties;

namespace Obratia.Soa.Application.Pipeline.Model
{
	/// <summary>
	/// A most-recently-used list of file paths, newest first, kept in the user setting named by
	/// settingsKey.
	/// </summary>
	public class MostRecentFiles
	{
		public const int MaximumCount = 10;

		public MostRecentFiles(string settingsKey)
		{
			this.settingsKey = settingsKey;
			var stored = Settings.Default[settingsKey] as StringCollection;
			if (stored != null)
			{
				foreach (string path in stored.Cast<string>().Take(MaximumCount))
				{
					files.Add(path);
				}
			}
			recentFiles = new ReadOnlyObservableCollection<string>(files);
		}

		public ReadOnlyObservableCollection<string> RecentFiles
		{
			get { return recentFiles; }
		}

		/// <summary>
		/// Puts the path first (once), dropping the oldest past MaximumCount.
		/// </summary>
		public void Add(string path)
		{
			string existing = files.FirstOrDefault(f => string.Equals(f, path, StringComparison.OrdinalIgnoreCase));
			if (existing != null)
			{
				files.Remove(existing);
			}
			files.Insert(0, path);
			while (files.Count > MaximumCount)
			{
				files.RemoveAt(files.Count - 1);
			}

			var stored = new StringCollection();
			stored.AddRange(files.ToArray());
			Settings.Default[settingsKey] = stored;
		}

		private readonly string settingsKey;
		private readonly ObservableCollection<string> files = new ObservableCollection<string>();
		private readonly ReadOnlyObservableCollection<string> recentFiles;
	}
}
