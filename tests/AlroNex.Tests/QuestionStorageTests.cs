/*
 * Tests of question and phone-number storage in a deck's custom XML parts. Each test builds
 * questions with Question, saves them through XmlQuestion, and reads them back by id, by slide id
 * or slide index, or as the deck's full list. Some tests also delete or count. The class
 * constructor gives every test a new deck, but SendQuestionSet and account.txt belong to the
 * add-in, not to the deck. The tests that touch them clear or delete them in finally blocks so
 * later tests start from the same state. The phone-number test switches the active presentation to
 * check when the deck's value wins and when the file's value is used.
 */
using System;
using System.IO;
using System.Linq;
using AlroNex.Data;
using Microsoft.Office.Core;
using Xunit;
using TeachingQuestion = AlroNex.Data.XmlQuestion.TeachingQuestion;

namespace AlroNex.Tests
{
    /// <summary>Questions and the remembered phone number kept in the deck's custom XML parts.</summary>
    public class QuestionStorageTests
    {
        /// <summary>Each test starts on a fresh deck; this also loads the add-in before any test makes a form.</summary>
        public QuestionStorageTests()
        {
            TestHost.OpenDeck();
        }

        /// <summary>A question on slide n of the stand-in deck (slide n has the id 255 + n), with a unique id.</summary>
        internal static TeachingQuestion Question(int slide, string content)
        {
            // Score, AnswerTimeLimit, MinAnswerTime and DisorderFlag are not set here and keep
            // their defaults. The update test sets them itself.
            return new TeachingQuestion { AddInQuestionId = Guid.NewGuid().ToString("N"), QuestionType = 1, QuestionContent = content, Options = "[]", RightAnswer = "A", Analysis = "无", PPTSlideId = 255 + slide, SlideIndex = slide, Ranking = 1 };
        }

        [Fact]
        public void SavingAgainUpdatesTheQuestionInPlace()
        {
            TeachingQuestion q = Question(1, "1+1=?");
            XmlQuestion.saveQuestion(q);
            // The first save adds the question, and reading it by id confirms that it was stored.
            Assert.Equal("1+1=?", XmlQuestion.GetQuestionById(q.AddInQuestionId).QuestionContent);

            // Every stored field is changed before the second save, so the comparison below shows
            // that each one is rewritten, not only the content.
            q.QuestionContent = "2+2=?"; q.Options = "[{\"optionindex\":\"A\"}]"; q.RightAnswer = "B"; q.Analysis = "加法";
            q.Score = 8; q.AnswerTimeLimit = 60; q.MinAnswerTime = 5; q.Ranking = 3; q.QuestionType = 2; q.DisorderFlag = 0;
            XmlQuestion.saveQuestion(q);
            // Assert.Single shows that saving the same AddInQuestionId again replaced the stored
            // question and added no second copy.
            TeachingQuestion saved = Assert.Single(XmlQuestion.GetPptAllQuestions());
            Assert.Equal(new object[] { q.AddInQuestionId, "2+2=?", q.Options, "B", "加法", 8, 60, 5, 3, 2, 0 },
                new object[] { saved.AddInQuestionId, saved.QuestionContent, saved.Options, saved.RightAnswer, saved.Analysis, saved.Score, saved.AnswerTimeLimit, saved.MinAnswerTime, saved.Ranking, saved.QuestionType, saved.DisorderFlag });
        }

        [Fact]
        public void ADeckWithSeveralPartsKeepsEachQuestionOnce()
        {
            var deck = TestHost.Application.ActivePresentation;
            // The two parts added here, each an empty data root in the root namespace, sit in the
            // deck before anything is saved.
            deck.CustomXMLParts.Add(new XmlDataRoot().Xml);
            deck.CustomXMLParts.Add(new XmlDataRoot().Xml);
            TeachingQuestion a = Question(1, "a"), b = Question(2, "b");
            XmlQuestion.saveQuestion(a);
            // b was stored in the second part, as a deck from elsewhere may hold it.
            CustomXMLPart second = deck.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace).Cast<CustomXMLPart>().Last();
            // CreateNode writes b straight into the last part, without going through saveQuestion.
            b.CreateNode(second.SelectSingleNode(XmlDataRoot.XPath));

            b.QuestionContent = "b2";
            // The save has to find b in the second part and update it there. The count of 2 below
            // would be 3 if it appended a copy.
            XmlQuestion.saveQuestion(b);
            Assert.Equal(new[] { "a", "b2" }, XmlQuestion.GetPptAllQuestions().Select(q => q.QuestionContent));
            Assert.Equal(2, XmlQuestion.GetPptAllQuestionsCount());
            // A lookup by id finds each question, whichever part holds it.
            Assert.Equal(new[] { "a", "b2" }, new[] { a, b }.Select(q => XmlQuestion.GetQuestionById(q.AddInQuestionId).QuestionContent));
        }

        [Fact]
        public void QuestionsAreFoundBySlideAndById()
        {
            TeachingQuestion a = Question(1, "a"), b = Question(1, "b"), c = Question(2, "c");
            foreach (TeachingQuestion q in new[] { a, b, c }) XmlQuestion.saveQuestion(q);

            // Slide 1 has the id 256, and its questions come back in the order they were saved.
            Assert.Equal(new[] { a.AddInQuestionId, b.AddInQuestionId }, XmlQuestion.GetSlideQuestions(256).Select(q => q.AddInQuestionId));
            Assert.Equal(c.AddInQuestionId, Assert.Single(XmlQuestion.GetSlideQuestions(257)).AddInQuestionId);
            // A slide with no questions gives an empty result, not null.
            Assert.Empty(XmlQuestion.GetSlideQuestions(258));
            Assert.Equal("b", XmlQuestion.GetQuestionById(b.AddInQuestionId).QuestionContent);
            // An id that matches no question gives null.
            Assert.Null(XmlQuestion.GetQuestionById("no-such-question"));
        }

        [Fact]
        public void DeleteRemovesOnlyThatQuestion()
        {
            TeachingQuestion a = Question(1, "a"), b = Question(1, "b"), c = Question(2, "c");
            foreach (TeachingQuestion q in new[] { a, b, c }) XmlQuestion.saveQuestion(q);

            XmlQuestion.Delete(a.AddInQuestionId);
            // The other two questions remain, in their saved order.
            Assert.Equal(new[] { b.AddInQuestionId, c.AddInQuestionId }, XmlQuestion.GetPptAllQuestions().Select(q => q.AddInQuestionId));
        }

        [Fact]
        public void UnsentCountsLeaveOutSentQuestions()
        {
            TeachingQuestion a = Question(2, "a"), b = Question(2, "b");
            // The third question, on slide 1, must not be counted for slide 2. The id-based and
            // index-based counts must agree.
            foreach (TeachingQuestion q in new[] { a, b, Question(1, "other slide") }) XmlQuestion.saveQuestion(q);
            try
            {
                Globals.ThisAddIn.SendQuestionSet.Clear();
                Assert.Equal(new[] { 2, 2 }, new[] { XmlQuestion.GetSlideNoSendQuestionCountById(257), XmlQuestion.GetSlideNoSendQuestionCountByIndex(2) });
                // An entry keyed by a question's id marks it as sent, so both counts drop from 2
                // to 1.
                Globals.ThisAddIn.SendQuestionSet[a.AddInQuestionId] = DateTime.Now;
                Assert.Equal(new[] { 1, 1 }, new[] { XmlQuestion.GetSlideNoSendQuestionCountById(257), XmlQuestion.GetSlideNoSendQuestionCountByIndex(2) });
            }
            finally
            {
                Globals.ThisAddIn.SendQuestionSet.Clear();
            }
        }

        [Fact]
        public void RememberedTelComesFromTheDeckElseFromTheAccountFile()
        {
            string account = Globals.ThisAddIn.baseuserpath + "account.txt";
            var deck = TestHost.Application.ActivePresentation;
            try
            {
                // No SystemInfo in the deck yet: only the file keeps the number.
                XmlSystem.SaveRememberTel("13800000001");
                Assert.Equal("13800000001", XmlSystem.GetRememberTel());
                // No FileId has been saved in this deck yet, so the result is null.
                Assert.Null(XmlSystem.GetFileId());

                // The second SaveFileId replaces the first, which is why "file-7" is expected
                // later.
                XmlSystem.SaveFileId("file-6");
                XmlSystem.SaveFileId("file-7");
                XmlSystem.SaveRememberTel("13800000002");
                // A deck without SystemInfo reads the first line of account.txt, which holds the last number saved.
                TestHost.OpenDeck();
                Assert.Equal("13800000002", XmlSystem.GetRememberTel());
                // Once account.txt is emptied, a deck without SystemInfo has no remembered number
                // at all.
                File.WriteAllText(account, "");
                Assert.Null(XmlSystem.GetRememberTel());

                // The deck that has a SystemInfo node keeps its own number, whatever the file holds.
                TestHost.Application.ActivePresentation = deck;
                Assert.Equal(new[] { "file-7", "13800000002" }, new[] { XmlSystem.GetFileId(), XmlSystem.GetRememberTel() });

                // A root-namespace part without the data root: the FileId goes into a new part and is found there.
                TestHost.OpenDeck().CustomXMLParts.Add("<Other xmlns=\"" + XmlConstant.RootNameSpace + "\"/>");
                XmlSystem.SaveFileId("file-8");
                Assert.Equal("file-8", XmlSystem.GetFileId());
            }
            finally
            {
                // The file is removed even if an assertion fails, so no remembered number carries
                // over into other tests.
                File.Delete(account);
            }
        }
    }
}
