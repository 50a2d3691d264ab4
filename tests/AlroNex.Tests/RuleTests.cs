/*
 * Tests the rules the question jobs rest on. These cover how ### marking turns into a right-answer
 * JSON array, or into a null plus a MessageWindow, how picture paths in content become Base64, and
 * what StringUtil accepts. They also check that a TeachingQuestion survives a round trip through
 * its XML, and that saveerror appends to the current day's log. Message windows opened by a test
 * are closed in its finally, so later tests see only their own.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlroNex.Adapter;
using AlroNex.Constant;
using AlroNex.Util;
using AlroNex.Windows.Alert;
using Microsoft.Office.Core;
using Newtonsoft.Json.Linq;
using Xunit;
using TeachingQuestion = AlroNex.Data.XmlQuestion.TeachingQuestion;

namespace AlroNex.Tests
{
    /// <summary>The rules the jobs rest on: answer marking, string checks, the stored question form and the error log.</summary>
    public class RuleTests
    {
        /// <summary>Each test starts on a fresh deck; this also loads the add-in before any test makes a form.</summary>
        public RuleTests()
        {
            TestHost.OpenDeck();
        }

        [Fact]
        public void RightAnswerIsEachNonBlankMarkedSpan()
        {
            // Splitting on ### gives a, x, b, y, c; the spans inside markers (x and y) become the
            // JSON array.
            Assert.Equal(new[] { "x", "y" }, JArray.Parse(QuestionUtil.GetRightAnswer("a###x###b###y###c")).Select(t => (string)t));
            // The marked span " " is blank and is dropped, leaving only y.
            Assert.Equal(new[] { "y" }, JArray.Parse(QuestionUtil.GetRightAnswer("a### ###b###y###")).Select(t => (string)t));
            // When every marked span is empty the result is an empty string, not null or an empty
            // array.
            Assert.Equal("", QuestionUtil.GetRightAnswer("a######b"));
        }

        [Fact]
        public void RightAnswerRejectsBadMarkingWithAMessage()
        {
            try
            {
                // Each rejected input returns null and opens one MessageWindow; the assert below
                // checks the messages in order.
                Assert.Null(QuestionUtil.GetRightAnswer("no marker"));
                // An odd marker count, with y left unclosed, gets the same message as having no
                // marker at all.
                Assert.Null(QuestionUtil.GetRightAnswer("a###x###b###y"));
                Assert.Null(QuestionUtil.GetRightAnswer("a###x嫑picture嫑###b"));
                Assert.Equal(new[] { "题干不合法，请以###将正确答案标记出来!", "题干不合法，请以###将正确答案标记出来!", "正确答案不能有图片" },
                    Application.OpenForms.OfType<MessageWindow>().Select(f => f.Controls[0].Text));
            }
            finally
            {
                foreach (Form form in Application.OpenForms.OfType<MessageWindow>().ToList()) form.Close();
            }
        }

        [Fact]
        public void StoredContentEmbedsEachPictureAndLeavesItsFileFree()
        {
            // The GUID name keeps this picture from clashing with other files in the cache folder.
            string picture = Globals.ThisAddIn.basefilepath + Guid.NewGuid().ToString("N") + ".png", split = ApiConstant.IMAGE_STRING_SPLIT;
            File.WriteAllBytes(picture, new byte[] { 1, 2, 3 });
            try
            {
                // The three bytes 1, 2, 3 encode in Base64 as "AQID", which replaces the path
                // between the split markers.
                Assert.Equal("前" + split + "AQID" + split + "后", QuestionUtil.GetRealContent("前" + split + picture + split + "后"));
                // Opening with FileShare.None throws if GetRealContent still holds the picture
                // open.
                using (new FileStream(picture, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            }
            finally
            {
                File.Delete(picture);
            }
        }

        [Fact]
        public void StringChecks()
        {
            Assert.All(new[] { null, "", " \t" }, s => Assert.True(StringUtil.IsBlank(s)));
            Assert.False(StringUtil.IsBlank(" a "));
            // Only "12" passes: a leading zero, zero itself and either sign are rejected.
            Assert.Equal(new[] { true, false, false, false, false }, new[] { "12", "012", "0", "+5", "-3" }.Select(StringUtil.IsIntPositive));
            // IsInt accepts zero and a minus sign, but not "-0", a leading zero or a decimal.
            Assert.Equal(new[] { true, true, true, false, false, false }, new[] { "0", "-7", "120", "-0", "00", "1.5" }.Select(StringUtil.IsInt));
            Assert.Null(StringUtil.stringToArray(" "));
            // JSON array items come back as strings, so the number 3 becomes "3".
            Assert.Equal(new[] { "a", "3" }, StringUtil.stringToArray("[\"a\",3]"));
        }

        [Fact]
        public void StoredQuestionReadsBackWithTheSameFields()
        {
            // The content holds <, & and quotes so the round trip goes through XML escaping.
            TeachingQuestion q = new TeachingQuestion
            {
                AddInQuestionId = "20240101093015123", QuestionType = 2, QuestionContent = "选出<偶数> & \"质数\"", Options = "[{\"optionindex\":\"A\"}]",
                RightAnswer = "[\"A\",\"C\"]", Analysis = "无", Score = 7, SlideIndex = 3, PPTSlideId = 258, AnswerTimeLimit = 90, MinAnswerTime = 10, Ranking = 4, DisorderFlag = 1,
            };
            // Question is the root element of the part built from q.Xml.
            CustomXMLNode node = new CustomXMLParts().Add(q.Xml).SelectSingleNode("/Question");
            TeachingQuestion r = new TeachingQuestion(node);
            Func<TeachingQuestion, object[]> fields = t => new object[] { t.AddInQuestionId, t.QuestionType, t.QuestionContent, t.Options, t.RightAnswer, t.Analysis, t.Score, t.SlideIndex, t.PPTSlideId, t.AnswerTimeLimit, t.MinAnswerTime, t.Ranking, t.DisorderFlag };
            // All thirteen fields must match, in this order.
            Assert.Equal(fields(q), fields(r));
        }

        [Fact]
        public void SaveErrorAppendsToTheDaysLog()
        {
            // A fresh marker keeps lines from earlier runs in the same day's log from satisfying
            // the asserts.
            string marker = Guid.NewGuid().ToString("N");
            ErrorAdapter.saveerror("error", "RuleTests.cs", "first " + marker, "trace");
            ErrorAdapter.saveerror("error", "RuleTests.cs", "second " + marker, "trace");
            // The log sits in a yyyyMMdd folder under baselogpath, in a file named error_ followed
            // by the yyyy-MM-dd date.
            string log = Path.Combine(Globals.ThisAddIn.baselogpath, DateTime.Now.ToString("yyyyMMdd"), "error_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            string text = File.ReadAllText(log, System.Text.Encoding.Default);
            Assert.Contains("first " + marker, text);
            Assert.Contains("second " + marker, text);
        }
    }
}
