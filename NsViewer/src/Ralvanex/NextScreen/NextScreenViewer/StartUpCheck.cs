/*
 * Confirms at startup that the multi and telop screen programs exist under the program folder, and
 * can show an error box for the first one that is missing.
 */
using System.IO;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenViewer
{
	/// <summary>
	/// 起動時のチェック
	/// </summary>
	public class StartUpCheck
	{
		/// <summary>
		/// Viewer が動かす Fdse のプログラムが揃っているか確かめる
		/// </summary>
		public bool DoCheck(bool showMessage)
		{
			// Sync uses the telop program, so these two types cover it too; the Window type's
			// program is not checked.
			foreach (FdseBridge.ScreenTypes type in new FdseBridge.ScreenTypes[] { FdseBridge.ScreenTypes.Multi, FdseBridge.ScreenTypes.Telop })
			{
				string path = FdseBridge.GetFdseExecPath(Application.StartupPath, type);
				if (!File.Exists(path))
				{
					if (showMessage)
					{
						string m = "次のプログラムが見つかりません。\r\n" + path + "\r\n\r\nNextScreenを起動できません。";
						MessageBox.Show(m, "NextScreen Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					return false;
				}
			}
			return true;
		}
	}
}
