/*
 * Runs the example program's Main with the console captured and checks one "name<TAB>media/screen"
 * line per argument. It also checks a JPEG path directly and that a null name throws.
 */
using System;
using System.IO;
using Ralvanex.NextScreen.NextScreenAuthor;
using Xunit;

public class NvExtensionTests
{
	[Fact]
	public void ExamplePrintsMediaAndScreenTypeOfEachName()
	{
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try
		{
			// Main is private because it has no access modifier, so the lookup needs NonPublic.
			var main = Type.GetType("Program, NvExtensionExample").GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			// Upper-case extensions still match, only the last extension counts (".bak" gives
			// none/none), and both ".txt" and an empty name give telop/telop.
			main.Invoke(null, new object[] { new string[] { "a.txt", "clip.MP4", "x.swf", "page.html", "clip.avi.bak", "" } });
		}
		finally
		{
			// Restored in finally so that a failed call does not leave later output going to the
			// StringWriter.
			Console.SetOut(console);
		}
		Assert.Equal(new[] { "a.txt\ttelop/telop", "clip.MP4\tmovie/multi", "x.swf\tflash/multi", "page.html\tweb/multi", "clip.avi.bak\tnone/none", "\ttelop/telop" },
			output.ToString().TrimEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
	}

	[Fact]
	public void ImageIsMultiAndNullThrows()
	{
		Assert.Equal("image", NvExtension.GetMediaType("dir/a.JPEG"));
		Assert.Equal("multi", NvExtension.GetScreenType("dir/a.JPEG"));
		Assert.Throws<ArgumentNullException>(() => NvExtension.GetMediaType(null));
	}
}
