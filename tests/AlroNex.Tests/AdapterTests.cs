/*
 * Drives the add-in's UserAdapter and TeachingAdapter against the in-process server that TestHost
 * runs, with one test per adapter job followed by the refusals that job must give. Each adapter
 * reports through a callback; TestHost.Wait gives the call a done callback and returns the value
 * passed to it, and Call narrows this to the common (bool, string) pair. Lessons are opened
 * through StartLesson, which also makes the new lesson the add-in's current one. Questions are
 * saved into the open deck with AddQuestion before they are pushed. Server state is checked by
 * reading TestHost.Server.Data under a lock, and the constructor and Dispose reset the add-in
 * fields that all tests share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AlroNex.Adapter;
using AlroNex.Constant;
using AlroNex.Data;
using AlroNex.Entity;
using Newtonsoft.Json.Linq;
using Xunit;
using static AlroNex.Data.XmlQuestion;

namespace AlroNex.Tests
{
    /// <summary>
    /// The adapters against the server replacement (data/classroom.json): each job of the add-in
    /// once, then the rules and error paths it rests on.
    /// </summary>
    public class AdapterTests : IDisposable
    {
        /// <summary>
        /// Each test starts with no current lesson (teachingid 0) and no question marked as sent,
        /// because these add-in fields are shared by every test.
        /// </summary>
        public AdapterTests()
        {
            TestHost.OpenDeck();
            Globals.ThisAddIn.islocal = false;
            Globals.ThisAddIn.teachingid = 0;
            Globals.ThisAddIn.SendQuestionSet.Clear();
        }

        /// <summary>
        /// Clears the same shared fields again, so a lesson id or sent marks set by this test do
        /// not carry into the next one.
        /// </summary>
        public void Dispose()
        {
            Globals.ThisAddIn.teachingid = 0;
            Globals.ThisAddIn.SendQuestionSet.Clear();
        }

        /// <summary>
        /// Lets a test compare the whole result with one Assert.Equal, e.g. (false, "授课已结束"),
        /// instead of checking the flag and the message apart.
        /// </summary>
        static (bool ok, string error) Call(Action<TeachingAdapter.ResultDelegate> call)
        {
            return TestHost.Wait<(bool, string)>(done => call((a, b) => done((a, b))));
        }

        /// <summary>Starts a lesson of course 1 for the class; it becomes the add-in's current lesson.</summary>
        static int StartLesson(int classid)
        {
            // The lesson always uses course 1 and schedule 1, so the classid passed must be one of
            // course 1's classes (11 or 12), or the start is refused.
            var r = TestHost.Wait<(bool ok, int id, string error)>(done => TeachingAdapter.StartCourse(
                new TeachingInfo { teachingname = "测试授课", courseid = 1, classid = classid, scheduleid = 1 }, (a, b, c) => done((a, b, c))));
            Assert.True(r.ok, r.error);
            // SendQuestion, SendAnswer and BackQuestion are given no lesson id, yet the push test
            // finds their results in this lesson, so the current lesson must be set here.
            Globals.ThisAddIn.teachingid = r.id;
            return r.id;
        }

        static TeachingQuestion AddQuestion(string id, int slideid, int ranking, int type = 1)
        {
            // Slide ids start at 256 here, so SlideIndex = slideid - 255 gives 1 for slide 256 and
            // 2 for slide 257; option A is marked right, matching RightAnswer "A".
            TeachingQuestion q = new TeachingQuestion
            {
                AddInQuestionId = id, PPTSlideId = slideid, SlideIndex = slideid - 255, Ranking = ranking, QuestionType = type,
                QuestionContent = "题目" + id, RightAnswer = "A",
                Options = "[{\"optionindex\":\"A\",\"optioncontent\":\"1\",\"isright\":true},{\"optionindex\":\"B\",\"optioncontent\":\"2\",\"isright\":false}]",
            };
            // Puts the question into the open deck, which is where the pushing and test-material
            // calls find it; an id never saved this way is refused with 课件中没有该题目.
            XmlQuestion.saveQuestion(q);
            return q;
        }

        /// <summary>A copy of what the server holds of a lesson.</summary>
        static JObject ServerLesson(int teachingid)
        {
            // The lock keeps the read from overlapping the server's changes to Data, and DeepClone
            // lets the caller read the copy after the lock is released; First throws if no lesson
            // has this id.
            lock (TestHost.Server.Data)
                return (JObject)TestHost.Server.Data["lessons"].First(l => (int)l["teachingid"] == teachingid).DeepClone();
        }

        static List<User> Chats(int slideid, int status, int teachingid)
        {
            var r = TestHost.Wait<(bool ok, List<User> list, string error)>(done => TeachingAdapter.GetStudentChatList(slideid, status, teachingid, (a, b, c) => done((a, b, c))));
            Assert.True(r.ok, r.error);
            return r.list;
        }

        [Fact]
        public void SignInGivesTheUserAndAWrongPasswordIsRefused()
        {
            var r = TestHost.Wait<(bool ok, User user, string error)>(done => UserAdapter.doLogin("13800000001", "123456", (a, b, c) => done((a, b, c))));
            Assert.True(r.ok, r.error);
            Assert.Equal("1", r.user.userid);
            Assert.Equal("王老师", r.user.username);
            // The avatar is expected as a full address under the server's own prefix, not as a
            // relative path.
            Assert.Equal(TestHost.Server.Prefix + "base/user/avatar?userid=1", r.user.avatar);

            r = TestHost.Wait<(bool ok, User user, string error)>(done => UserAdapter.doLogin("13800000001", "000000", (a, b, c) => done((a, b, c))));
            Assert.False(r.ok);
            Assert.Equal("密码错误", r.error);
        }

        [Fact]
        public void CourseListHoldsOnlyTheTeachersCoursesWithClassesScheduleAndChapters()
        {
            var r = TestHost.Wait<(bool ok, List<Course> list, string error)>(done => UserAdapter.GetCourseList(1, (a, b, c) => done((a, b, c))));
            Assert.True(r.ok, r.error);
            Course course = Assert.Single(r.list);
            // Teacher 1 has exactly one course, and its classes come back in the order 11, 12.
            Assert.Equal(new[] { 11, 12 }, course.classlist.Select(k => k.classid));
            Assert.Equal("HM2301", course.classlist[0].classcode);
            Assert.Equal(new[] { "1~2节 @教学楼A301", "5~6节 @教学楼B205" }, course.classlist[0].schedulelist.Select(s => s.showname));
            Assert.Equal(1, course.classlist[0].schedulelist[0].scheduledetailid);
            Assert.Equal(new[] { "函数与极限", "导数与微分" }, course.chapters.Take(2).Select(h => h.chaptername));
            // Comparing the list with itself sorted by ranking shows the chapters arrive already
            // in ranking order.
            Assert.Equal(course.chapters.OrderBy(h => h.ranking).Select(h => h.chapterid), course.chapters.Select(h => h.chapterid));

            r = TestHost.Wait<(bool ok, List<Course> list, string error)>(done => UserAdapter.GetCourseList(2, (a, b, c) => done((a, b, c))));
            Assert.Equal("线性代数", Assert.Single(r.list).coursename);
            // The chapters list must be present even for this teacher's course, not null.
            Assert.NotNull(r.list[0].chapters);

            r = TestHost.Wait<(bool ok, List<Course> list, string error)>(done => UserAdapter.GetCourseList(999, (a, b, c) => done((a, b, c))));
            Assert.False(r.ok);
            Assert.Equal("用户不存在", r.error);
        }

        [Fact]
        public void AddedChapterIsListedInTheNextCourseListAndOnlyTheOwnerMayAddOne()
        {
            // The first argument is the chapter number, which is put before the name in showname,
            // as the next assertion shows with "第3章极限的运算".
            var r = TestHost.Wait<(bool ok, int id, string error)>(done => TeachingAdapter.SaveChapter(3, 1, 1, "极限的运算", (a, b, c) => done((a, b, c))));
            Assert.True(r.ok, r.error);
            var list = TestHost.Wait<(bool ok, List<Course> list, string error)>(done => UserAdapter.GetCourseList(1, (a, b, c) => done((a, b, c))));
            Chapter chapter = Assert.Single(list.list[0].chapters, h => h.chapterid == r.id);
            Assert.Equal("第3章极限的运算", chapter.showname);

            // Changing the third argument from 1 to 2 is refused as not this teacher's course.
            r = TestHost.Wait<(bool ok, int id, string error)>(done => TeachingAdapter.SaveChapter(4, 1, 2, "不是我的课", (a, b, c) => done((a, b, c))));
            Assert.False(r.ok);
            Assert.Equal("不是该老师的课程", r.error);
        }

        [Fact]
        public void LessonStartsAndClosesOnlyOnce()
        {
            int teachingid = StartLesson(11);
            JObject lesson = ServerLesson(teachingid);
            Assert.Equal(11, (int)lesson["classid"]);
            Assert.Equal("测试授课", (string)lesson["options"]["teachingname"]);

            // A second close of the same lesson is refused, so closing counts once, and an id the
            // server never issued is refused with a different message.
            Assert.True(Call(done => TeachingAdapter.CloseTeaching(teachingid, done)).ok);
            Assert.Equal((false, "授课已结束"), Call(done => TeachingAdapter.CloseTeaching(teachingid, done)));
            Assert.Equal((false, "授课不存在"), Call(done => TeachingAdapter.CloseTeaching(999999, done)));

            // Class 21 is not one of course 1's classes (11 and 12), so the start is refused
            // before any lesson is created.
            var other = TestHost.Wait<(bool ok, int id, string error)>(done => TeachingAdapter.StartCourse(
                new TeachingInfo { courseid = 1, classid = 21 }, (a, b, c) => done((a, b, c))));
            Assert.Equal((false, "该课程没有这个班级"), (other.ok, other.error));
        }

        [Fact]
        public void LessonStartUploadsTheCoverAndLeavesItsFileFree()
        {
            string cover = Globals.ThisAddIn.basefilepath + "cover.jpg";
            // A cover.jpg in the add-in's base folder is what makes the lesson start upload a
            // cover.
            File.WriteAllBytes(cover, new byte[] { 1, 2, 3 });
            try
            {
                Assert.Equal("cover.jpg", (string)ServerLesson(StartLesson(11))["cover"]["filename"]);
                // FileShare.None throws if any handle to the cover is still open, so this line
                // fails the test unless the adapter released the file after uploading it.
                using (new FileStream(cover, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            }
            finally
            {
                // Deleted in finally so that later lessons in other tests start without a cover
                // even when an assertion above fails.
                File.Delete(cover);
            }
        }

        [Fact]
        public void PushRecallAndReleaseAQuestionOfTheDeck()
        {
            int teachingid = StartLesson(11);
            TeachingQuestion q = AddQuestion("adapter-push-1", 256, 1);

            // Releasing an answer is refused until the question has been pushed.
            Assert.Equal((false, "该题目还没有推送"), Call(done => TeachingAdapter.SendAnswer(q.AddInQuestionId, done)));
            Assert.True(Call(done => TeachingAdapter.SendQuestion(q.AddInQuestionId, done)).ok);
            Assert.Equal("题目adapter-push-1", (string)ServerLesson(teachingid)["questions"][q.AddInQuestionId]["question"]["QuestionContent"]);

            Assert.True(Call(done => TeachingAdapter.SendAnswer(q.AddInQuestionId, done)).ok);
            // Releasing the answer is recorded under the lesson's released map, keyed by the
            // add-in question id.
            Assert.NotNull(ServerLesson(teachingid)["released"][q.AddInQuestionId]);

            // Recalling removes both the pushed question and its released answer, and a second
            // recall is refused because nothing is pushed any more.
            Assert.True(Call(done => TeachingAdapter.BackQuestion(q.AddInQuestionId, done)).ok);
            JObject lesson = ServerLesson(teachingid);
            Assert.Null(lesson["questions"][q.AddInQuestionId]);
            Assert.Null(lesson["released"][q.AddInQuestionId]);
            Assert.Equal((false, "该题目没有推送过"), Call(done => TeachingAdapter.BackQuestion(q.AddInQuestionId, done)));

            Assert.Equal((false, "课件中没有该题目"), Call(done => TeachingAdapter.SendQuestion("adapter-not-in-deck", done)));
        }

        [Fact]
        public void PushAllSendsTheSlidesUnsentQuestionsInRankingOrder()
        {
            int teachingid = StartLesson(11);
            // The questions are saved out of ranking order on purpose: late (2) before early (1),
            // so the result shows the batch sorts rather than keeping save order.
            AddQuestion("adapter-batch-late", 256, 2);
            AddQuestion("adapter-batch-early", 256, 1);
            AddQuestion("adapter-batch-sent", 256, 3);
            AddQuestion("adapter-batch-other-slide", 257, 1);
            // Marking a question in SendQuestionSet counts it as already sent, so the batch must
            // skip it; the slide 257 question is skipped because it is on another slide.
            Globals.ThisAddIn.SendQuestionSet["adapter-batch-sent"] = DateTime.Now;

            Assert.True(Call(done => TeachingAdapter.BatchSendQuestion(256, teachingid, "deck-1", done)).ok);
            // JObject keeps its properties in insertion order, so this also checks the send order:
            // early (ranking 1), then late (ranking 2).
            Assert.Equal(new[] { "adapter-batch-early", "adapter-batch-late" },
                ((JObject)ServerLesson(teachingid)["questions"]).Properties().Select(p => p.Name));

            Globals.ThisAddIn.SendQuestionSet["adapter-batch-early"] = DateTime.Now;
            Globals.ThisAddIn.SendQuestionSet["adapter-batch-late"] = DateTime.Now;
            // With every slide 256 question now marked sent, the batch has nothing to push and is
            // refused.
            Assert.Equal((false, "没有要推的小题"), Call(done => TeachingAdapter.BatchSendQuestion(256, teachingid, "deck-1", done)));
        }

        [Fact]
        public void AnswerStatisticsAreComputedFromTheClassAnswers()
        {
            int teachingid = StartLesson(12);
            var r = TestHost.Wait<(bool ok, AnswerInfo info, string error)>(done => TeachingAdapter.GetQuestionAnswerDataList("20240304080000001", teachingid, 1, (a, b, c) => done((a, b, c))));
            Assert.True(r.ok, r.error);
            // Class 12 has three answers for this question: 0 + 2 + 0 + 1 = 3, and 2 of 3 is
            // 0.666…, given as 0.67 at two places.
            Assert.Equal(0.67, r.info.scorerate);
            Assert.Equal(new[] { "A:0", "B:2", "C:0", "未答:1" }, r.info.optiondata.Select(o => o.answercontent + ":" + o.studentcount));
            Assert.Equal("王五,钱八", r.info.optiondata[1].username);
            Assert.Equal(0.67, r.info.optiondata[1].optionrate);
            // The 未答 group lists the students who gave no answer in datashow.
            Assert.Equal("赵六", r.info.optiondata[3].datashow);

            r = TestHost.Wait<(bool ok, AnswerInfo info, string error)>(done => TeachingAdapter.GetQuestionAnswerDataList("20240304080000003", teachingid, 3, (a, b, c) => done((a, b, c))));
            Assert.True(r.ok, r.error);
            Assert.Equal(0.67, r.info.scorerate);
            ChartSeries series = r.info.series[0];
            // For question 3 the answers are grouped by their text: two students wrote 2x and one
            // wrote x, so the counts are "2" and "1" with the names of each group in datashow.
            Assert.Equal(new[] { "2x", "x" }, series.xAxis);
            Assert.Equal(new[] { "2", "1" }, series.datas[0].yData);
            Assert.Equal(new[] { "王五,赵六", "钱八" }, series.datas[0].datashow);
        }

        [Fact]
        public void SignInListFiltersByStatusAndSearch()
        {
            int teachingid = StartLesson(11);
            // Arguments are the search text, the status filter and the address value passed to
            // GetSignUserList; class 11 holds 张三 (signed, status 2) and 李四 (not signed, status 1).
            Func<string, string, int, List<User>> list = (userinfo, signtype, address) =>
            {
                var r = TestHost.Wait<(bool ok, List<User> list, string error)>(done => TeachingAdapter.GetSignUserList(teachingid, 11, userinfo, signtype, address, (a, b, c) => done((a, b, c))));
                Assert.True(r.ok, r.error);
                return r.list;
            };

            User signed = Assert.Single(list("", "2", 0));
            Assert.Equal(("张三", 2, "2024-03-04 08:01:12", "教学楼A301"), (signed.username, signed.status, signed.signdate, signed.address));
            User unsigned = Assert.Single(list("", "1", 0));
            Assert.Equal(("李四", 1, ""), (unsigned.username, unsigned.status, unsigned.signdate));
            // An empty status filter gives both students, in the order 张三, 李四.
            Assert.Equal(new[] { "张三", "李四" }, list("", "", 0).Select(u => u.username));
            // The search text "李" narrows the list to one student even when the filter "2,1"
            // allows both statuses.
            Assert.Equal("李四", Assert.Single(list("李", "2,1", 0)).username);
            // Passing 2 as the address value gives the signed student with an empty address
            // instead of 教学楼A301.
            Assert.Equal("", Assert.Single(list("", "2", 2)).address);
        }

        [Fact]
        public void ChatsAreListedBySlideAndStatusAndCanBeHandledAndAnswered()
        {
            int teachingid = StartLesson(11);
            // Status 1 lists the open chats and status 2 the handled ones; chat 1 on slide 256 is
            // open and holds one message, from student 101.
            User open = Assert.Single(Chats(256, 1, teachingid));
            Assert.Equal((1, "张三", 1, "老师，极限的定义没听懂"), (open.chatid, open.username, open.slideindex, open.lastchatcontent));
            Assert.Equal(101, Assert.Single(open.chatdetails).userid);
            Assert.Equal(2, Assert.Single(Chats(256, 2, teachingid)).chatid);
            Assert.Empty(Chats(257, 1, teachingid));

            // Handling chat 1 moves it from the open list to the handled list, next to chat 2.
            Assert.True(Call(done => TeachingAdapter.DealChat(1, done)).ok);
            Assert.Empty(Chats(256, 1, teachingid));
            Assert.Equal(new[] { 1, 2 }, Chats(256, 2, teachingid).Select(c => c.chatid).OrderBy(i => i));

            // A reply is added as a second message from user 1 and also becomes the chat's
            // lastchatcontent.
            Assert.True(Call(done => TeachingAdapter.ReplyChat(1, teachingid, 1, "看课本第三页", done)).ok);
            User thread = Chats(256, 2, teachingid).Single(c => c.chatid == 1);
            Assert.Equal(2, thread.chatdetails.Count);
            Assert.Equal((1, "看课本第三页"), (thread.chatdetails[1].userid, thread.chatdetails[1].chatcontent));
            Assert.Equal("看课本第三页", thread.lastchatcontent);

            // Chat 3 belongs to class 12, while this lesson runs for class 11, so the reply is
            // refused.
            Assert.Equal((false, "该提问不属于本次授课的班级"), Call(done => TeachingAdapter.ReplyChat(3, teachingid, 1, "你好", done)));
        }

        [Fact]
        public void HandleAllClosesTheOpenChatsOfThisDeckOnly()
        {
            int teachingid = StartLesson(12);
            // Class 12 has two open chats on slide 257, chats 3 and 4.
            Assert.Equal(new[] { 3, 4 }, Chats(257, 1, teachingid).Select(c => c.chatid).OrderBy(i => i));
            // Only chat 3 moves to handled; chat 4, on the same slide and class, stays open, so
            // the call is limited by the deck id it is given.
            Assert.True(Call(done => TeachingAdapter.AllDealChat("this-deck", teachingid, done)).ok);
            Assert.Equal(4, Assert.Single(Chats(257, 1, teachingid)).chatid);
            Assert.Contains(Chats(257, 2, teachingid), c => c.chatid == 3);
        }

        [Fact]
        public void DeckIsSavedAsTestMaterialInTheTeachersOwnArea()
        {
            var areas = TestHost.Wait<(bool ok, List<TestSourceArea> list, string error)>(done => TeachingAdapter.GetTestSourceAreaList(1, (a, b, c) => done((a, b, c))));
            Assert.True(areas.ok, areas.error);
            // Teacher 1 has areas 1 and 2; area 3 is not among them, which is why the last call
            // below is refused.
            Assert.Equal(new[] { "1 我的素材", "2 期中复习" }, areas.list.Select(a => a.areaid + " " + a.areaname));

            // The deck opened for this test has no questions yet, so turning it into test material
            // is refused.
            Assert.Equal((false, "没有小题无法转化测验"), Call(done => TeachingAdapter.SaveTestSource(1, 2, "空课件", "30", done)));
            AddQuestion("adapter-source-1", 256, 1);
            AddQuestion("adapter-source-2", 257, 1, 3);
            Assert.True(Call(done => TeachingAdapter.SaveTestSource(1, 2, "第一章测验", "30", done)).ok);
            lock (TestHost.Server.Data)
            {
                JToken source = TestHost.Server.Data["sources"].Last;
                Assert.Equal(("第一章测验", 2), ((string)source["testname"], (int)source["areaid"]));
                // Sources are appended, so the last one is this save; it holds both saved
                // questions, from slides 256 and 257, in that order.
                Assert.Equal(new[] { "adapter-source-1", "adapter-source-2" }, source["questions"].Select(q => (string)q["AddInQuestionId"]));
            }
            Assert.Equal((false, "素材区不存在"), Call(done => TeachingAdapter.SaveTestSource(1, 3, "别人的素材区", "30", done)));
        }

        [Fact]
        public void QuizIsPublishedToAClassAndTakesItsQuestions()
        {
            var test = TestHost.Wait<(bool ok, int id, string error)>(done => TeachingAdapter.StartTest(
                new TestInfo { testname = "随堂测验", courseid = 1, classid = 11, scheduleid = 1 }, (a, b, c) => done((a, b, c))));
            Assert.True(test.ok, test.error);
            TeachingQuestion q = AddQuestion("adapter-quiz-1", 256, 1);

            // The third and fourth arguments are the question's index and the number of questions
            // in the test; the stored entry keeps the index and the id the call returns.
            var sent = TestHost.Wait<(bool ok, int id, string error)>(done => TeachingAdapter.StartTestQuestion(test.id, q, 1, 2, (a, b, c) => done((a, b, c))));
            Assert.True(sent.ok, sent.error);
            lock (TestHost.Server.Data)
            {
                JToken quiz = TestHost.Server.Data["tests"].Single(t => (int)t["testid"] == test.id);
                // The class id is stored as the string "11".
                Assert.Equal(("随堂测验", "11"), ((string)quiz["testname"], (string)quiz["classid"]));
                JToken stored = quiz["questions"].Single();
                Assert.Equal((sent.id, 1, "adapter-quiz-1"), ((int)stored["questionid"], (int)stored["index"], (string)stored["question"]["AddInQuestionId"]));
            }

            sent = TestHost.Wait<(bool ok, int id, string error)>(done => TeachingAdapter.StartTestQuestion(test.id, q, 2, 2, (a, b, c) => done((a, b, c))));
            // Index 2 with the same count of 2 is refused.
            Assert.Equal((false, "题目序号超出范围"), (sent.ok, sent.error));
        }

        [Fact]
        public void VersionCheckGivesTheServersVersion()
        {
            var r = TestHost.Wait<(bool ok, string version, string error)>(done => TeachingAdapter.CheckVersion((a, b, c) => done((a, b, c))));
            Assert.True(r.ok, r.error);
            Assert.Equal("2.0.7", r.version);
        }

        [Fact]
        public void AdminTokenIsIssuedToATeacherOnly()
        {
            // The token is stored on the server with the user id it was issued for.
            var r = TestHost.Wait<(bool ok, string token, string error)>(done => UserAdapter.doTestLogin("1", (a, b, c) => done((a, b, c))));
            Assert.True(r.ok, r.error);
            lock (TestHost.Server.Data)
                Assert.Equal(1, (int)TestHost.Server.Data["tokens"].Single(t => (string)t["token"] == r.token)["userid"]);

            r = TestHost.Wait<(bool ok, string token, string error)>(done => UserAdapter.doTestLogin("999", (a, b, c) => done((a, b, c))));
            Assert.Equal((false, "用户不存在"), (r.ok, r.error));
        }

        [Fact]
        public void AnUnreachableServerOrAnAnswerThatIsNotJsonReachesTheCallbackAsFalse()
        {
            // ApiConstant's addresses are fixed when it is first read: point one of them elsewhere for this test.
            string saved = ApiConstant.CHECKVERSION_API;
            // Port 0 lets the system choose a free port; stopping the listener leaves an address
            // where nothing accepts connections, so the request fails at the network level.
            TcpListener port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            int deadport = ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            try
            {
                ApiConstant.CHECKVERSION_API = "http://127.0.0.1:" + deadport + "/pptapi/teaching/versoncheck";
                var r = TestHost.Wait<(bool ok, string version, string error)>(done => TeachingAdapter.CheckVersion((a, b, c) => done((a, b, c))));
                Assert.False(r.ok);
                Assert.StartsWith("网络请求失败", r.error);

                // The avatar address answers with content that is not JSON, so the request
                // succeeds but parsing it fails.
                ApiConstant.CHECKVERSION_API = TestHost.Server.Prefix + "base/user/avatar?userid=1";
                r = TestHost.Wait<(bool ok, string version, string error)>(done => TeachingAdapter.CheckVersion((a, b, c) => done((a, b, c))));
                Assert.Equal((false, "服务器返回的数据格式错误"), (r.ok, r.error));
            }
            finally
            {
                // ApiConstant's addresses are shared by every test, so the real address is put
                // back even when an assertion fails.
                ApiConstant.CHECKVERSION_API = saved;
            }
        }
    }
}
