/*
 * Helpers shared by the viewer: one writes an empty channel XML file, and one turns a content
 * address into a URI for a browser frame.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace Ralvanex.NextScreen
{
	public class Utilities
	{
		/// <summary>
		/// 既定のチャネルファイル ("default" スケジュール、エントリ無し、デフォルトステージ無し) を作成する。
		/// overwrite が false なら既存のファイルを残す。
		/// </summary>
		public static bool CreateDefaultChannelFile(string path, bool overwrite)
		{
			try
			{
				// Backslash paths from settings or stage files are converted to the platform
				// separator before any file call.
				path = path.Replace('\\', Path.DirectorySeparatorChar);
				if (!overwrite && File.Exists(path))
				{
					return true;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;
				using (XmlWriter w = XmlWriter.Create(path, settings))
				{
					w.WriteStartElement("channel");
					w.WriteStartElement("schedule");
					w.WriteAttributeString("type", "default");
					w.WriteAttributeString("defaultStage", "");
					w.WriteEndElement();
					w.WriteEndElement();
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// ブラウザで開くアドレスを返す。データフォルダに繋がれた中に http:// などの URI があればそれを、
		/// なければファイルの URI を返す。
		/// </summary>
		public static string GetUriFromInnerFrame(string uri)
		{
			Match m = Regex.Match(uri, @"[A-Za-z][A-Za-z0-9+.\-]*://.*$");
			if (m.Success)
			{
				return m.Value;
			}
			// Otherwise the path is resolved against the current directory and returned as a file
			// URI.
			string path = Path.GetFullPath(uri.Replace('\\', Path.DirectorySeparatorChar));
			return new Uri(path).AbsoluteUri;
		}
	}
}
