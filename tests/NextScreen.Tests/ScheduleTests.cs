/*
 * Each viewer test writes channel.xml into the data folder, creates a viewer, calls
 * GetDailySchedule and then reads the viewer's schedule fields. The last test calls ScheduleInfo
 * and NvDateTime directly. Stage files are expected to be under stageDirectory, and nextSchedule
 * names the entry that follows the current one.
 */
using System;
using System.IO;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenViewer;
using Xunit;

public class ScheduleTests
{
	/// <summary>
	/// Resets the program folder to the configuration CheckConfig writes, then overwrites
	/// channel\channel.xml under DataDir and returns that path.
	/// </summary>
	static string WriteChannel(string xml)
	{
		TestSupport.ResetProgramFolder();
		TestSupport.Call(typeof(NsViewer), "CheckConfig");
		Config config = new Config();
		config.GetConfigAll();
		string channel = Path.Combine(config.DataDir, "channel", "channel.xml");
		File.WriteAllText(channel, xml);
		return channel;
	}

	static string StageFile(NsViewer viewer, string name)
	{
		return TestSupport.Get<string>(viewer, "stageDirectory") + "\\" + name;
	}

	[Fact]
	public void TodaysScheduleRunsTheEntryInTimeAndTheNextEntryFollows()
	{
		// Today's date type, such as "monday", selects the second schedule over the default one.
		// Since InTime's end is exclusive, day.xml is in time from 0:00 up to 23:59.
		string today = NvDateTime.ConvertDateTimeToDateType(DateTime.Now);
		WriteChannel("<channel><schedule type=\"default\" defaultStage=\"idle.xml\" />"
			+ "<schedule type=\"" + today + "\" defaultStage=\"\">"
			+ "<entry start=\"0:00\" end=\"23:59\" stage=\"day.xml\" type=\"\" command=\"\" />"
			+ "<entry start=\"23:59\" end=\"23:59\" stage=\"late.xml\" type=\"\" command=\"\" />"
			+ "</schedule></channel>");
		NsViewer viewer = TestSupport.Viewer();

		Assert.True((bool)TestSupport.Call(viewer, "GetDailySchedule"));

		Assert.Equal(today, TestSupport.Get<string>(viewer, "currentScheduleDateType"));
		Assert.Equal(StageFile(viewer, "day.xml"), TestSupport.Get<string>(viewer, "currentStageFile"));
		Assert.False(TestSupport.Get<bool>(viewer, "defaultStageRun"));
		Assert.Equal("late.xml", TestSupport.Get<ScheduleInfo>(viewer, "nextSchedule").StageName);

		// After late.xml, the next entry is day.xml again, so the entries repeat in a cycle.
		TestSupport.Call(viewer, "MoveToNextSchedule");
		Assert.Equal("day.xml", TestSupport.Get<ScheduleInfo>(viewer, "nextSchedule").StageName);
	}

	[Fact]
	public void MissingDateTypeFallsBackToDefaultAndItsDefaultStage()
	{
		// There is no schedule for today, so "default" is used. Both entries run from 0:00 to
		// 0:00, which is never in time, so no entry is current and the default stage idle.xml
		// runs, while the first entry, a.xml, comes next.
		WriteChannel("<channel><schedule type=\"default\" defaultStage=\"idle.xml\">"
			+ "<entry start=\"0:00\" end=\"0:00\" stage=\"a.xml\" type=\"\" command=\"\" />"
			+ "<entry start=\"0:00\" end=\"0:00\" stage=\"b.xml\" type=\"\" command=\"\" />"
			+ "</schedule></channel>");
		NsViewer viewer = TestSupport.Viewer();

		Assert.True((bool)TestSupport.Call(viewer, "GetDailySchedule"));

		Assert.Equal("default", TestSupport.Get<string>(viewer, "currentScheduleDateType"));
		Assert.Null(TestSupport.Get<ScheduleInfo>(viewer, "currentSchedule"));
		Assert.True(TestSupport.Get<bool>(viewer, "defaultStageRun"));
		Assert.Equal(StageFile(viewer, "idle.xml"), TestSupport.Get<string>(viewer, "currentStageFile"));
		Assert.Equal("a.xml", TestSupport.Get<ScheduleInfo>(viewer, "nextSchedule").StageName);
	}

	[Fact]
	public void NoEntryInTimeAndNoDefaultStageRunsNothing()
	{
		WriteChannel("<channel><schedule type=\"default\" defaultStage=\"\" /></channel>");
		NsViewer viewer = TestSupport.Viewer();

		// GetDailySchedule still returns true when nothing can run.
		Assert.True((bool)TestSupport.Call(viewer, "GetDailySchedule"));

		Assert.Equal("", TestSupport.Get<string>(viewer, "currentStageFile"));
		Assert.Equal("stopped", TestSupport.Get<string>(viewer, "stageStatus"));
		Assert.Null(TestSupport.Get<ScheduleInfo>(viewer, "nextSchedule"));
	}

	[Fact]
	public void PreviewTakesTheStageNamedOnTheCommandLine()
	{
		WriteChannel("<channel />");
		NsViewer viewer = TestSupport.Viewer();
		// In preview mode, previewStageName is run even though the channel file has no schedule.
		TestSupport.Set(viewer, "previewModeFlag", true);
		TestSupport.Set(viewer, "previewStageName", "preview.xml");

		Assert.True((bool)TestSupport.Call(viewer, "GetDailySchedule"));

		Assert.Equal(StageFile(viewer, "preview.xml"), TestSupport.Get<string>(viewer, "currentStageFile"));
		Assert.Equal("default", TestSupport.Get<string>(viewer, "currentScheduleDateType"));
	}

	[Fact]
	public void ScheduleRulesInTimeEdgesDateTypesAndBrokenFiles()
	{
		string channel = WriteChannel("<channel><schedule type=\"monday\" defaultStage=\"m.xml\">"
			+ "<entry start=\"9:00\" end=\"12:30\" stage=\"a.xml\" type=\"t\" command=\"c\" /></schedule></channel>");
		ScheduleInfo schedule = new ScheduleInfo();
		Assert.False(schedule.GetFromXml(channel, "tuesday"));
		Assert.True(schedule.GetFromXml(channel, "monday"));
		Assert.Equal("m.xml", schedule.DefaultStage);
		// MoveToNext is needed before the first entry can be read, and it returns false after the
		// last one.
		Assert.True(schedule.MoveToNext());
		// 9:00 is 9 × 60 = 540 minutes, and 12:30 is 12 × 60 + 30 = 750.
		Assert.Equal(540, schedule.StartLongMin);
		Assert.Equal(750, schedule.EndLongMin);
		Assert.Equal("t", schedule.ScheduleType);
		Assert.Equal("c", schedule.Command);
		// The start minute is in time and the end minute is not: 540 through 749 are in, while 539
		// and 750 are out.
		Assert.False(schedule.InTime(539));
		Assert.True(schedule.InTime(540));
		Assert.True(schedule.InTime(749));
		Assert.False(schedule.InTime(750));
		Assert.False(schedule.MoveToNext());

		Assert.Equal("monday", NvDateTime.ConvertDateTimeToDateType(new DateTime(2026, 12, 14)));
		Assert.Equal("sunday", NvDateTime.ConvertDateTimeToDateType(new DateTime(2026, 12, 20)));

		// A start that is not a time makes GetFromXml return false instead of throwing, as a
		// missing file does.
		File.WriteAllText(channel, "<channel><schedule type=\"monday\"><entry start=\"nine\" /></schedule></channel>");
		Assert.False(new ScheduleInfo().GetFromXml(channel, "monday"));
		Assert.False(new ScheduleInfo().GetFromXml(channel + ".missing", "monday"));
	}
}
