/*
 * Tests the settings program's form by calling its private handlers directly. OpenWithSettings
 * builds the form and runs ReadConfigFile, which loads the settings file into the controls. Each
 * test then changes controls and invokes a button or link handler through reflection. It then
 * checks the saved file, the folders created, the processes ended or left running, and the message
 * boxes shown. Every test starts from a cleared program folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenViewer;
using Xunit;

/// <summary>
/// The settings program's handlers, reached behind its Load (whose licence check ends the program).
/// </summary>
public class ViewerConfigTests
{
	static ViewerConfig OpenWithSettings()
	{
		// The form is built but never shown, and ReadConfigFile is run by hand so the controls
		// hold the saved settings.
		ViewerConfig form = new ViewerConfig();
		TestSupport.Call(form, "ReadConfigFile");
		return form;
	}

	static T Control<T>(ViewerConfig form, string name)
	{
		// Controls are private fields of the form, read by their names.
		return TestSupport.Get<T>(form, name);
	}

	[Fact]
	public void ReadConfigFileFillsEveryControlFromTheSettingsFile()
	{
		TestSupport.ResetProgramFolder();
		Config config = new Config();
		config.Create(true);
		// Each option set here differs from its default, so each control can be checked against
		// it.
		config.DataDir = Path.Combine(TestSupport.ProgramFolder, "data2");
		config.AllInOne = true;
		config.BasicSpec.TopMost = true;
		config.BasicSpec.UseNewMultiScreen = true;
		config.BasicSpec.UpdateViaRemovableMedia = true;
		// 70000 lies above the port control's range; the test expects it to be shown as 65535.
		config.BasicSpec.Port = 70000;
		((Config.UploadInfo)config.Upload[0]).Address = "localhost";
		config.SaveConfigFile();

		using (ViewerConfig form = OpenWithSettings())
		{
			Assert.Equal(config.DataDir, Control<TextBox>(form, "textBox_DataFolder").Text);
			Assert.Equal(config.UploadDir, Control<TextBox>(form, "textBox_UploadFolder").Text);
			Assert.True(Control<CheckBox>(form, "checkBox_AllInOne").Checked);
			Assert.True(Control<CheckBox>(form, "checkBox_TopMost").Checked);
			Assert.False(Control<CheckBox>(form, "checkBox_NotActivate").Checked);
			Assert.True(Control<CheckBox>(form, "checkBox_UseNewMultiScreen").Checked);
			Assert.True(Control<CheckBox>(form, "checkBox_UpdateViaRemovableMedia").Checked);
			Assert.Equal("localhost", Control<TextBox>(form, "textBox_UploadAddress").Text);
			Assert.Equal(65535m, Control<NumericUpDown>(form, "numericUpDown_Port").Value);
			// Reading the settings also creates the content folders under the configured data and
			// upload folders.
			Assert.True(Directory.Exists(Path.Combine(config.DataDir, "stage")));
			Assert.True(Directory.Exists(Path.Combine(config.UploadDir, "web")));
		}
	}

	[Fact]
	public void ReadConfigFileWritesDefaultsWhenTheFileIsMissing()
	{
		TestSupport.ResetProgramFolder();
		using (ViewerConfig form = OpenWithSettings())
		{
			// A missing file is written with defaults before the controls are filled: port 11929,
			// and data under the program folder.
			Assert.True(File.Exists(new Config().FileName));
			Assert.Equal(11929m, Control<NumericUpDown>(form, "numericUpDown_Port").Value);
			Assert.Equal(Path.Combine(TestSupport.ProgramFolder, "data"), Control<TextBox>(form, "textBox_DataFolder").Text);
		}
	}

	[Fact]
	public void OkWritesEveryControlBackAndStopsImportModules()
	{
		TestSupport.ResetProgramFolder();
		string folder = TestSupport.ProgramFolder;
		// These two programs are started before OK so the test can see the OK handler end them;
		// the short sleep gives them time to start.
		Process controller = Process.Start(Path.Combine(folder, "NvController.exe"));
		Process import = Process.Start(Path.Combine(folder, "Fdse", "x86", "FdImport.exe"));
		Thread.Sleep(300);
		using (ViewerConfig form = OpenWithSettings())
		{
			string data = Path.Combine(folder, "data3");
			Control<TextBox>(form, "textBox_DataFolder").Text = data;
			Control<CheckBox>(form, "checkBox_NotUseCoverScreen").Checked = true;
			Control<CheckBox>(form, "checkBox_NotHideTaskBar").Checked = true;
			Control<CheckBox>(form, "checkBox_AllInOne").Checked = true;
			Control<TextBox>(form, "textBox_UploadUserName").Text = "signage";
			Control<NumericUpDown>(form, "numericUpDown_Port").Value = 12345;
			// OK writes every control into the settings file and creates the content folders under
			// the new data folder. TopMost stays false because its box was left unchanged.
			TestSupport.Call(form, "button_OK_Click", null, EventArgs.Empty);

			Config saved = new Config();
			Assert.True(saved.GetConfigAll());
			Assert.Equal(data, saved.DataDir);
			Assert.True(saved.BasicSpec.NotUseCoverScreen);
			Assert.True(saved.BasicSpec.NotHideTaskBar);
			Assert.False(saved.BasicSpec.TopMost);
			Assert.True(saved.AllInOne);
			Assert.Equal("signage", ((Config.UploadInfo)saved.Upload[0]).User);
			Assert.Equal(12345, saved.BasicSpec.Port);
			Assert.True(Directory.Exists(Path.Combine(data, "movie")));
			// With removable-media updates off, as here, both processes are expected to exit
			// within 5000 ms each.
			Assert.True(controller.WaitForExit(5000));
			Assert.True(import.WaitForExit(5000));
		}
	}

	[Fact]
	public void OkLeavesImportModulesRunningWhenRemovableMediaUpdatesAreOn()
	{
		TestSupport.ResetProgramFolder();
		Process controller = Process.Start(Path.Combine(TestSupport.ProgramFolder, "NvController.exe"));
		try
		{
			using (ViewerConfig form = OpenWithSettings())
			{
				Control<CheckBox>(form, "checkBox_UpdateViaRemovableMedia").Checked = true;
				TestSupport.Call(form, "button_OK_Click", null, EventArgs.Empty);
				// With removable-media updates on, the controller is still running a second later;
				// the finally block kills it so it does not outlive the test.
				Assert.False(controller.WaitForExit(1000));
			}
		}
		finally
		{
			controller.Kill();
		}
	}

	[Fact]
	public void CancelClosesWithoutSaving()
	{
		TestSupport.ResetProgramFolder();
		using (ViewerConfig form = OpenWithSettings())
		{
			Control<NumericUpDown>(form, "numericUpDown_Port").Value = 2000;
			bool closed = false;
			form.FormClosed += delegate { closed = true; };
			// Reading Handle creates the window. Without a window, Close would only dispose the
			// form and FormClosed would not be raised.
			IntPtr handle = form.Handle;
			TestSupport.Call(form, "button_Cancel_Click", null, EventArgs.Empty);
			Assert.True(closed);
		}
		Config saved = new Config();
		saved.GetConfigAll();
		// Cancel leaves the default port 11929 in the file, not the 2000 typed into the control.
		Assert.Equal(11929, saved.BasicSpec.Port);
	}

	[Fact]
	public void MaintenanceClearsSettingsAndChannelFileBackToDefaults()
	{
		TestSupport.ResetProgramFolder();
		Config config = new Config();
		config.Create(true);
		config.BasicSpec.Port = 3000;
		config.SaveConfigFile();
		string channel = Path.Combine(config.DataDir, "channel", "channel.xml");
		using (ViewerConfig form = OpenWithSettings())
		{
			// After the form has loaded, the channel file is replaced with one holding only a
			// monday schedule.
			File.WriteAllText(channel, "<channel><schedule type=\"monday\" defaultStage=\"x.xml\" /></channel>");
			Button clear = Control<Button>(form, "button_DeleteConfig");
			CheckBox deleteConfig = Control<CheckBox>(form, "checkBox_DeleteConfig");
			CheckBox deleteChannel = Control<CheckBox>(form, "checkBox_DeleteChannel");
			// The clear button stays disabled until a delete box is checked.
			Assert.False(clear.Enabled);
			deleteConfig.Checked = true;
			Assert.True(clear.Enabled);
			deleteChannel.Checked = true;

			// Answering Yes to the confirmation clears both the settings file and the channel
			// file, and the controls are refilled with the defaults.
			string question = TestSupport.AnswerMessageBox(DialogResult.Yes, () => TestSupport.Call(form, "button_DeleteConfig_Click", null, EventArgs.Empty));

			Assert.Contains("削除しますか", question);
			Assert.Equal(11929m, Control<NumericUpDown>(form, "numericUpDown_Port").Value);
			Config saved = new Config();
			Assert.True(saved.GetConfigAll());
			Assert.Equal(11929, saved.BasicSpec.Port);
			ScheduleInfo schedule = new ScheduleInfo();
			Assert.True(schedule.GetFromXml(channel, "default"));
			// The channel file now holds a default schedule and no monday one.
			Assert.False(schedule.GetFromXml(channel, "monday"));
		}
	}

	[Fact]
	public void MaintenanceAnsweredNoKeepsSettings()
	{
		TestSupport.ResetProgramFolder();
		Config config = new Config();
		config.Create(true);
		config.BasicSpec.Port = 3000;
		config.SaveConfigFile();
		using (ViewerConfig form = OpenWithSettings())
		{
			Control<CheckBox>(form, "checkBox_DeleteConfig").Checked = true;
			// Answering No leaves the saved port at 3000.
			TestSupport.AnswerMessageBox(DialogResult.No, () => TestSupport.Call(form, "button_DeleteConfig_Click", null, EventArgs.Empty));
			Config saved = new Config();
			saved.GetConfigAll();
			Assert.Equal(3000, saved.BasicSpec.Port);
		}
	}

	[Fact]
	public void PortLinkNewStageBoxProxyButtonAndLicenceLink()
	{
		TestSupport.ResetProgramFolder();
		using (ViewerConfig form = OpenWithSettings())
		{
			NumericUpDown port = Control<NumericUpDown>(form, "numericUpDown_Port");
			port.Value = 80;
			// The port-default link puts the port back to 11929, whatever value was entered.
			TestSupport.Call(form, "linkLabel_PortDefault_LinkClicked", null, null);
			Assert.Equal(11929m, port.Value);

			CheckBox newStage = Control<CheckBox>(form, "checkBox_UseNewMultiScreen");
			CheckBox openGL = Control<CheckBox>(form, "checkBox_OpenGLEnabledOnMulti");
			CheckBox preload = Control<CheckBox>(form, "checkBox_NotUsePreloadStage");
			// The OpenGL and preload boxes follow the new multi-screen box and are enabled only
			// while it is checked.
			Assert.False(openGL.Enabled || preload.Enabled);
			newStage.Checked = true;
			Assert.True(openGL.Enabled && preload.Enabled);
			newStage.Checked = false;
			Assert.False(openGL.Enabled || preload.Enabled);

			string log = Path.Combine(TestSupport.ProgramFolder, "Fdse", "x86", "fdstub.log");
			// The proxy button is expected to run a program that logs FdProxyConfig to fdstub.log.
			// Deleting the log first makes the check see only this call.
			File.Delete(log);
			TestSupport.Call(form, "button_ChangeProxy_Click", null, EventArgs.Empty);
			Assert.Contains("FdProxyConfig", File.ReadAllText(log));

			// The licence link ends in a refusal message box, which is answered with OK.
			string refusal = TestSupport.AnswerMessageBox(DialogResult.OK, () => TestSupport.Call(form, "linkLabel_LisenceKey_LinkClicked", null, null));
			Assert.Contains("ライセンスキーを確認できません", refusal);
		}
	}
}
