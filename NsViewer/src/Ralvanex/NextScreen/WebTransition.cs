/*
 * Wraps a web content address in a temporary HTML page that holds a sized iframe and declares page
 * enter and exit blend transitions. The in and out types are checked by name against NsDrawImage's
 * transition enums, so only FadeIn and FadeOut are recognized. CreateFile writes the page to the
 * temp folder and records its path, and DeleteFile later removes that file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// web コンテンツを、入りと出の画面切り替え効果を付けたフレームで表示するページ
	/// </summary>
	public class WebTransition
	{
		private readonly string uri;
		private readonly string inType;
		private readonly int inTime;
		private readonly string outType;
		private readonly int outTime;
		private readonly Size size;
		private string transFilePath;

		public WebTransition(string uri, string inType, int inTime, string outType, int outTime, Size size)
		{
			this.uri = uri;
			this.inType = inType;
			this.inTime = inTime;
			this.outType = outType;
			this.outTime = outTime;
			this.size = size;
		}

		private bool HasIn
		{
			// Enum.IsDefined with a string matches member names case-sensitively, so "FadeIn"
			// counts and "fadein" does not.
			get { return Enum.IsDefined(typeof(NsDrawImage.TransInTypes), inType ?? ""); }
		}

		private bool HasOut
		{
			get { return Enum.IsDefined(typeof(NsDrawImage.TransOutTypes), outType ?? ""); }
		}

		/// <summary>
		/// 既知の切り替え効果が指定された
		/// </summary>
		public bool IsInitialized
		{
			get { return HasIn || HasOut; }
		}

		public string TransFilePath
		{
			get { return transFilePath; }
		}

		public bool CreateFile()
		{
			try
			{
				StringBuilder html = new StringBuilder();
				html.AppendLine("<html><head>");
				if (HasIn)
				{
					// The integer inTime is written as the duration, so inTime 2 gives
					// blendTrans(Duration=2).
					html.AppendFormat("<meta http-equiv=\"Page-Enter\" content=\"blendTrans(Duration={0})\">", inTime).AppendLine();
				}
				if (HasOut)
				{
					html.AppendFormat("<meta http-equiv=\"Page-Exit\" content=\"blendTrans(Duration={0})\">", outTime).AppendLine();
				}
				html.AppendLine("</head><body style=\"margin:0;overflow:hidden\">");
				// The iframe source comes from GetUriFromInnerFrame, so a local file becomes a
				// file URI while an embedded web address is used as is.
				html.AppendFormat("<iframe src=\"{0}\" width=\"{1}\" height=\"{2}\" frameborder=\"0\" scrolling=\"no\"></iframe>",
					Utilities.GetUriFromInnerFrame(uri), size.Width, size.Height).AppendLine();
				html.AppendLine("</body></html>");
				// Each call uses a new GUID file name and makes a separate file; only the last
				// path is kept for DeleteFile.
				string path = Path.Combine(Path.GetTempPath(), "NsWebTransition" + Guid.NewGuid().ToString("N") + ".html");
				File.WriteAllText(path, html.ToString(), Encoding.UTF8);
				transFilePath = path;
				return true;
			}
			catch
			{
				return false;
			}
		}

		public void DeleteFile()
		{
			try
			{
				if (transFilePath != null)
				{
					// Deletion errors are ignored, and transFilePath is not cleared, so a repeat
					// call finds no file to delete.
					File.Delete(transFilePath);
				}
			}
			catch
			{
			}
		}
	}
}
