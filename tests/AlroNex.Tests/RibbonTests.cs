/*
 * Checks the ribbon the way Office drives it: each test parses the XML from GetCustomUI, then
 * calls the Ribbon callbacks directly with a RibbonControl that carries only an id. Labels and
 * visibility depend on the shared Globals.ThisAddIn fields userid, username and teachingid. Tests
 * that change those fields reset them in finally, so later tests start signed out and outside a
 * lesson. The button tests then invoke click handlers and check their effects on the deck's
 * questions, the log file, the cache folder or the open forms.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using AlroNex.Data;
using AlroNex.Windows.Alert;
using AlroNex.Windows.Prepare;
using Microsoft.Office.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlroNex.Tests
{
    /// <summary>The ribbon as Office drives it: the XML's callbacks, and the buttons that need no WPF window.</summary>
    public class RibbonTests
    {
        /// <summary>
        /// The customUI elements live in this namespace, so a bare "button" name would match
        /// nothing in Descendants.
        /// </summary>
        static readonly XNamespace Ui = "http://schemas.microsoft.com/office/2009/07/customui";

        /// <summary>Each test starts on a fresh deck; this also loads the add-in before any test makes a form.</summary>
        public RibbonTests()
        {
            TestHost.OpenDeck();
        }

        /// <summary>
        /// The XML is parsed again on each call, and Descendants also finds buttons nested inside
        /// groups, in document order.
        /// </summary>
        static List<XElement> Buttons()
        {
            return XDocument.Parse(TestHost.Ribbon.GetCustomUI("Microsoft.PowerPoint.Presentation")).Descendants(Ui + "button").ToList();
        }

        /// <summary>
        /// A button with no getVisible attribute counts as always visible. The rest ask GetVisible,
        /// and XML order is kept, which the ordered comparisons in the login test rely on.
        /// </summary>
        static string[] Visible()
        {
            return Buttons().Where(b => b.Attribute("getVisible") == null || TestHost.Ribbon.GetVisible(new RibbonControl { Id = (string)b.Attribute("id") }))
                .Select(b => (string)b.Attribute("id")).ToArray();
        }

        [Fact]
        public void XmlCallbacksArePublicMethodsAndEveryButtonHasALabelAndAnImage()
        {
            XDocument ui = XDocument.Parse(TestHost.Ribbon.GetCustomUI("Microsoft.PowerPoint.Presentation"));
            // Only these five callback attributes are checked, and they are checked on every
            // element of the UI, not only on buttons.
            foreach (XAttribute callback in ui.Descendants().Attributes().Where(a => new[] { "onLoad", "getLabel", "getImage", "getVisible", "onAction" }.Contains(a.Name.LocalName)))
            {
                // GetMethod returns null when no public instance method has that name, which the
                // next assert reports with the attribute and its value.
                MethodInfo method = typeof(Ribbon).GetMethod(callback.Value, BindingFlags.Public | BindingFlags.Instance);
                Assert.True(method != null, callback.Name + "=\"" + callback.Value + "\" is not a public method of Ribbon");
                // onLoad must take exactly one IRibbonUI and every other callback exactly one
                // IRibbonControl; Assert.Single fails on zero or several parameters.
                Assert.Equal(callback.Name.LocalName == "onLoad" ? typeof(IRibbonUI) : typeof(IRibbonControl), Assert.Single(method.GetParameters()).ParameterType);
            }

            // ToDictionary throws on a repeated id, so this also proves button ids are unique. A
            // null from GetLabel falls back to the static label attribute.
            Dictionary<string, string> labels = Buttons().ToDictionary(b => (string)b.Attribute("id"),
                b => TestHost.Ribbon.GetLabel(new RibbonControl { Id = (string)b.Attribute("id") }) ?? (string)b.Attribute("label"));
            Assert.Equal(new Dictionary<string, string>
            {
                { "loginButton", "\n登录\n" }, { "selectButton", "\n单选题\n" }, { "mSelectButton", "\n多选题\n" }, { "blankButton", "\n填空题\n" },
                { "wendaButton", "\n问答题\n" }, { "liejuButton", "\n列举题\n" }, { "startButton", "\n开始教学\n" }, { "continueButton", "\n继续播放\n" },
                { "closeButton", "\n结束授课\n" }, { "testButton", "\n转化测验\n" }, { "testStartButton", "\n开始测验\n" }, { "webButton", "\n管理后台\n" },
                { "aboutButton", "\n关于\n" }, { "testSingleButton", "删除所有题目" }, { "showQuestionButton", "题目日志" }, { "cacheButton", "清除缓存" },
            }, labels);
            foreach (XElement button in Buttons())
            {
                // GetImage must return an image for every button, 32 pixels wide; a null would end
                // the test with an exception.
                Assert.Equal(32, TestHost.Ribbon.GetImage(new RibbonControl { Id = (string)button.Attribute("id") }).Width);
            }
        }

        [Fact]
        public void LoginLabelAndVisibilityFollowSignInAndLesson()
        {
            RibbonControl login = new RibbonControl { Id = "loginButton" };
            try
            {
                // Signed out with no lesson: every button except continue and close is visible.
                Globals.ThisAddIn.userid = 0;
                Globals.ThisAddIn.teachingid = 0;
                Assert.Equal("\n登录\n", TestHost.Ribbon.GetLabel(login));
                Assert.Equal(Buttons().Select(b => (string)b.Attribute("id")).Except(new[] { "continueButton", "closeButton" }), Visible());

                // Once userid is non-zero, the label becomes the username followed by the second
                // line.
                Globals.ThisAddIn.userid = 1;
                Globals.ThisAddIn.username = "王老师";
                Assert.Equal("王老师\n退出登录\n", TestHost.Ribbon.GetLabel(login));
                Assert.NotNull(TestHost.Ribbon.GetImage(login));

                // A non-zero teachingid overrides the signed-in label, and only these three
                // buttons stay visible, in XML order.
                Globals.ThisAddIn.teachingid = 42;
                Assert.Equal("\n课程信息\n", TestHost.Ribbon.GetLabel(login));
                Assert.Equal(new[] { "loginButton", "continueButton", "closeButton" }, Visible());
            }
            finally
            {
                Globals.ThisAddIn.userid = 0;
                Globals.ThisAddIn.username = null;
                Globals.ThisAddIn.teachingid = 0;
            }
        }

        [Fact]
        public void ANonPptxDeckGetsAWarningInsteadOfAnEditor()
        {
            TestHost.OpenDeck("/decks/old.ppt");
            try
            {
                Assert.False(TestHost.Ribbon.ISPPTX());
                // For a non-PPTX deck the click opens a MessageWindow, whose first control holds
                // the text, and opens no question editor.
                TestHost.Ribbon.selectButton_Click(new RibbonControl { Id = "selectButton" });
                Assert.Contains(Application.OpenForms.OfType<MessageWindow>(), f => f.Controls[0].Text == "请使用PPTX文件");
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is SelectQuestionWindow);
                // An upper-case extension still counts as PPTX, so the check ignores case.
                TestHost.OpenDeck("/decks/LESSON.PPTX");
                Assert.True(TestHost.Ribbon.ISPPTX());
            }
            finally
            {
                // ToList copies the forms first, because closing a form changes OpenForms while it
                // is being enumerated.
                foreach (Form form in Application.OpenForms.OfType<MessageWindow>().ToList()) form.Close();
            }
        }

        [Fact]
        public void QuestionLogButtonWritesTheDecksQuestions()
        {
            XmlQuestion.saveQuestion(QuestionStorageTests.Question(1, "一"));
            XmlQuestion.saveQuestion(QuestionStorageTests.Question(2, "二"));
            // baselogpath ends with a separator, so plain concatenation gives a file inside the
            // log folder.
            string log = Globals.ThisAddIn.baselogpath + "yiweiquestion.log";
            // Deleting first ensures the file read below comes only from this click.
            File.Delete(log);

            TestHost.Ribbon.showQuestionButton_Click(new RibbonControl { Id = "showQuestionButton" });
            // The log is a JSON array read with the system default encoding, holding the questions
            // in the order they were saved.
            Assert.Equal(new[] { "一", "二" }, JArray.Parse(File.ReadAllText(log, System.Text.Encoding.Default)).Select(q => (string)q["QuestionContent"]));
        }

        [Fact]
        public void DeleteAllButtonRemovesEveryQuestion()
        {
            XmlQuestion.saveQuestion(QuestionStorageTests.Question(1, "一"));
            XmlQuestion.saveQuestion(QuestionStorageTests.Question(3, "三"));

            TestHost.Ribbon.testSingleButton_Click(new RibbonControl { Id = "testSingleButton" });
            Assert.Empty(XmlQuestion.GetPptAllQuestions());
        }

        [Fact]
        public void CacheButtonEmptiesTheFileFolderOnly()
        {
            // basefilepath is the cache; the file under baseuserpath is there to prove the click
            // leaves other folders alone.
            string files = Globals.ThisAddIn.basefilepath, user = Globals.ThisAddIn.baseuserpath + "keep.txt";
            File.WriteAllText(files + "cover1.jpg", "x");
            Directory.CreateDirectory(files + "sub");
            File.WriteAllText(files + "sub/1.png", "x");
            File.WriteAllText(user, "x");
            try
            {
                TestHost.Ribbon.cacheButton_Click(new RibbonControl { Id = "cacheButton" });
                // Both loose files and subfolders inside the cache must be gone.
                Assert.False(File.Exists(files + "cover1.jpg") || Directory.Exists(files + "sub"), "cache left behind");
                // The cache folder itself survives, as do the user file and the log folder.
                Assert.True(Directory.Exists(files) && File.Exists(user) && Directory.Exists(Globals.ThisAddIn.baselogpath));
            }
            finally
            {
                File.Delete(user);
            }
        }
    }
}
