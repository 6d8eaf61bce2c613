/*
 * Tests the viewer's remoting server end to end, and the message queue behind it. The first test
 * writes a settings file with port 12345 and debug on, then builds a viewer through TestSupport.
 * It then talks to the server through a TCP remoting proxy and checks each answer of the connect,
 * query and quit exchange. It also checks the debug window's two message logs, and that disposing
 * the server ends its polling thread. The second test drives a ServerRemoting object directly.
 */
using System;
using System.Windows.Forms;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenViewer;
using Xunit;

public class ServerTests
{
	[Fact]
	public void ClientExchangeWithTheServerOnTheConfiguredPortShownInDebugMode()
	{
		TestSupport.ResetProgramFolder();
		// CheckConfig creates the settings file first, so the port and debug flag below are
		// written over a complete file.
		TestSupport.Call(typeof(NsViewer), "CheckConfig");
		Config config = new Config();
		config.GetConfigAll();
		config.BasicSpec.Port = 12345;
		config.BasicSpec.Debug = true;
		config.SaveConfigFile();
		NsViewer viewer = TestSupport.Viewer();
		// The status command answers with this field, as the exchange below checks.
		TestSupport.Set(viewer, "status", "running");

		// As the viewer's constructor does.
		viewer.server = new Server();
		viewer.AddOwnedForm(viewer.server);
		viewer.server.Show();
		viewer.server.Hide();

		// Gets a remoting proxy for the object published at port 12345 under the URI NextScreen.
		ServerRemoting client = (ServerRemoting)Activator.GetObject(typeof(ServerRemoting), "tcp://localhost:12345/NextScreen");
		// Sends command when one is given, then polls for up to 3000 ms until the server's latest
		// message equals answer. A null command only waits, which is how the first greeting is
		// read.
		Func<string, string, bool> says = (command, answer) =>
		{
			if (command != null)
			{
				client.SetClientMessage(command);
			}
			return TestSupport.WaitFor(() => client.GetServerMessage() == answer, 3000);
		};
		Assert.True(says(null, "Welcome to NextScreen Server"));
		// Before connect, stopstage is refused with Not Connect.; after quit, ? is refused the
		// same way.
		Assert.True(says("stopstage", "Not Connect."));
		Assert.True(says("hello", "Welcome to NextScreen Server"));
		Assert.True(says("connect", "OK. Ready."));
		Assert.True(says("status", "running"));
		Assert.True(says("?", "status connect quitNextScreen shutdown reboot startstage stopstage"));
		Assert.True(says("uploadstatus", "none"));
		Assert.True(says("quit", "Bye"));
		Assert.True(says("?", "Not Connect."));

		// In debug mode the server form shows itself again after Hide; the test polls for this for
		// up to 7000 ms.
		Assert.True(TestSupport.WaitFor(() => viewer.server.Visible, 7000));
		Assert.Equal(FormWindowState.Normal, viewer.server.WindowState);
		string server = TestSupport.Get<TextBox>(viewer.server, "textBoxServerMessage").Text;
		string clientSide = TestSupport.Get<TextBox>(viewer.server, "textBoxClientMessage").Text;
		// Line endings are turned into single newlines so each log compares as one string, and
		// only the start of each log is checked.
		Assert.StartsWith("ServerStart...Port:12345\nNot Connect.\nWelcome to NextScreen Server\nOK. Ready.\nrunning\n", server.Replace("\r\n", "\n"));
		Assert.StartsWith("stopstage\nhello\nconnect\nstatus\n", clientSide.Replace("\r\n", "\n"));

		// Disposing the server waits until its polling thread has ended.
		viewer.server.Dispose();
		Assert.False(TestSupport.Get<System.Threading.Thread>(viewer.server, "threadHandle").IsAlive);
	}

	[Fact]
	public void EachClientMessageIsHandedOutOnce()
	{
		ServerRemoting remote = new ServerRemoting();
		// An empty queue answers !EMPTY!; queued messages come out in the order they were set,
		// each only once.
		Assert.Equal("!EMPTY!", remote.GetClientMessage());
		remote.SetClientMessage("connect");
		remote.SetClientMessage("status");
		Assert.Equal("connect", remote.GetClientMessage());
		Assert.Equal("status", remote.GetClientMessage());
		Assert.Equal("!EMPTY!", remote.GetClientMessage());
		// A null lease from InitializeLifetimeService gives the remoting object an unlimited
		// lifetime.
		Assert.Null(remote.InitializeLifetimeService());
	}
}
