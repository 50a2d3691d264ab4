using AlroNex.Constant;
using AlroNex.Data;
using AlroNex.Entity;
using AlroNex.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using static AlroNex.Data.XmlQuestion;

namespace AlroNex.Adapter
{
    /// <summary>
    /// 授课接口：章节、上课下课、签到、聊天、推题、答题统计、测验。回调总会被调用，且在调用者的线程上执行
    /// </summary>
    internal static class TeachingAdapter
    {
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
        /// 提交表单（有文件时一并上传），检查返回的{"code","msg","data"}并用parse取出data；
        /// 网络错误、返回格式错误或code不为0时抛出带说明的异常
        /// </summary>
        internal static async Task<T> postdata<T>(string url, Dictionary<string, string> dict, Func<JToken, T> parse, Dictionary<string, string> files = null)
        {
            foreach (string key in dict.Keys.ToList())
            {
                if (dict[key] == null) dict[key] = "";
            }
            string res;
            try
            {
                res = files == null ? await new WebUtils().DoPost(url, dict, "utf-8") : await new WebUtils().DoPostWithFile(url, dict, files, "utf-8");
            }
            catch (Exception e)
            {
                throw new Exception("网络请求失败：" + (e.InnerException ?? e).Message, e);
            }
            JObject jo;
            try
            {
                jo = JObject.Parse(res);
            }
            catch (Exception e)
            {
                throw new Exception("服务器返回的数据格式错误", e);
            }
            if ((int?)jo["code"] != 0)
            {
                string msg = (string)jo["msg"];
                throw new Exception(StringUtil.IsBlank(msg) ? "服务器返回错误，code=" + jo["code"] : msg);
            }
            try
            {
                return parse(jo["data"]);
            }
            catch (Exception e)
            {
                throw new Exception("服务器返回的数据不完整：" + e.Message, e);
            }
        }

        /// <summary>
        /// 保存课程章节，返回章节id
        /// </summary>
        public static async void SaveChapter(int ranking, int courseid, int userid, string chaptername, SaveChapterDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string> { { "ranking", ranking.ToString() }, { "courseid", courseid.ToString() }, { "userid", userid.ToString() }, { "chaptername", chaptername } };
                int chapterid = await postdata(Globals.ThisAddIn.islocal ? ApiConstant.SAVE_CHAPTER_API_LOCAL : ApiConstant.SAVE_CHAPTER_API, dict, d => (int)d["chapterid"]);
                called = true;
                callback(true, chapterid, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, 0, e.Message);
            }
        }

        /// <summary>
        /// 开始上课：提交全部授课设置，课件封面图片存在时一并上传，返回授课id
        /// </summary>
        public static async void StartCourse(TeachingInfo teaching, StartTeachingDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                foreach (JProperty p in JObject.FromObject(teaching).Properties())
                {
                    dict.Add(p.Name, p.Value.ToString());
                }
                string cover = Globals.ThisAddIn.basefilepath + "cover" + XmlSystem.GetFileId() + ".jpg";
                Dictionary<string, string> files = File.Exists(cover) ? new Dictionary<string, string> { { "cover", cover } } : null;
                int teachingid = await postdata(Globals.ThisAddIn.islocal ? ApiConstant.STARTTEACHING_API_LOCAL : ApiConstant.STARTTEACHING_API, dict, d => (int)d["teachingid"], files);
                called = true;
                callback(true, teachingid, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, 0, e.Message);
            }
        }

        /// <summary>
        /// 下课
        /// </summary>
        public static async void CloseTeaching(int teachingid, ResultDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string> { { "teachingid", teachingid.ToString() } };
                await postdata(Globals.ThisAddIn.islocal ? ApiConstant.CLOSETEACHING_API_LOCAL : ApiConstant.CLOSETEACHING_API, dict, d => true);
                called = true;
                callback(true, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, e.Message);
            }
        }

        /// <summary>
        /// 获取最新插件版本号
        /// </summary>
        public static async void CheckVersion(VersionDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string> { { "version", ApiConstant.VERSION } };
                string versioncode = await postdata(Globals.ThisAddIn.islocal ? ApiConstant.CHECKVERSION_API_LOCAL : ApiConstant.CHECKVERSION_API, dict, d => (string)d["versioncode"]);
                called = true;
                callback(true, versioncode, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, null, e.Message);
            }
        }

        /// <summary>
        /// 签到名单：signtype为要看的签到状态（"2,1"、"2"、"1"，空为全部），userinfo为搜索内容，address为0时显示签到位置
        /// </summary>
        public static async void GetSignUserList(int teachingid, int classid, string userinfo, string signtype, int address, UserListDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string> { { "teachingid", teachingid.ToString() }, { "classid", classid.ToString() }, { "userinfo", userinfo }, { "signtype", signtype }, { "address", address.ToString() } };
                List<User> userlist = await postdata(Globals.ThisAddIn.islocal ? ApiConstant.SIGNLIST_API_LOCAL : ApiConstant.SIGNLIST_API, dict, d => d.ToObject<List<User>>());
                called = true;
                callback(true, userlist, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, null, e.Message);
            }
        }

        /// <summary>
        /// 本页学生提问列表，每个提问一条，带全部对话（chatdetails不为null）
        /// </summary>
        public static async void GetStudentChatList(int slideid, int status, int teachingid, UserListDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string> { { "slideid", slideid.ToString() }, { "status", status.ToString() }, { "teachingid", teachingid.ToString() } };
                List<User> userlist = await postdata(Globals.ThisAddIn.islocal ? ApiConstant.GETSTUDENTCHATLIST_API_LOCAL : ApiConstant.GETSTUDENTCHATLIST_API, dict, d =>
                {
                    List<User> list = d.ToObject<List<User>>();
                    foreach (User u in list)
                    {
                        if (u.chatdetails == null) u.chatdetails = new List<ChatList>();
                    }
                    return list;
                });
                called = true;
                callback(true, userlist, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, null, e.Message);
            }
        }

        /// <summary>
        /// 一键处理本课全部提问
        /// </summary>
        public static async void AllDealChat(string fileid, int teachingid, ResultDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string> { { "fileid", fileid }, { "teachingid", teachingid.ToString() } };
                await postdata(Globals.ThisAddIn.islocal ? ApiConstant.ALLDEALCHAT_API_LOCAL : ApiConstant.ALLDEALCHAT_API, dict, d => true);
                called = true;
                callback(true, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, e.Message);
            }
        }

        /// <summary>
        /// 处理一条提问
        /// </summary>
        public static async void DealChat(int chatid, ResultDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string> { { "chatid", chatid.ToString() } };
                await postdata(Globals.ThisAddIn.islocal ? ApiConstant.DEALCHAT_API_LOCAL : ApiConstant.DEALCHAT_API, dict, d => true);
                called = true;
                callback(true, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, e.Message);
            }
        }

        /// <summary>
        /// 回复提问
        /// </summary>
        public static async void ReplyChat(int chatid, int teachingid, int userid, string content, ResultDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string> { { "chatid", chatid.ToString() }, { "teachingid", teachingid.ToString() }, { "userid", userid.ToString() }, { "chatcontent", content } };
                await postdata(Globals.ThisAddIn.islocal ? ApiConstant.REPLYCHAT_API_LOCAL : ApiConstant.REPLYCHAT_API, dict, d => true);
                called = true;
                callback(true, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, e.Message);
            }
        }

        /// <summary>
        /// 推送一道题：题目内容从课件中读取
        /// </summary>
        public static async void SendQuestion(string questionid, ResultDelegate callback)
        {
            bool called = false;
            try
            {
                TeachingQuestion question = XmlQuestion.GetQuestionById(questionid);
                if (question == null || question.AddInQuestionId != questionid) throw new Exception("课件中没有该题目");
                Dictionary<string, string> dict = new Dictionary<string, string> { { "questionid", questionid }, { "teachingid", Globals.ThisAddIn.teachingid.ToString() }, { "question", question.ToJson() } };
                await postdata(Globals.ThisAddIn.islocal ? ApiConstant.SENDQUESTION_API_LOCAL : ApiConstant.SENDQUESTION_API, dict, d => true);
                called = true;
                callback(true, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, e.Message);
            }
        }

        /// <summary>
        /// 撤回一道已推送的题
        /// </summary>
        public static async void BackQuestion(string questionid, ResultDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string> { { "questionid", questionid }, { "teachingid", Globals.ThisAddIn.teachingid.ToString() } };
                await postdata(Globals.ThisAddIn.islocal ? ApiConstant.BACKQUESTION_API_LOCAL : ApiConstant.BACKQUESTION_API, dict, d => true);
                called = true;
                callback(true, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, e.Message);
            }
        }

        /// <summary>
        /// 推送本页所有未推送的题目（按题号排序）
        /// </summary>
        public static async void BatchSendQuestion(int slideid, int teachingid, string fileid, ResultDelegate callback)
        {
            bool called = false;
            try
            {
                List<TeachingQuestion> questions = XmlQuestion.GetSlideQuestions(slideid);
                if (questions == null) throw new Exception("读取本页题目失败");
                questions.Sort();
                JArray array = new JArray();
                foreach (TeachingQuestion question in questions)
                {
                    if (Globals.ThisAddIn.SendQuestionSet == null || !Globals.ThisAddIn.SendQuestionSet.ContainsKey(question.AddInQuestionId))
                        array.Add(JObject.FromObject(question));
                }
                if (array.Count == 0) throw new Exception("没有要推的小题");
                Dictionary<string, string> dict = new Dictionary<string, string> { { "slideid", slideid.ToString() }, { "teachingid", teachingid.ToString() }, { "fileid", fileid }, { "questions", array.ToString() } };
                await postdata(Globals.ThisAddIn.islocal ? ApiConstant.BATCHSENDQUESTION_API_LOCAL : ApiConstant.BATCHSENDQUESTION_API, dict, d => true);
                called = true;
                callback(true, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, e.Message);
            }
        }

        /// <summary>
        /// 公布答案和解析
        /// </summary>
        public static async void SendAnswer(string questionid, ResultDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string> { { "questionid", questionid }, { "teachingid", Globals.ThisAddIn.teachingid.ToString() } };
                await postdata(Globals.ThisAddIn.islocal ? ApiConstant.SENDANSWER_API_LOCAL : ApiConstant.SENDANSWER_API, dict, d => true);
                called = true;
                callback(true, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, e.Message);
            }
        }

        /// <summary>
        /// 答题统计：得分率，选择题各选项的人数，填空题各答案的人数
        /// </summary>
        public static async void GetQuestionAnswerDataList(string questionid, int teachingid, int questiontype, AnswerInfoDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string> { { "questionid", questionid }, { "teachingid", teachingid.ToString() }, { "questiontype", questiontype.ToString() } };
                AnswerInfo answerinfo = await postdata(Globals.ThisAddIn.islocal ? ApiConstant.GETQUESTIONANSWERDATALIST_API_LOCAL : ApiConstant.GETQUESTIONANSWERDATALIST_API, dict, d =>
                {
                    AnswerInfo info = d.ToObject<AnswerInfo>();
                    if (info.optiondata == null) info.optiondata = new List<OptionData>();
                    if (info.series == null) info.series = new List<ChatSeries>();
                    return info;
                });
                called = true;
                callback(true, answerinfo, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, null, e.Message);
            }
        }

        /// <summary>
        /// 老师的素材区列表
        /// </summary>
        public static async void GetTestSourceAreaList(int userid, SourceAreaDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string> { { "userid", userid.ToString() } };
                List<TestSourceArea> arealist = await postdata(Globals.ThisAddIn.islocal ? ApiConstant.GETTESTSOURCEAREALIST_API_LOCAL : ApiConstant.GETTESTSOURCEAREALIST_API, dict, d => d.ToObject<List<TestSourceArea>>());
                called = true;
                callback(true, arealist, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, null, e.Message);
            }
        }

        /// <summary>
        /// 把课件的全部题目存为测验素材
        /// </summary>
        public static async void SaveTestSource(int userid, int areaid, string testname, string timelimit, ResultDelegate callback)
        {
            bool called = false;
            try
            {
                List<TeachingQuestion> questions = XmlQuestion.GetPptAllQuestions();
                if (questions == null) throw new Exception("读取课件题目失败");
                Dictionary<string, string> dict = new Dictionary<string, string> { { "userid", userid.ToString() }, { "areaid", areaid.ToString() }, { "testname", testname }, { "timelimit", timelimit }, { "questions", JArray.FromObject(questions).ToString() } };
                await postdata(Globals.ThisAddIn.islocal ? ApiConstant.SAVETESTSOURCE_API_LOCAL : ApiConstant.SAVETESTSOURCE_API, dict, d => true);
                called = true;
                callback(true, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, e.Message);
            }
        }

        /// <summary>
        /// 发布测验：提交全部测验设置，返回测验id
        /// </summary>
        public static async void StartTest(TestInfo test, StartTestDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                foreach (JProperty p in JObject.FromObject(test).Properties())
                {
                    dict.Add(p.Name, p.Value.ToString());
                }
                int testid = await postdata(Globals.ThisAddIn.islocal ? ApiConstant.START_TEST_API_LOCAL : ApiConstant.START_TEST_API, dict, d => (int)d["testid"]);
                called = true;
                callback(true, testid, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, 0, e.Message);
            }
        }

        /// <summary>
        /// 向测验发送一道题（index从0开始，total为题目总数），返回题目id
        /// </summary>
        public static async void StartTestQuestion(int testid, TeachingQuestion question, int index, int total, TestQuestionDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string> { { "testid", testid.ToString() }, { "index", index.ToString() }, { "total", total.ToString() }, { "question", question.ToJson() } };
                int questionid = await postdata(Globals.ThisAddIn.islocal ? ApiConstant.SEND_TEST_QUESTION_API_LOCAL : ApiConstant.SEND_TEST_QUESTION_API, dict, d => (int)d["questionid"]);
                called = true;
                callback(true, questionid, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "TeachingAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, 0, e.Message);
            }
        }
    }
}
