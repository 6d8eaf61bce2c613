// Stand-in for NsAssist's MainForm: only the call the viewer makes. The native NsAssist.exe
// stand-in (native/fdstub.c) ends when this request appears in its control file.
using System.IO;
using System.Windows.Forms;

namespace Ralvanex.Utilites.NsAssist
{
	public class MainForm
	{
		public static void QuitNsAssistByControlFile()
		{
			File.WriteAllText(Path.Combine(Application.StartupPath, "NsAssist.ctl"), "quit");
		}
	}
}
