/*
 * Drives the viewer, StartUpCheck and FdseBridge against the Fdse programs in the program folder's
 * Fdse\x86 folder. The tests judge results by waiting for lines in fdstub.log, for process counts
 * and for exits. Tests that read the log call Settings first, because it rewrites the
 * configuration and clears the log. Programs that a test moves or replaces are put back in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenViewer;
using Ralvanex.Utilites.NsAssist;
using Xunit;
using Screen = Ralvanex.NextScreen.NextScreenViewer.Screen;

/// <summary>
/// FdseBridge and the viewer's use of it, run against the native Fdse stand-in.
/// </summary>
public class FdseTests
{
	static string Fdse(string name)
	{
		return Path.Combine(TestSupport.ProgramFolder, "Fdse", "x86", name);
	}

	static string FdseLog
	{
		get { return Fdse("fdstub.log"); }
	}

	/// <summary>
	/// Starts from a reset folder and the configuration that CheckConfig writes, changes only
	/// UseNewMultiScreen and saves it for the viewer. Deleting the log lets Logged see only lines
	/// written after this.
	/// </summary>
	static void Settings(bool useNewMultiScreen)
	{
		TestSupport.ResetProgramFolder();
		TestSupport.Call(typeof(NsViewer), "CheckConfig");
		Config config = new Config();
		config.GetConfigAll();
		config.BasicSpec.UseNewMultiScreen = useNewMultiScreen;
		config.SaveConfigFile();
		File.Delete(FdseLog);
	}

	/// <summary>
	/// Polls for up to 3000 ms. Callers end text with \n, so a logged line with an extra trailing
	/// argument does not match.
	/// </summary>
	static bool Logged(string text)
	{
		return TestSupport.WaitFor(() => File.Exists(FdseLog) && File.ReadAllText(FdseLog).Contains(text), 3000);
	}

	[Fact]
	public void NewMultiScreenModeHandsOverToTheScheduler()
	{
		Settings(true);
		Assert.True(File.Exists(Fdse("FdScheduler.exe")));
		TestSupport.Call(typeof(NsViewer), "Main");
		Assert.True(Logged("FdScheduler -c " + new Config().FileName + "\n"));
		// Leaves a quit request in the control file of the scheduler that was started.
		File.WriteAllText(Fdse("FdScheduler.ctl"), "quit");
	}

	[Fact]
	public void StartUpCheckPassesWithTheFdseProgramsAndNamesAMissingOne()
	{
		Settings(false);
		Assert.True(new StartUpCheck().DoCheck(false));
		string telop = Fdse("FdseTelop.exe");
		// With FdseTelop.exe moved away, DoCheck fails, and Main's message box, answered OK, names
		// the full path. finally moves the file back even when an assertion throws.
		File.Move(telop, telop + ".away");
		try
		{
			Assert.False(new StartUpCheck().DoCheck(false));
			string message = TestSupport.AnswerMessageBox(DialogResult.OK, () => TestSupport.Call(typeof(NsViewer), "Main"));
			Assert.Contains(telop, message);
		}
		finally
		{
			File.Move(telop + ".away", telop);
		}
	}

	[Fact]
	public void TelopScreenGetsEachCommandTheStageSendsAndQuits()
	{
		Settings(false);
		NsViewer viewer = TestSupport.Viewer();
		// Reading Handle makes WinForms create the viewer's window now.
		IntPtr handle = viewer.Handle;
		string stage = TestSupport.Get<string>(viewer, "stageDirectory") + "\\t.xml";
		TestSupport.Set(viewer, "currentStageFile", stage);
		Screen telop = new Screen();
		telop.id = "7";
		telop.type = "telop";
		// A single telop screen with id 7 replaces the viewer's screens, and CreateTelopScreen is
		// given its index 0.
		TestSupport.Set(viewer, "screen", new[] { telop });

		TestSupport.Call(viewer, "CreateTelopScreen", 0);
		Assert.True(telop.IsFdseScreen);
		Assert.True(TestSupport.WaitFor(() => Process.GetProcessesByName("FdseTelop").Length == 1, 3000));
		Assert.True(Logged("FdseTelop -s " + stage + " -i 7 -t false -ip false -ar -x 0 -y 0\n"));

		TestSupport.Call(viewer, "StartScreen");
		TestSupport.Call(viewer, "SyncScreen");
		Assert.Equal("running", viewer.Status);
		TestSupport.Call(viewer, "StopScreen");
		// Each command is checked with Contains, so each must appear at least once, but their
		// order is not checked.
		foreach (string command in new[] { "Start", "InitializeScreen", "StartNotWait", "Pause", "Stop", "Quit" })
		{
			Assert.True(Logged("-i 7 -t false -ip false -ar -x 0 -y 0 -c " + command + "\n"), command);
		}
		Assert.True(TestSupport.WaitFor(() => Process.GetProcessesByName("FdseTelop").Length == 0, 3000));
		Assert.Equal("stopped", TestSupport.Get<string>(viewer, "stageStatus"));
	}

	[Fact]
	public void WindowStatusGivesTheLinesSyncFdScreenReadsAndLeftoverScreensAreEnded()
	{
		Settings(true);
		NsViewer viewer = TestSupport.Viewer();
		IntPtr handle = viewer.Handle;
		string output = null;
		// GetStatus succeeds with a reply of two lines, such as "[-1]:1A" then "0", and
		// SyncFdScreen then gets the viewer running.
		Assert.True(new FdseBridge("s.xml", FdseBridge.ScreenTypes.Window, -1, "1a").SendCommandToScreen(FdseBridge.Commands.GetStatus, ref output));
		string[] lines = output.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal(2, lines.Length);
		Assert.Matches(@"^\[-1\]:[0-9A-F]+$", lines[0]);
		Assert.Equal("0", lines[1]);
		TestSupport.Call(viewer, "SyncFdScreen");
		Assert.Equal("running", viewer.Status);

		Process leftover = Process.Start(Fdse("FdseMulti.exe"));
		FdseBridge.QuitFdseScreen(TestSupport.ProgramFolder);
		Assert.True(leftover.WaitForExit(3000));
	}

	[Fact]
	public void ReplyNotEndingInZeroAndMissingProgramFail()
	{
		string monitor = Fdse("FdProcMon.exe");
		File.Move(monitor, monitor + ".away");
		try
		{
			FdseBridge bridge = new FdseBridge("s.xml", FdseBridge.ScreenTypes.Window, -1, "1a");
			string output = null;
			// With FdProcMon.exe moved away, GetStatus fails.
			Assert.False(bridge.SendCommandToScreen(FdseBridge.Commands.GetStatus, ref output));
			// With no window handle in time, the stage runs without attaching the window.
			NsViewer viewer = TestSupport.Viewer();
			TestSupport.Call(viewer, "SyncFdScreen");
			Assert.Equal("running", viewer.Status);

			// An executable shell script takes the monitor's place and replies with -3 as its last
			// line. SendCommandToScreen then returns false, yet output still holds the whole
			// reply.
			File.WriteAllText(monitor, "#!/bin/sh\nprintf '[-1]:1A\\r\\n0\\r\\n-3\\r\\n'\n");
			Process.Start("chmod", "+x " + monitor).WaitForExit();
			Assert.False(bridge.SendCommandToScreen(FdseBridge.Commands.GetStatus, ref output));
			Assert.EndsWith("-3\r\n", output);
		}
		finally
		{
			// The script is deleted first because File.Move throws when the target exists.
			File.Delete(monitor);
			File.Move(monitor + ".away", monitor);
		}
	}

	[Fact]
	public void NsAssistStartedAsTheViewerStartsItEndsOnTheQuitRequest()
	{
		Process assist = Process.Start(TestSupport.ProgramFolder + @"\NsAssist.exe");
		Assert.True(TestSupport.WaitFor(() => Process.GetProcessesByName("NsAssist").Length > 0, 3000));
		// Writes quit into NsAssist.ctl in the startup folder, and the running NsAssist.exe must
		// exit within 3 s.
		MainForm.QuitNsAssistByControlFile();
		Assert.True(assist.WaitForExit(3000));
	}
}
