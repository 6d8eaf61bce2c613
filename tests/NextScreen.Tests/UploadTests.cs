/*
 * Tests how the viewer cooperates with uploads through a status file in the upload folder. It
 * checks which markers in that file allow an upload or start an update, and how UpdateStage copies
 * uploaded files into the data folder. It also checks how the remote upload commands move through
 * their states. The constructor gives each test a fresh program folder, a viewer built by
 * TestSupport, and the upload and data folders from the settings file.
 */
using System;
using System.IO;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenViewer;
using Xunit;

public class UploadTests
{
	readonly NsViewer viewer;
	readonly string upload;
	readonly string data;

	public UploadTests()
	{
		TestSupport.ResetProgramFolder();
		TestSupport.Call(typeof(NsViewer), "CheckConfig");
		viewer = TestSupport.Viewer();
		Config config = new Config();
		config.GetConfigAll();
		upload = config.UploadDir;
		data = config.DataDir;
	}

	void Status(string text)
	{
		// Writes the status file that UploadCheck and UpdateCheck read.
		File.WriteAllText(Path.Combine(upload, "status"), text);
	}

	void Put(string root, string file, string text, DateTime written)
	{
		string path = Path.Combine(root, file);
		File.WriteAllText(path, text);
		// The write time is set after writing, so the date comparison in UpdateStage sees the
		// given dates.
		File.SetLastWriteTime(path, written);
	}

	[Fact]
	public void StatusFileMarkersDecideUploadCheckAndUpdateCheck()
	{
		// uploadStatus and the force flag are reset before each call, so the expected values come
		// from the file alone. An UPLOADEND line after none still counts as upload end, and
		// uploadendF also sets the force flag. An empty file or none allows uploads but starts no
		// update.
		var cases = new[]
		{
			new { Text = "", Upload = true, Update = false, State = UploadStatus.None, Force = false },
			new { Text = "none", Upload = true, Update = false, State = UploadStatus.None, Force = false },
			new { Text = "uploadding", Upload = false, Update = false, State = UploadStatus.UploadIng, Force = false },
			new { Text = "uploatstart", Upload = false, Update = false, State = UploadStatus.Start, Force = false },
			new { Text = "none\nUPLOADEND", Upload = true, Update = true, State = UploadStatus.UploadEnd, Force = false },
			new { Text = "uploadendF", Upload = true, Update = true, State = UploadStatus.UploadEnd, Force = true },
			new { Text = "uploadabort", Upload = true, Update = false, State = UploadStatus.UploadAbort, Force = false },
		};
		foreach (var c in cases)
		{
			Status(c.Text);
			TestSupport.Set(viewer, "uploadStatus", UploadStatus.None);
			Assert.Equal(c.Upload, (bool)TestSupport.Call(viewer, "UploadCheck"));
			Assert.Equal(c.State, TestSupport.Get<UploadStatus>(viewer, "uploadStatus"));
			TestSupport.Set(viewer, "uploadStatus", UploadStatus.None);
			TestSupport.Set(viewer, "uploadForceFlag", false);
			Assert.Equal(c.Update, (bool)TestSupport.Call(viewer, "UpdateCheck"));
			Assert.Equal(c.Force, TestSupport.Get<bool>(viewer, "uploadForceFlag"));
		}

		// While the viewer is itself mid upload, an uploadend file passes neither check.
		TestSupport.Set(viewer, "uploadStatus", UploadStatus.UploadIng);
		Status("uploadend");
		Assert.False((bool)TestSupport.Call(viewer, "UploadCheck"));
		Assert.False((bool)TestSupport.Call(viewer, "UpdateCheck"));

		File.Delete(Path.Combine(upload, "status"));
		TestSupport.Set(viewer, "uploadStatus", UploadStatus.None);
		// UploadCheck writes a missing status file again and then allows uploads.
		Assert.True((bool)TestSupport.Call(viewer, "UploadCheck"));
		Assert.True(File.Exists(Path.Combine(upload, "status")));
	}

	[Fact]
	public void UpdateStageCopiesNewerFilesAlwaysTheChannelAndRemovesFilesNotListed()
	{
		// newer.png is newer in upload and older.png is newer in data. folder.lst names only
		// image, so only that folder loses files that are absent from upload, and movie keeps
		// kept.wmv.
		DateTime old = DateTime.Now.AddDays(-2), recent = DateTime.Now.AddDays(-1);
		Put(upload, @"image/newer.png", "upload", recent);
		Put(data, @"image/newer.png", "data", old);
		Put(upload, @"image/older.png", "upload", old);
		Put(data, @"image/older.png", "data", recent);
		Put(data, @"image/gone.png", "data", old);
		Put(data, @"movie/kept.wmv", "data", old);
		Put(upload, @"channel/channel.xml", "upload", old);
		File.WriteAllText(Path.Combine(upload, "folder.lst"), "image\r\n");
		Status("uploadend");
		TestSupport.Set(viewer, "copyContentsWhenStartUp", true);

		Assert.True((bool)TestSupport.Call(viewer, "UpdateStage"));

		Assert.Equal("upload", File.ReadAllText(Path.Combine(data, "image", "newer.png")));
		Assert.Equal("data", File.ReadAllText(Path.Combine(data, "image", "older.png")));
		// channel.xml is copied even though its upload copy is the older one.
		Assert.Equal("upload", File.ReadAllText(Path.Combine(data, "channel", "channel.xml")));
		Assert.False(File.Exists(Path.Combine(data, "image", "gone.png")));
		Assert.True(File.Exists(Path.Combine(data, "movie", "kept.wmv")));
		// A finished update writes none back to the status file and resets uploadStatus.
		Assert.Equal("none", File.ReadAllText(Path.Combine(upload, "status")).Trim());
		Assert.Equal(UploadStatus.None, TestSupport.Get<UploadStatus>(viewer, "uploadStatus"));

		// With the force flag set, even the older upload copy replaces the data copy.
		TestSupport.Set(viewer, "uploadForceFlag", true);
		Assert.True((bool)TestSupport.Call(viewer, "UpdateStage"));
		Assert.Equal("upload", File.ReadAllText(Path.Combine(data, "image", "older.png")));

		// A status file that cannot be written fails the update, and the viewer leaves copying.
		File.Delete(Path.Combine(upload, "status"));
		Directory.CreateDirectory(Path.Combine(upload, "status"));
		TestSupport.Call(viewer, "UpdateStage");
		Assert.Equal(UploadStatus.None, TestSupport.Get<UploadStatus>(viewer, "uploadStatus"));
		// The failure also sets the viewer's Status to stopped and writes the Japanese failure
		// text to the viewer log.
		Assert.Equal("stopped", viewer.Status);
		Assert.Contains("アップロードされたコンテンツの適用に失敗しました。", File.ReadAllText(Path.Combine(data, "Log", "Viewer", "ViewerLog.txt")));
	}

	[Fact]
	public void UploadCommandsAnswerAsDoCommandSays()
	{
		Status("none");
		// Before upload is accepted, uploadstart and uploadding are refused. The accepted order is
		// upload, uploadstart, uploadding (which may repeat), then uploadend or uploadabort.
		Assert.Equal("Not Ready.", viewer.DoCommand("uploadstart"));
		Assert.Equal("Not Ready.", viewer.DoCommand("uploadding"));
		Assert.Equal("OK. Upload is accepted.", viewer.DoCommand("upload"));
		// uploadstatus reports ready, uploadding, end and abort, matching the command accepted
		// just before it.
		Assert.Equal("ready", viewer.DoCommand("uploadstatus"));
		Assert.Equal("OK. Start upload.", viewer.DoCommand("uploadstart"));
		// Once uploadstart has been accepted, a further upload is rejected.
		Assert.Equal("Reject. Not ready.", viewer.DoCommand("upload"));
		Assert.Equal("OK. Uploadding.", viewer.DoCommand("uploadding"));
		Assert.Equal("OK. Uploadding.", viewer.DoCommand("uploadding"));
		Assert.Equal("uploadding", viewer.DoCommand("uploadstatus"));
		Assert.Equal("OK. Uploaded.", viewer.DoCommand("uploadend"));
		Assert.Equal("end", viewer.DoCommand("uploadstatus"));
		Assert.Equal("OK. Aborted.", viewer.DoCommand("uploadabort"));
		Assert.Equal("abort", viewer.DoCommand("uploadstatus"));
		// An unknown command comes back quoted inside the reply.
		Assert.Equal("Unknown command \"dance\"", viewer.DoCommand("dance"));
		Assert.Equal("status connect quitNextScreen shutdown reboot startstage stopstage", viewer.DoCommand("?"));
		Assert.Contains("コンテンツアップロードが中止されました。", File.ReadAllText(Path.Combine(data, "Log", "Viewer", "ViewerLog.txt")));
	}
}
