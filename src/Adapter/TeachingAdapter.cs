/*
 * Sends the teaching requests (chapters, classes, sign-in lists, chats, questions, answer
 * statistics, tests) as form posts and hands typed results to callbacks. Every public method picks
 * the local or remote URL from Globals.ThisAddIn.islocal. It passes post a lambda that builds the
 * form, a lambda that reads the JSON "data" token, and an adapter from its own delegate type to
 * post's Action. Because post builds the form inside its try, an exception while reading the deck
 * becomes a false callback without any request. Every failure is logged through
 * ErrorAdapter.saveerror, and the callback is invoked once per call.
 */
using AlroNex.Constant;
using AlroNex.Data;
using AlroNex.Entity;
using AlroNex.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static AlroNex.Data.XmlQuestion;

namespace AlroNex.Adapter
{
    /// <summary>
    /// 授课接口：章节、上课下课、签到、聊天、推题、答题统计、测验。回调总会被调用，且在调用者的线程上执行
    /// </summary>
    internal static class TeachingAdapter
    {
        /// <summary>
        /// A delegate gets result true only when the data is valid; on false the data is the type's
        /// default (0 or null) and error carries the message.
        /// </summary>
        public delegate void ResultDelegate(bool result, string error);
        public delegate void SaveChapterDelegate(bool result, int chapterid, string error);
        public delegate void StartTeachingDelegate(bool result, int teachingid, string error);
        public delegate void VersionDelegate(bool result, string versioncode, string error);
        public delegate void UserListDelegate(bool result, List<User> userlist, string error);
        public delegate void AnswerInfoDelegate(bool result, AnswerInfo answerinfo, string error);
        public delegate void SourceAreaDelegate(bool result, List<TestSourceArea> arealist, string error);
        public delegate void StartTestDelegate(bool result, int testid, string error);
        public delegate void TestQuestionDelegate(bool result, int questionid, string error);

        /// <summary>
        /// 提交表单（form在此生成，有cover文件时一并上传），检查返回的{"code","msg","data"}并用parse取出data后回调；
        /// 网络错误、返回格式错误或code不为0时回调false和说明
        /// </summary>
        internal static async void post<T>(string url, Func<Dictionary<string, string>> form, Func<JToken, T> parse, Action<bool, T, string> callback, string file = null)
        {
            // These defaults are what the callback receives on any failure; on success error stays
            // "".
            bool result = false;
            T data = default(T);
            string error = "";
            try
            {
                // The form is built here, inside the try, and before the first await. A throwing
                // builder therefore makes the callback run before post returns. Null values become
                // "", so callers may pass null strings.
                Dictionary<string, string> dict = form().ToDictionary(p => p.Key, p => p.Value ?? "");
                string res;
                try
                {
                    // With a file, the post goes through DoPostWithFile with the file under the
                    // field name "cover"; otherwise it is a plain post. Both use utf-8.
                    res = file == null ? await new WebUtils().DoPost(url, dict, "utf-8")
                        : await new WebUtils().DoPostWithFile(url, dict, new Dictionary<string, string> { { "cover", file } }, "utf-8");
                }
                catch (Exception e)
                {
                    // The prefix is followed by the inner exception's message when there is one,
                    // and the original exception is kept as the inner exception.
                    throw new Exception("网络请求失败：" + (e.InnerException ?? e).Message, e);
                }
                JObject jo;
                try
                {
                    // Throws when the response is not a JSON object, for example an HTML error
                    // page.
                    jo = JObject.Parse(res);
                }
                catch (Exception e)
                {
                    throw new Exception("服务器返回的数据格式错误", e);
                }
                // A missing code converts to null, which is not 0, so it counts as an error too.
                // For example, {"code":1,"msg":""} yields the message "服务器返回错误，code=1", while a
                // non-blank msg is passed on as the error text.
                if ((int?)jo["code"] != 0)
                {
                    throw new Exception(StringUtil.IsBlank((string)jo["msg"]) ? "服务器返回错误，code=" + jo["code"] : (string)jo["msg"]);
                }
                // A missing "data" or field makes parse throw, which is caught below and reported
                // as false with data left at its default.
                data = parse(jo["data"]);
                result = true;
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                error = e.Message;
            }
            try
            {
                // Runs after both the success and the failure path. Exceptions from the callback
                // are logged and swallowed, since in an async void method they would otherwise be
                // raised on the caller's synchronization context.
                callback(result, data, error);
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// 对象的全部属性作为表单字段
        /// </summary>
        private static Dictionary<string, string> fields(object o)
        {
            // Serializes the object with Newtonsoft and turns each top-level property into a
            // field. A string property gives its text, and a nested object or list gives its JSON
            // text.
            return JObject.FromObject(o).Properties().ToDictionary(p => p.Name, p => p.Value.ToString());
        }

        /// <summary>
        /// 保存课程章节，返回章节id
        /// </summary>
        public static void SaveChapter(int ranking, int courseid, int userid, string chaptername, SaveChapterDelegate callback)
        {
            // The chapter id is read from data.chapterid; if that field is absent the cast throws
            // and the call reports false.
            post(Globals.ThisAddIn.islocal ? ApiConstant.SAVE_CHAPTER_API_LOCAL : ApiConstant.SAVE_CHAPTER_API,
                () => new Dictionary<string, string> { { "ranking", ranking.ToString() }, { "courseid", courseid.ToString() }, { "userid", userid.ToString() }, { "chaptername", chaptername } },
                d => (int)d["chapterid"], (result, chapterid, error) => callback(result, chapterid, error));
        }

        /// <summary>
        /// 开始上课：提交全部授课设置，课件封面图片存在时一并上传，返回授课id
        /// </summary>
        public static void StartCourse(TeachingInfo teaching, StartTeachingDelegate callback)
        {
            // The cover path is built when StartCourse is called, for example basefilepath "C:\a\"
            // with file id 7 gives "C:\a\cover7.jpg". It is uploaded only if that file exists at
            // that moment.
            string cover = Globals.ThisAddIn.basefilepath + "cover" + XmlSystem.GetFileId() + ".jpg";
            post(Globals.ThisAddIn.islocal ? ApiConstant.STARTTEACHING_API_LOCAL : ApiConstant.STARTTEACHING_API,
                () => fields(teaching), d => (int)d["teachingid"], (result, teachingid, error) => callback(result, teachingid, error), File.Exists(cover) ? cover : null);
        }

        /// <summary>
        /// 下课
        /// </summary>
        public static void CloseTeaching(int teachingid, ResultDelegate callback)
        {
            // As in every method that reports through ResultDelegate, the data is ignored and
            // success depends only on code 0.
            post(Globals.ThisAddIn.islocal ? ApiConstant.CLOSETEACHING_API_LOCAL : ApiConstant.CLOSETEACHING_API,
                () => new Dictionary<string, string> { { "teachingid", teachingid.ToString() } }, d => true, (result, ok, error) => callback(result, error));
        }

        /// <summary>
        /// 获取最新插件版本号
        /// </summary>
        public static void CheckVersion(VersionDelegate callback)
        {
            // Sends the add-in's own VERSION constant and returns the server's versioncode string;
            // comparing the two is left to the caller.
            post(Globals.ThisAddIn.islocal ? ApiConstant.CHECKVERSION_API_LOCAL : ApiConstant.CHECKVERSION_API,
                () => new Dictionary<string, string> { { "version", ApiConstant.VERSION } }, d => (string)d["versioncode"], (result, versioncode, error) => callback(result, versioncode, error));
        }

        /// <summary>
        /// 签到名单：signtype为要看的签到状态（"2,1"、"2"、"1"，空为全部），userinfo为搜索内容，address为0时显示签到位置
        /// </summary>
        public static void GetSignUserList(int teachingid, int classid, string userinfo, string signtype, int address, UserListDelegate callback)
        {
            // A null userinfo or signtype is sent as "" because post replaces null values.
            post(Globals.ThisAddIn.islocal ? ApiConstant.SIGNLIST_API_LOCAL : ApiConstant.SIGNLIST_API,
                () => new Dictionary<string, string> { { "teachingid", teachingid.ToString() }, { "classid", classid.ToString() }, { "userinfo", userinfo }, { "signtype", signtype }, { "address", address.ToString() } },
                d => d.ToObject<List<User>>(), (result, userlist, error) => callback(result, userlist, error));
        }

        /// <summary>
        /// 本页学生提问列表，每个提问一条，带全部对话
        /// </summary>
        public static void GetStudentChatList(int slideid, int status, int teachingid, UserListDelegate callback)
        {
            // The data array is deserialized into User objects.
            post(Globals.ThisAddIn.islocal ? ApiConstant.GETSTUDENTCHATLIST_API_LOCAL : ApiConstant.GETSTUDENTCHATLIST_API,
                () => new Dictionary<string, string> { { "slideid", slideid.ToString() }, { "status", status.ToString() }, { "teachingid", teachingid.ToString() } },
                d => d.ToObject<List<User>>(), (result, userlist, error) => callback(result, userlist, error));
        }

        /// <summary>
        /// 一键处理本课全部提问
        /// </summary>
        public static void AllDealChat(string fileid, int teachingid, ResultDelegate callback)
        {
            // A null fileid is sent as "".
            post(Globals.ThisAddIn.islocal ? ApiConstant.ALLDEALCHAT_API_LOCAL : ApiConstant.ALLDEALCHAT_API,
                () => new Dictionary<string, string> { { "fileid", fileid }, { "teachingid", teachingid.ToString() } }, d => true, (result, ok, error) => callback(result, error));
        }

        /// <summary>
        /// 处理一条提问
        /// </summary>
        public static void DealChat(int chatid, ResultDelegate callback)
        {
            post(Globals.ThisAddIn.islocal ? ApiConstant.DEALCHAT_API_LOCAL : ApiConstant.DEALCHAT_API,
                () => new Dictionary<string, string> { { "chatid", chatid.ToString() } }, d => true, (result, ok, error) => callback(result, error));
        }

        /// <summary>
        /// 回复提问
        /// </summary>
        public static void ReplyChat(int chatid, int teachingid, int userid, string content, ResultDelegate callback)
        {
            post(Globals.ThisAddIn.islocal ? ApiConstant.REPLYCHAT_API_LOCAL : ApiConstant.REPLYCHAT_API,
                () => new Dictionary<string, string> { { "chatid", chatid.ToString() }, { "teachingid", teachingid.ToString() }, { "userid", userid.ToString() }, { "chatcontent", content } },
                d => true, (result, ok, error) => callback(result, error));
        }

        /// <summary>
        /// 推送一道题：题目内容从课件中读取
        /// </summary>
        public static void SendQuestion(string questionid, ResultDelegate callback)
        {
            // The question is read from the deck when the form is built. A missing question, or
            // one whose AddInQuestionId differs from the requested id, ends with "课件中没有该题目" and no
            // request is sent. The teaching id is read from Globals.ThisAddIn at that same moment.
            post(Globals.ThisAddIn.islocal ? ApiConstant.SENDQUESTION_API_LOCAL : ApiConstant.SENDQUESTION_API, () =>
            {
                TeachingQuestion question = XmlQuestion.GetQuestionById(questionid);
                if (question == null || question.AddInQuestionId != questionid) throw new Exception("课件中没有该题目");
                return new Dictionary<string, string> { { "questionid", questionid }, { "teachingid", Globals.ThisAddIn.teachingid.ToString() }, { "question", question.ToJson() } };
            }, d => true, (result, ok, error) => callback(result, error));
        }

        /// <summary>
        /// 撤回一道已推送的题
        /// </summary>
        public static void BackQuestion(string questionid, ResultDelegate callback)
        {
            // Uses the current Globals.ThisAddIn.teachingid rather than a parameter, as
            // SendQuestion and SendAnswer do.
            post(Globals.ThisAddIn.islocal ? ApiConstant.BACKQUESTION_API_LOCAL : ApiConstant.BACKQUESTION_API,
                () => new Dictionary<string, string> { { "questionid", questionid }, { "teachingid", Globals.ThisAddIn.teachingid.ToString() } }, d => true, (result, ok, error) => callback(result, error));
        }

        /// <summary>
        /// 推送本页所有未推送的题目（按题号排序）
        /// </summary>
        public static void BatchSendQuestion(int slideid, int teachingid, string fileid, ResultDelegate callback)
        {
            post(Globals.ThisAddIn.islocal ? ApiConstant.BATCHSENDQUESTION_API_LOCAL : ApiConstant.BATCHSENDQUESTION_API, () =>
            {
                // Ordered by TeachingQuestion's own comparison, and then questions whose
                // AddInQuestionId is already a key of SendQuestionSet are dropped. For example, if
                // questions 1, 2 and 3 are on the slide and 2 was sent, [1, 3] is posted. With
                // nothing left, the call reports "没有要推的小题" without a request.
                List<TeachingQuestion> questions = XmlQuestion.GetSlideQuestions(slideid);
                questions.Sort();
                questions.RemoveAll(q => Globals.ThisAddIn.SendQuestionSet.ContainsKey(q.AddInQuestionId));
                if (questions.Count == 0) throw new Exception("没有要推的小题");
                return new Dictionary<string, string> { { "slideid", slideid.ToString() }, { "teachingid", teachingid.ToString() }, { "fileid", fileid }, { "questions", JArray.FromObject(questions).ToString() } };
            }, d => true, (result, ok, error) => callback(result, error));
        }

        /// <summary>
        /// 公布答案和解析
        /// </summary>
        public static void SendAnswer(string questionid, ResultDelegate callback)
        {
            post(Globals.ThisAddIn.islocal ? ApiConstant.SENDANSWER_API_LOCAL : ApiConstant.SENDANSWER_API,
                () => new Dictionary<string, string> { { "questionid", questionid }, { "teachingid", Globals.ThisAddIn.teachingid.ToString() } }, d => true, (result, ok, error) => callback(result, error));
        }

        /// <summary>
        /// 答题统计：得分率，选择题各选项的人数，填空题各答案的人数
        /// </summary>
        public static void GetQuestionAnswerDataList(string questionid, int teachingid, int questiontype, AnswerInfoDelegate callback)
        {
            // questiontype is sent as a number, and the data is deserialized into one AnswerInfo.
            post(Globals.ThisAddIn.islocal ? ApiConstant.GETQUESTIONANSWERDATALIST_API_LOCAL : ApiConstant.GETQUESTIONANSWERDATALIST_API,
                () => new Dictionary<string, string> { { "questionid", questionid }, { "teachingid", teachingid.ToString() }, { "questiontype", questiontype.ToString() } },
                d => d.ToObject<AnswerInfo>(), (result, answerinfo, error) => callback(result, answerinfo, error));
        }

        /// <summary>
        /// 老师的素材区列表
        /// </summary>
        public static void GetTestSourceAreaList(int userid, SourceAreaDelegate callback)
        {
            // The data array is deserialized into TestSourceArea objects.
            post(Globals.ThisAddIn.islocal ? ApiConstant.GETTESTSOURCEAREALIST_API_LOCAL : ApiConstant.GETTESTSOURCEAREALIST_API,
                () => new Dictionary<string, string> { { "userid", userid.ToString() } }, d => d.ToObject<List<TestSourceArea>>(), (result, arealist, error) => callback(result, arealist, error));
        }

        /// <summary>
        /// 把课件的全部题目存为测验素材
        /// </summary>
        public static void SaveTestSource(int userid, int areaid, string testname, string timelimit, ResultDelegate callback)
        {
            // Every question in the deck is sent as one JSON array, and timelimit is sent as the
            // caller's text.
            post(Globals.ThisAddIn.islocal ? ApiConstant.SAVETESTSOURCE_API_LOCAL : ApiConstant.SAVETESTSOURCE_API,
                () => new Dictionary<string, string> { { "userid", userid.ToString() }, { "areaid", areaid.ToString() }, { "testname", testname }, { "timelimit", timelimit }, { "questions", JArray.FromObject(XmlQuestion.GetPptAllQuestions()).ToString() } },
                d => true, (result, ok, error) => callback(result, error));
        }

        /// <summary>
        /// 发布测验：提交全部测验设置，返回测验id
        /// </summary>
        public static void StartTest(TestInfo test, StartTestDelegate callback)
        {
            // Every property of the TestInfo becomes a form field; the new test id is read from
            // data.testid.
            post(Globals.ThisAddIn.islocal ? ApiConstant.START_TEST_API_LOCAL : ApiConstant.START_TEST_API,
                () => fields(test), d => (int)d["testid"], (result, testid, error) => callback(result, testid, error));
        }

        /// <summary>
        /// 向测验发送一道题（index从0开始，total为题目总数），返回题目id
        /// </summary>
        public static void StartTestQuestion(int testid, TeachingQuestion question, int index, int total, TestQuestionDelegate callback)
        {
            // The question travels as its own JSON under "question", and the server's id for it is
            // read from data.questionid.
            post(Globals.ThisAddIn.islocal ? ApiConstant.SEND_TEST_QUESTION_API_LOCAL : ApiConstant.SEND_TEST_QUESTION_API,
                () => new Dictionary<string, string> { { "testid", testid.ToString() }, { "index", index.ToString() }, { "total", total.ToString() }, { "question", question.ToJson() } },
                d => (int)d["questionid"], (result, questionid, error) => callback(result, questionid, error));
        }
    }
}
