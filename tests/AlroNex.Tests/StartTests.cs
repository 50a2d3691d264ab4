/*
 * Checks what ThisAddIn did at startup: three distinct folders under the test home and a version
 * string fetched from the server. It also checks how it answers slide selection and the continue
 * action. Tests that change teachingid, teachingwindow or the remembered slide reset them
 * afterwards.
 */
using System.IO;
using System.Threading;
using Xunit;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace AlroNex.Tests
{
    /// <summary>What the add-in does when the host starts it, and its answers to the host's events.</summary>
    public class StartTests
    {
        /// <summary>Each test starts on a fresh deck; this also loads the add-in before any test makes a form.</summary>
        public StartTests()
        {
            TestHost.OpenDeck();
        }

        [Fact]
        public void StartupCreatedThreeSeparateFolders()
        {
            ThisAddIn addin = TestHost.AddIn;
            string[] paths = { addin.basefilepath, addin.baseuserpath, addin.baselogpath };
            // The set collapses duplicates, so a count of 3 means no two folders share a path.
            Assert.Equal(3, new System.Collections.Generic.HashSet<string>(paths).Count);
            foreach (string path in paths)
            {
                Assert.StartsWith(TestHost.Home, path);
                // Each path ends with a separator, which lets callers append file names directly.
                Assert.EndsWith(Path.DirectorySeparatorChar.ToString(), path);
                Assert.True(Directory.Exists(path), path);
            }
        }

        [Fact]
        public void StartupCheckedTheServersVersion()
        {
            // The version check finishes in the background, so this polls up to 100 times at 100
            // ms, about 10 seconds.
            for (int i = 0; i < 100 && Globals.ThisAddIn.versioncode == null; i++) Thread.Sleep(100);
            Assert.Equal("2.0.7", Globals.ThisAddIn.versioncode);
        }

        [Fact]
        public void SelectingASlideRemembersItsIdAndIndex()
        {
            TestHost.Application.SelectSlide(2);
            Assert.Equal(new[] { 257, 2 }, new[] { Globals.ThisAddIn.pptslideid, Globals.ThisAddIn.pptslideindex });
            Globals.ThisAddIn.pptslideid = Globals.ThisAddIn.pptslideindex = 0;
        }

        [Fact]
        public void ContinueRunsTheShowFromTheSelectedSlide()
        {
            // With no lesson running, continue only starts the slide show and opens no teaching
            // window.
            Globals.ThisAddIn.teachingid = 0;
            Globals.ThisAddIn.teachingwindow = null;
            PowerPoint.Presentation deck = TestHost.Application.ActivePresentation;
            TestHost.Application.SelectSlide(2);

            TestHost.Ribbon.continueButton_Click(new RibbonControl { Id = "continueButton" });
            // The show starts on the selected slide, id 257, not on the first slide.
            Assert.Equal(257, deck.SlideShowWindow.View.Slide.SlideID);
            Assert.Null(Globals.ThisAddIn.teachingwindow);
        }

        [Fact]
        public void ShowDuringALessonBringsUpTheTeachingWindow()
        {
            // A non-zero teachingid makes ContinueView show the teaching window.
            Globals.ThisAddIn.teachingid = 7;
            try
            {
                Globals.ThisAddIn.ContinueView();
                Assert.True(Globals.ThisAddIn.teachingwindow != null && Globals.ThisAddIn.teachingwindow.Visible, "no lesson window");
            }
            finally
            {
                Globals.ThisAddIn.teachingwindow?.Close();
                Globals.ThisAddIn.teachingwindow = null;
                Globals.ThisAddIn.teachingid = 0;
            }
        }
    }
}
