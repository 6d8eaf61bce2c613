/*
 * Appends timestamped, tab-separated lines to a UTF-8 log file. At most once per calendar day it
 * rewrites the file without the lines older than the configured number of days. Write is
 * serialized by a private lock and swallows all I/O errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Ralvanex.NextScreen.NextScreenViewer
{
	/// <summary>
	/// ログファイル。1 行 1 件で時刻を付けて追記し、days 日より古い行は捨てる。
	/// </summary>
	public class NsLog
	{
		public enum Types
		{
			Information,
			Notice,
			Error,
		}

		private const string TimeFormat = "yyyy/MM/dd HH:mm:ss";
		private readonly string file;
		private readonly int days;
		private readonly object lockObject = new object();
		private DateTime lastPurge = DateTime.MinValue;

		/// <summary>
		/// ファイルを作れなければ例外を投げる
		/// </summary>
		public NsLog(string file, int days)
		{
			this.file = file.Replace('\\', Path.DirectorySeparatorChar);
			this.days = days;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(this.file)));
			// Appending empty text creates the file if it is absent and leaves an existing one
			// unchanged, so a bad path fails here rather than on the first Write.
			File.AppendAllText(this.file, "", Encoding.UTF8);
		}

		public void Write(Types type, string text)
		{
			lock (lockObject)
			{
				try
				{
					// lastPurge starts at MinValue, so the first Write in each process also
					// purges.
					if (lastPurge != DateTime.Today)
					{
						Purge();
						lastPurge = DateTime.Today;
					}
					// Each line is the timestamp in TimeFormat, a tab, the type name such as
					// Error, a tab, then the text.
					string line = DateTime.Now.ToString(TimeFormat, CultureInfo.InvariantCulture) + "\t" + type + "\t" + text + Environment.NewLine;
					File.AppendAllText(file, line, Encoding.UTF8);
				}
				catch
				{
				}
			}
		}

		private void Purge()
		{
			DateTime limit = DateTime.Now.AddDays(-days);
			List<string> kept = new List<string>();
			foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
			{
				DateTime time;
				// Lines whose start does not parse as a timestamp, such as continuation lines of
				// multi-line text, are kept. With days 7, a line stamped eight days ago is
				// dropped.
				if (line.Length >= TimeFormat.Length
					&& DateTime.TryParseExact(line.Substring(0, TimeFormat.Length), TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out time)
					&& time < limit)
				{
					continue;
				}
				kept.Add(line);
			}
			File.WriteAllLines(file, kept.ToArray(), Encoding.UTF8);
		}
	}
}
