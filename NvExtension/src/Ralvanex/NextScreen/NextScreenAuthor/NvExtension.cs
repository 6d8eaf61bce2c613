/*
 * Sorts a file name or extension into a category string by testing its ending against
 * case-insensitive patterns. GetMediaType gives a distinct category per group, while GetScreenType
 * gives "telop" for the same inputs and folds every other recognised group into "multi". Both are
 * static, keep no state and build their patterns anew on each call.
 */
namespace Ralvanex.NextScreen.NextScreenAuthor {
    public class NvExtension
     {
        public NvExtension()
        {
			
        }

		/// <summary>
		/// Returns the category of the first group whose pattern matches, or "none"; for example
		/// "Clip.MP4" gives "movie" and "notes.zip" gives "none".
		/// </summary>
		static public string GetMediaType (string extention) {
			string ret = "none";
			System.Text.RegularExpressions.Regex exp;

			// Each pattern is anchored with $, so only the ending counts and a full path works as
			// well as a bare extension: "a.txt.jpg" gives "image", not "telop".
			exp = new System.Text.RegularExpressions.Regex(@"(?:\.xml$)|(?:\.txt$)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
			if (exp.IsMatch(extention)) {
				ret = "telop";
				return ret;
			}
			// An empty string matches no pattern, so it is mapped to "telop" here explicitly.
			if (extention == string.Empty) {
				ret = "telop";
				return ret;
			}
			
			// Audio files (.mp3) fall into the "movie" group too.
			exp = new System.Text.RegularExpressions.Regex(@"(?:\.wmv$)|(?:\.avi$)|(?:\.mpg$)|(?:\.mpeg$)|(?:\.asf$)|(?:\.m2p$)|(?:\.mp4$)|(?:\.mp3$)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
			if (exp.IsMatch(extention)) {
				ret = "movie";
				return ret;
			}

			exp = new System.Text.RegularExpressions.Regex(@"(?:\.jpg$)|(?:\.jpeg$)|(?:\.bmp$)|(?:\.png$)|(?:\.gif$)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
			if (exp.IsMatch(extention)) {
				ret = "image";
				return ret;
			}

			exp = new System.Text.RegularExpressions.Regex(@"(?:\.swf$)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
			if (exp.IsMatch(extention)) {
				ret = "flash";
				return ret;
			}
			
			exp = new System.Text.RegularExpressions.Regex(@"(?:\.html$)|(?:\.htm$)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
			if (exp.IsMatch(extention)) {
				ret = "web";
				return ret;
			}

			// Reached only when no group matched, leaving the initial "none".
			return ret;

		}
		
		/// <summary>
		/// Accepts the same inputs as GetMediaType, and its "telop" and "none" results coincide
		/// with it.
		/// </summary>
		static public string GetScreenType (string extention) {
			string ret = "none";
			System.Text.RegularExpressions.Regex exp;
			
			exp = new System.Text.RegularExpressions.Regex(@"(?:\.xml$)|(?:\.txt$)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
			if (exp.IsMatch(extention)) {
				ret = "telop";
				return ret;
			}
			if (extention == string.Empty) {
				ret = "telop";
				return ret;
			}
			
			exp = new System.Text.RegularExpressions.Regex(@"(?:\.wmv$)|(?:\.avi$)|(?:\.mpg$)|(?:\.mpeg$)|(?:\.asf$)|(?:\.m2p$)|(?:\.mp4$)|(?:\.mp3$)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
			if (exp.IsMatch(extention)) {
				// The movie, image, flash and web groups all yield "multi" here, so only their
				// order of testing differs.
				ret = "multi";
				return ret;
			}
			
			exp = new System.Text.RegularExpressions.Regex(@"(?:\.jpg$)|(?:\.jpeg$)|(?:\.bmp$)|(?:\.png$)|(?:\.gif$)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
			if (exp.IsMatch(extention)) {
				ret = "multi";
				return ret;
			}

			exp = new System.Text.RegularExpressions.Regex(@"(?:\.swf$)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
			if (exp.IsMatch(extention)) {
				ret = "multi";
				return ret;
			}
			
			exp = new System.Text.RegularExpressions.Regex(@"(?:\.html$)|(?:\.htm$)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
			if (exp.IsMatch(extention)) {
				ret = "multi";
				return ret;
			}
			
			// Unrecognised endings return "none", as in GetMediaType.
			return ret;
		}

	}
}
