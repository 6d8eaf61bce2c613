/*
 * Covers the settings file, the folder layout the viewer makes on first start, the licence check
 * and the rolling log. Config is read with GetConfigAll and written with SaveConfigFile or Create.
 * Each test that depends on the settings file first clears the program folder, so a test does not
 * see files left by the previous one.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.LicenseKey;
using Ralvanex.NextScreen.NextScreenViewer;
using Xunit;

public class SettingsTests
{
	string ConfigFile
	{
		get { return Path.Combine(TestSupport.ProgramFolder, "NsViewerConfig.xml"); }
	}

	[Fact]
	public void ViewerFirstRunMakesSettingsFoldersAndChannelFileAndSecondRunKeepsThem()
	{
		TestSupport.ResetProgramFolder();
		Assert.True((bool)TestSupport.Call(typeof(NsViewer), "CheckConfig"));

		string data = Path.Combine(TestSupport.ProgramFolder, "data");
		string channel = Path.Combine(data, "channel", "channel.xml");
		Assert.True(File.Exists(ConfigFile));
		// Each content kind gets a folder under both data and upload.
		foreach (string sub in new[] { "stage", "channel", "image", "movie", "flash", "telop", "web" })
		{
			Assert.True(Directory.Exists(Path.Combine(data, sub)), sub);
			Assert.True(Directory.Exists(Path.Combine(TestSupport.ProgramFolder, "upload", sub)), sub);
		}
		ScheduleInfo schedule = new ScheduleInfo();
		// A fresh channel file holds a default schedule with an empty default stage and nothing to
		// move on to.
		Assert.True(schedule.GetFromXml(channel, "default"));
		Assert.Equal("", schedule.DefaultStage);
		Assert.False(schedule.MoveToNext());

		Config config = new Config();
		config.GetConfigAll();
		config.BasicSpec.Port = 12000;
		config.SaveConfigFile();
		// The port and the channel are changed before a second CheckConfig, to show that it leaves
		// existing files as they are.
		File.WriteAllText(channel, "<channel><schedule type=\"default\" defaultStage=\"a.xml\" /></channel>");

		Assert.True((bool)TestSupport.Call(typeof(NsViewer), "CheckConfig"));
		Config again = new Config();
		Assert.True(again.GetConfigAll());
		Assert.Equal(12000, again.BasicSpec.Port);
		Assert.Contains("a.xml", File.ReadAllText(channel));
	}

	[Fact]
	public void CreateKeepsOrReplacesAndPortIsWrittenAndReadBack()
	{
		TestSupport.ResetProgramFolder();
		Config config = new Config();
		// Create(false) writes defaults only when no settings file exists. Create(true) replaces
		// the file, bringing back port 11929 and the data folder under the program folder.
		Assert.True(config.Create(false));
		config.BasicSpec.Port = 8080;
		config.DataDir = "elsewhere";
		Assert.True(config.SaveConfigFile());

		Config kept = new Config();
		Assert.True(kept.Create(false));
		Assert.True(kept.GetConfigAll());
		Assert.Equal(8080, kept.BasicSpec.Port);
		Assert.Equal("elsewhere", kept.DataDir);
		// The default settings hold exactly one upload entry.
		Assert.Single(kept.Upload);

		Assert.True(kept.Create(true));
		Config replaced = new Config();
		Assert.True(replaced.GetConfigAll());
		Assert.Equal(11929, replaced.BasicSpec.Port);
		Assert.Equal(Path.Combine(TestSupport.ProgramFolder, "data"), replaced.DataDir);
	}

	[Fact]
	public void MissingOrBrokenSettingsFileReadsFalseAndKeepsDefaults()
	{
		TestSupport.ResetProgramFolder();
		Config config = new Config();
		// With no file, GetConfigAll returns false. A cut-off file whose port is not a number also
		// returns false, sets ErrorMessage and leaves the default port of 11929.
		Assert.False(config.GetConfigAll());
		File.WriteAllText(ConfigFile, "<Config><BasicSpec><Port>x</Port>");
		Assert.False(config.GetConfigAll());
		Assert.NotEqual("", config.ErrorMessage);
		Assert.Equal(11929, config.BasicSpec.Port);
	}

	[Fact]
	public void LicenceCheckRefusesInEveryForm()
	{
		// The test expects every constructor form to end with Auth false. This includes the one
		// that shows a message box, whose text is captured by answering it with OK.
		Assert.False(new CheckLicenseKey(NextScreenApp.NextScreenViewer, false).Auth);
		Assert.False(new CheckLicenseKey(null, NextScreenApp.Viewer, false).Auth);
		CheckLicenseKey withDialog = null;
		string text = TestSupport.AnswerMessageBox(DialogResult.OK, () => withDialog = new CheckLicenseKey(null, NextScreenApp.Viewer));
		Assert.False(withDialog.Auth);
		Assert.Contains("ライセンスキー", text);
	}

	[Fact]
	public void LogWritesTimedLinesOfEachTypeAndDropsOldOnes()
	{
		string file = Path.Combine(TestSupport.ProgramFolder, "data", "Log", "Test", "log.txt");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		// With 30 days kept, the 31-day-old line is dropped and the 29-day-old one stays. That
		// leaves 2 - 1 + 3 = 4 lines after the three writes.
		string old = DateTime.Now.AddDays(-31).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
		string recent = DateTime.Now.AddDays(-29).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
		// Each line is a timestamp, a type and a text separated by tabs, the same layout the
		// writes below are checked for.
		File.WriteAllLines(file, new[] { old + "\tNotice\told", recent + "\tNotice\trecent" });

		NsLog log = new NsLog(file, 30);
		log.Write(NsLog.Types.Information, "info");
		log.Write(NsLog.Types.Notice, "notice");
		log.Write(NsLog.Types.Error, "error");

		string[] lines = File.ReadAllLines(file);
		Assert.Equal(4, lines.Length);
		Assert.EndsWith("\tNotice\trecent", lines[0]);
		string today = DateTime.Now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
		Assert.StartsWith(today, lines[1]);
		Assert.EndsWith("\tInformation\tinfo", lines[1]);
		Assert.EndsWith("\tNotice\tnotice", lines[2]);
		Assert.EndsWith("\tError\terror", lines[3]);
	}

	[Fact]
	public void LogThatCannotBeMadeThrows()
	{
		string blocker = Path.Combine(TestSupport.ProgramFolder, "blocker");
		// A file named blocker sits where a folder is needed, so making the log's folder fails
		// with an IOException.
		File.WriteAllText(blocker, "");
		Assert.ThrowsAny<IOException>(() => new NsLog(Path.Combine(blocker, "log.txt"), 30));
	}
}
