/*
 * Checks how the viewer turns a stage XML file into its stage description and an array of screens.
 * The sample stage lays out three screens with z-index 3, 1 and 2. Two of them have contents, and
 * the two objects under id m are expected on the screen with id M. One object carries every
 * optional attribute, so defaults and parsed values can be compared side by side.
 */
using System;
using System.IO;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenViewer;
using Xunit;

public class StageTests
{
	const string Stage = @"<?xml version=""1.0"" encoding=""utf-8""?>
<NextScreen>
  <stage bgcolor=""#102030"" bgimage=""image\bg.png"" zoom-to-desktop=""true"" width=""800"" height=""600"" x-position=""10"">
    <layout>
      <screen id=""M"" type=""multi"" x-position=""0"" y-position=""0"" z-index=""3"" width=""320"" height=""240"" />
      <screen id=""z"" type=""zanseki"" x-position=""5"" y-position=""6"" z-index=""1"" width=""100"" height=""50"" />
      <screen id="""" type=""other"" x-position=""0"" y-position=""0"" z-index=""2"" width=""10"" height=""10"" />
    </layout>
    <contents>
      <screen id=""none"" />
      <screen id=""m"">
        <object type=""image"" uri=""image\a.png"" />
        <object type=""web"" uri=""web\p.html"" sync=""true"" transInType=""FadeIn"" transInTime=""1.5"" showTime=""8"" offsetX=""-10"" detectPlaying=""FALSE""
          wait=""5"" step=""3"" fontname=""Serif"" fontsize=""12.5"" fgcolor=""#FF0000"" bgcolor=""#00FF00"" bold=""true"" italic=""True"" transparent=""true"" antialias=""false"" />
      </screen>
      <screen id=""z"">
        <object type=""telop"" uri=""telop\t.txt"" />
      </screen>
    </contents>
  </stage>
</NextScreen>";

	[Fact]
	public void StageFileIsReadIntoScreensSortedByZIndexWithTheirContents()
	{
		TestSupport.ResetProgramFolder();
		TestSupport.Call(typeof(NsViewer), "CheckConfig");
		NsViewer viewer = TestSupport.Viewer();
		string data = TestSupport.Get<string>(viewer, "dataDirectory");
		string stageFile = Path.Combine(data, "stage", "s.xml");
		// The stage file goes in the stage folder under the viewer's data directory, and the
		// viewer is pointed at it before InitializeScreen reads it.
		File.WriteAllText(stageFile, Stage);
		TestSupport.Set(viewer, "currentStageFile", stageFile);

		TestSupport.Call(viewer, "InitializeScreen");

		StageInfo stage = TestSupport.Get<StageInfo>(viewer, "stage");
		Assert.Equal("#102030", stage.BgColor);
		Assert.True(stage.ZoomToDesktop);
		Assert.Equal(800, stage.Width);
		Assert.Equal(10, stage.X);
		Assert.Equal(0, stage.Y);
		// Y, absent from the file, reads 0. The test expects Image to be null even though bgimage
		// is given.
		Assert.Null(stage.Image);
		// correctPositionX takes the stage's x-position of 10.
		Assert.Equal(10, TestSupport.Get<int>(viewer, "correctPositionX"));

		Screen[] screens = TestSupport.Get<Screen[]>(viewer, "screen");
		// Screens are sorted by z-index, lowest first: 1 zanseki, 2 other, 3 multi.
		Assert.Equal(new[] { "zanseki", "other", "multi" }, Array.ConvertAll(screens, s => s.type));
		Assert.Equal(new[] { 5, 6, 100, 50 }, new[] { screens[0].x, screens[0].y, screens[0].width, screens[0].height });
		Assert.Equal("telop", screens[0].contents[0].type);
		// The screen with an empty id gets a null contents array, not an empty one.
		Assert.Null(screens[1].contents);

		Contents[] multi = screens[2].contents;
		Assert.Equal(2, multi.Length);
		// A multi screen gets a MultiScreen handle, which the test disposes at its end.
		Assert.IsType<MultiScreen>(screens[2].NvHandle);
		Assert.False(screens[2].IsFdseScreen);

		Contents plain = multi[0];
		// A relative uri is joined to the data directory with a backslash.
		Assert.Equal(data + @"\image\a.png", plain.uri);
		// Defaults when attributes are absent: showTime 5, wait 17, step 2, fontsize 30, white on
		// black, and an empty transition and font name.
		Assert.Equal(new object[] { 0.0, 0.0, 5.0, 0, 0, 17, 2, 30f, "#FFFFFF", "#000000", "", "" },
			new object[] { plain.transInTime, plain.transOutTime, plain.showTime, plain.offsetX, plain.offsetY, plain.wait, plain.step, plain.fontsize, plain.fgcolor, plain.bgcolor, plain.transInType, plain.fontname });
		// detectPlaying and antialias default to true; the other four flags default to false.
		Assert.Equal(new[] { true, true, false, false, false, false }, new[] { plain.detectPlaying, plain.antialias, plain.sync, plain.bold, plain.italic, plain.transparent });

		Contents given = multi[1];
		Assert.Equal(new object[] { "FadeIn", 1.5, 8.0, -10, 5, 3, "Serif", 12.5f, "#FF0000", "#00FF00" },
			new object[] { given.transInType, given.transInTime, given.showTime, given.offsetX, given.wait, given.step, given.fontname, given.fontsize, given.fgcolor, given.bgcolor });
		// Only lowercase true is read as true here: italic="True" gives false, while bold and
		// transparent written as true give true.
		Assert.Equal(new[] { false, false, true, true, false, true }, new[] { given.detectPlaying, given.antialias, given.sync, given.bold, given.italic, given.transparent });

		screens[2].NvHandle.Dispose();
	}

	[Fact]
	public void StageWithoutLayoutStopsBeforeScreensAndBadNumbersThrow()
	{
		TestSupport.ResetProgramFolder();
		TestSupport.Call(typeof(NsViewer), "CheckConfig");
		NsViewer viewer = TestSupport.Viewer();
		string stageFile = Path.Combine(TestSupport.Get<string>(viewer, "dataDirectory"), "stage", "s.xml");
		TestSupport.Set(viewer, "currentStageFile", stageFile);

		File.WriteAllText(stageFile, "<NextScreen><stage width=\"1\" height=\"1\"><contents /></stage></NextScreen>");
		TestSupport.Call(viewer, "InitializeScreen");
		// A stage with no layout element leaves the screen array null.
		Assert.Null(TestSupport.Get<Screen[]>(viewer, "screen"));

		File.WriteAllText(stageFile, Stage.Replace("width=\"800\"", "width=\"wide\""));
		// A width that is not a number surfaces as FormatException, because Call rethrows the
		// inner exception instead of the reflection wrapper.
		Assert.Throws<FormatException>(() => TestSupport.Call(viewer, "InitializeScreen"));
	}
}
