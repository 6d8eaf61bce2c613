/*
 * Loads one day's schedule from a channel XML file and walks its entries. GetFromXml picks the
 * first schedule element whose type attribute equals the requested day type, parses each entry
 * into a ScheduleInfo and stores the list privately. MoveToNext copies the next entry's fields
 * into this object's own public fields, which InTime then tests. NvDateTime supplies the day type
 * and the minute-of-day values these are compared with.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Ralvanex.NextScreen.NextScreenViewer
{
	/// <summary>
	/// チャネルファイルの一日分のスケジュール。読み込んだエントリを MoveToNext で順に辿る。
	/// </summary>
	public class ScheduleInfo
	{
		public int StartLongMin;
		public int EndLongMin;
		public string StageName = "";
		public string ScheduleType = "";
		public string Command = "";
		public string DefaultStage = "";

		private List<ScheduleInfo> entries = new List<ScheduleInfo>();
		private int position = -1;

		/// <summary>
		/// dateType のスケジュールとデフォルトステージを読み込む。ファイルか型が無いか不正なら false。
		/// </summary>
		public bool GetFromXml(string channelFile, string dateType)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				using (FileStream fs = File.OpenRead(channelFile))
				{
					doc.Load(fs);
				}
				// Only direct schedule children of the root are searched, and the first matching
				// type wins; later duplicates are ignored.
				foreach (XmlElement schedule in doc.DocumentElement.SelectNodes("schedule"))
				{
					if (schedule.GetAttribute("type") != dateType)
					{
						continue;
					}
					List<ScheduleInfo> list = new List<ScheduleInfo>();
					// A schedule with no entries still succeeds, and MoveToNext then returns false
					// at once.
					foreach (XmlElement entry in schedule.SelectNodes("entry"))
					{
						ScheduleInfo info = new ScheduleInfo();
						// A missing or malformed start or end throws; the outer catch turns that
						// into false, and the previous entries stay unchanged.
						info.StartLongMin = ToLongMin(entry.GetAttribute("start"));
						info.EndLongMin = ToLongMin(entry.GetAttribute("end"));
						info.StageName = entry.GetAttribute("stage");
						info.ScheduleType = entry.GetAttribute("type");
						info.Command = entry.GetAttribute("command");
						list.Add(info);
					}
					entries = list;
					position = -1;
					DefaultStage = schedule.GetAttribute("defaultStage");
					return true;
				}
			}
			catch
			{
			}
			return false;
		}

		private static int ToLongMin(string time)
		{
			// H:mm accepts both 9:05 and 09:05, and 9:05 gives 545; 24:00 does not parse.
			DateTime t = DateTime.ParseExact(time, "H:mm", CultureInfo.InvariantCulture);
			return t.Hour * 60 + t.Minute;
		}

		/// <summary>
		/// 次のエントリへ進む。最後のエントリの後は false。
		/// </summary>
		public bool MoveToNext()
		{
			if (position + 1 >= entries.Count)
			{
				return false;
			}
			position++;
			ScheduleInfo current = entries[position];
			StartLongMin = current.StartLongMin;
			EndLongMin = current.EndLongMin;
			StageName = current.StageName;
			ScheduleType = current.ScheduleType;
			Command = current.Command;
			return true;
		}

		public bool InTime(int longMin)
		{
			// Start is inclusive and end exclusive, so 9:00-10:00 covers 540 to 599 and 600 is
			// outside. An entry whose end is not after its start never matches.
			return StartLongMin <= longMin && longMin < EndLongMin;
		}
	}

	public class NvDateTime
	{
		/// <summary>
		/// チャネルファイルでその日を表す型 (曜日の英語名の小文字)
		/// </summary>
		public static string ConvertDateTimeToDateType(DateTime dateTime)
		{
			// For example, a Monday gives "monday"; ToLower uses the current culture.
			return dateTime.DayOfWeek.ToString().ToLower();
		}

		/// <summary>
		/// 0 時からの分
		/// </summary>
		public static int GetTimeLongMinNow()
		{
			DateTime now = DateTime.Now;
			// Seconds are dropped, so 13:45:59 gives 825.
			return now.Hour * 60 + now.Minute;
		}
	}
}
