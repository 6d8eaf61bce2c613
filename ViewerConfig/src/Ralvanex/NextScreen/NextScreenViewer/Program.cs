/*
 * Runs the ViewerConfig form's message loop on an STA thread until that form closes.
 */
using System;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenViewer
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new ViewerConfig());
		}
	}
}
