// Stand-in for the licence check, which these machines lack. It always refuses: no key, setting,
// file, variable or date makes Auth true.
using System.Windows.Forms;

namespace Ralvanex.NextScreen.LicenseKey
{
	public enum NextScreenApp
	{
		Viewer,
		NextScreenViewer,
	}
}

namespace Ralvanex.NextScreen
{
	using Ralvanex.NextScreen.LicenseKey;

	public class CheckLicenseKey
	{
		public CheckLicenseKey(NextScreenApp app, bool showDialog) : this(null, app, showDialog)
		{
		}

		public CheckLicenseKey(Form owner, NextScreenApp app) : this(owner, app, true)
		{
		}

		public CheckLicenseKey(Form owner, NextScreenApp app, bool showDialog)
		{
			if (showDialog)
			{
				MessageBox.Show(owner, "ライセンスキーを確認できません。", "NextScreen", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public bool Auth
		{
			get { return false; }
		}
	}
}
