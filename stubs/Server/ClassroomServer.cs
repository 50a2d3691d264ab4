// Stand-in replacement for the classroom server that the AlroNex add-in calls (stubs/Server).
// It serves the add-in's API on HttpListener (runs under Mono) from state held in memory: the
// data file's users, courses, classes, students, sign-ins, chats, answers, areas and versions,
// plus everything earlier calls stored (lessons, pushed questions, chapters, tests, replies).
// Every answer is computed from that state. Responses are {"code":0,"msg":"","data":...};
// code 1 with msg says why a call was refused.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace AlroNex.Server
{
    public class ClassroomServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string basepath, datadir;
        private readonly Dictionary<string, Func<Form, JToken>> routes;
        private bool stopped;

        /// <summary>The address served, ending in "/", e.g. "http://127.0.0.1:5080/".</summary>
        public string Prefix { get; private set; }
        /// <summary>The whole state (the data file plus what calls added); lock on it when reading it while serving.</summary>
        public JObject Data { get; private set; }

        public ClassroomServer(string prefix, string datafile)
        {
            Prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            basepath = new Uri(Prefix).AbsolutePath;
            Data = JObject.Parse(File.ReadAllText(datafile, Encoding.UTF8));
            datadir = Path.GetDirectoryName(Path.GetFullPath(datafile));
            listener.Prefixes.Add(Prefix);
            routes = new Dictionary<string, Func<Form, JToken>>(StringComparer.OrdinalIgnoreCase)
            {
                { "user/login", Login }, { "user/testlogin", TestLogin }, { "user/getUserCourseList", CourseList },
                { "user/saveCourseChapter", SaveChapter }, { "teaching/startcourse", StartCourse },
                { "teaching/closeteaching", CloseTeaching }, { "teaching/versoncheck", f => new JObject { { "versioncode", Data["version"] } } },
                { "teaching/signuserlist", SignUserList }, { "question/sendquestion", SendQuestion },
                { "question/batchsendquestion", BatchSendQuestion }, { "question/backquestion", BackQuestion },
                { "question/sendanalysis", SendAnalysis }, { "question/questionanswerinfo", AnswerInfo },
                { "chat/chatlist", ChatList }, { "chat/dealchat", DealChat }, { "chat/alldealchat", AllDealChat },
                { "chat/replychat", ReplyChat }, { "test/getsourcearea", SourceAreas }, { "test/savetestsource", SaveTestSource },
                { "test/starttest", StartTest }, { "test/sendtestquestion", SendTestQuestion },
            };
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch (Exception) { break; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            if (stopped) return;
            stopped = true;
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }

        public void Dispose() { Stop(); }

        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            string datafile = args.Length > 1 ? args[1] : "stubs/Server/data/seed.json";
            if (args.Length < 2 && !File.Exists(datafile))
                datafile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../data/seed.json");
            ClassroomServer server = new ClassroomServer(address, datafile);
            server.Start();
            Console.WriteLine("AlroNex classroom stand-in server on " + server.Prefix + " (data: " + Path.GetFullPath(datafile) + ")");
            Thread.Sleep(Timeout.Infinite);
        }

        private void Handle(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                path = path.StartsWith(basepath) ? path.Substring(basepath.Length) : path.TrimStart('/');
                if (path.Equals("pptapi/teachingfile/downloadnewaddin", StringComparison.OrdinalIgnoreCase) || path.Equals("base/user/avatar", StringComparison.OrdinalIgnoreCase))
                {
                    string file;
                    lock (Data) file = path.StartsWith("base") ? (string)FindUser(ctx.Request.QueryString["userid"])?["avatar"] : (string)Data["installers"]?[ctx.Request.QueryString["fileid"] ?? ""];
                    file = string.IsNullOrEmpty(file) ? null : Path.Combine(datadir, file);
                    if (file == null || !File.Exists(file)) { Reply(ctx, 404, "application/json", Encoding.UTF8.GetBytes("{\"code\":404,\"msg\":\"文件不存在\",\"data\":null}")); return; }
                    Reply(ctx, 200, path.StartsWith("base") ? "image/png" : "application/octet-stream", File.ReadAllBytes(file));
                    return;
                }
                Func<Form, JToken> route;
                if (!path.StartsWith("pptapi/", StringComparison.OrdinalIgnoreCase) || !routes.TryGetValue(path.Substring(7), out route))
                {
                    Reply(ctx, 404, "application/json", Encoding.UTF8.GetBytes("{\"code\":404,\"msg\":\"没有这个接口\",\"data\":null}"));
                    return;
                }
                Form form = Form.Read(ctx.Request);
                form.root = ctx.Request.Url.GetLeftPart(UriPartial.Authority) + basepath;
                JObject res;
                try
                {
                    JToken data;
                    lock (Data) data = route(form);
                    res = new JObject { { "code", 0 }, { "msg", "" }, { "data", data } };
                }
                catch (Fail e) { res = new JObject { { "code", 1 }, { "msg", e.Message }, { "data", null } }; }
                catch (Exception e) { res = new JObject { { "code", 2 }, { "msg", "服务器错误：" + e.Message }, { "data", null } }; }
                Reply(ctx, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(res.ToString(Formatting.None)));
            }
            catch (Exception)
            {
                try { ctx.Response.Abort(); } catch (Exception) { }
            }
        }

        private static void Reply(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        #region state helpers
        private JArray Arr(string name)
        {
            if (!(Data[name] is JArray)) Data[name] = new JArray();
            return (JArray)Data[name];
        }

        private static int NextId(IEnumerable<JToken> items, string key)
        {
            return items.Select(t => (int?)t[key] ?? 0).DefaultIfEmpty(0).Max() + 1;
        }

        private static string Now() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); }

        private IEnumerable<JObject> Classes() { return Arr("courses").SelectMany(c => c["classlist"] ?? new JArray()).Cast<JObject>(); }

        private IEnumerable<JObject> Students() { return Classes().SelectMany(c => c["students"] ?? new JArray()).Cast<JObject>(); }

        /// <summary>A teacher or a student by user id, or null.</summary>
        private JObject FindUser(string userid)
        {
            return Arr("users").Concat(Students()).Cast<JObject>().FirstOrDefault(u => (string)u["userid"] == (userid ?? "").Trim());
        }

        private JObject Teacher(Form f)
        {
            JObject user = Arr("users").Cast<JObject>().FirstOrDefault(u => (int)u["userid"] == f.Int("userid"));
            if (user == null) throw new Fail("用户不存在");
            return user;
        }

        private JObject Course(int courseid)
        {
            JObject course = Arr("courses").Cast<JObject>().FirstOrDefault(c => (int)c["courseid"] == courseid);
            if (course == null) throw new Fail("课程不存在");
            return course;
        }

        private JObject ClassOfCourse(JObject course, int classid)
        {
            JObject cls = (course["classlist"] ?? new JArray()).Cast<JObject>().FirstOrDefault(c => (int)c["classid"] == classid);
            if (cls == null) throw new Fail("该课程没有这个班级");
            return cls;
        }

        private JObject Lesson(Form f, bool mustbeopen)
        {
            JObject lesson = Arr("lessons").Cast<JObject>().FirstOrDefault(l => (int)l["teachingid"] == f.Int("teachingid"));
            if (lesson == null) throw new Fail("授课不存在");
            if (mustbeopen && (int)lesson["status"] != 1) throw new Fail("授课已结束");
            return lesson;
        }

        private JObject LessonClass(JObject lesson)
        {
            return Classes().First(c => (int)c["classid"] == (int)lesson["classid"]);
        }

        /// <summary>A copy of item with the extra properties set.</summary>
        private static JObject Extend(JToken item, JObject extra)
        {
            JObject copy = (JObject)item.DeepClone();
            copy.Merge(extra);
            return copy;
        }

        private static JArray ParseArray(string json, string what)
        {
            try { return JArray.Parse(json); } catch (Exception) { throw new Fail(what + "格式错误"); }
        }

        private static JObject ParseObject(string json, string what)
        {
            try { return JObject.Parse(json); } catch (Exception) { throw new Fail(what + "格式错误"); }
        }
        #endregion

        #region user
        private JToken Login(Form f)
        {
            string phone = f.Str("phone").Trim();
            JObject user = Arr("users").Cast<JObject>().FirstOrDefault(u => (string)u["phone"] == phone);
            if (user == null) throw new Fail("该手机号没有注册");
            if ((string)user["password"] != f.Str("password")) throw new Fail("密码错误");
            string avatar = string.IsNullOrEmpty((string)user["avatar"]) ? "" : f.root + "base/user/avatar?userid=" + user["userid"];
            return new JObject { { "userid", (string)user["userid"] }, { "username", user["username"] }, { "phone", phone }, { "avatar", avatar } };
        }

        private JToken TestLogin(Form f)
        {
            JObject user = Teacher(f);
            string token = Guid.NewGuid().ToString("N");
            Arr("tokens").Add(new JObject { { "token", token }, { "userid", user["userid"] }, { "createtime", Now() } });
            return new JObject { { "token", token } };
        }

        private JToken CourseList(Form f)
        {
            JObject user = Teacher(f);
            return new JArray(Arr("courses").Where(c => (int)c["userid"] == (int)user["userid"]).Select(c => new JObject
            {
                { "courseid", c["courseid"] }, { "coursename", c["coursename"] },
                { "classlist", new JArray((c["classlist"] ?? new JArray()).Select(k => new JObject
                    {
                        { "classid", k["classid"] }, { "classname", k["classname"] }, { "classcode", k["classcode"] },
                        { "usercount", (k["students"] ?? new JArray()).Count() },
                        { "schedulelist", new JArray((k["schedulelist"] ?? new JArray()).Select(s => Extend(s, new JObject { { "courseid", c["courseid"] }, { "classid", k["classid"] } }))) },
                    })) },
                { "chapters", new JArray((c["chapters"] ?? new JArray()).OrderBy(h => (int)h["ranking"]).Select(h => Extend(h, new JObject { { "courseid", c["courseid"] } }))) },
            }));
        }

        private JToken SaveChapter(Form f)
        {
            JObject user = Teacher(f);
            JObject course = Course(f.Int("courseid"));
            if ((int)course["userid"] != (int)user["userid"]) throw new Fail("不是该老师的课程");
            string name = f.Str("chaptername").Trim();
            if (name == "") throw new Fail("章节名称不能为空");
            int chapterid = NextId(Arr("courses").SelectMany(c => c["chapters"] ?? new JArray()), "chapterid");
            if (!(course["chapters"] is JArray)) course["chapters"] = new JArray();
            ((JArray)course["chapters"]).Add(new JObject { { "chapterid", chapterid }, { "chaptername", name }, { "ranking", f.Int("ranking") } });
            return new JObject { { "chapterid", chapterid } };
        }
        #endregion

        #region lesson
        private JToken StartCourse(Form f)
        {
            JObject course = Course(f.Int("courseid"));
            JObject cls = ClassOfCourse(course, f.Int("classid"));
            int chapterid = f.Int("chapterid", 0);
            if (chapterid != 0 && !(course["chapters"] ?? new JArray()).Any(h => (int)h["chapterid"] == chapterid)) throw new Fail("该课程没有这个章节");
            JObject options = new JObject();
            foreach (KeyValuePair<string, string> field in f.fields) options[field.Key] = field.Value;
            int teachingid = NextId(Arr("lessons"), "teachingid");
            JObject lesson = new JObject
            {
                { "teachingid", teachingid }, { "courseid", course["courseid"] }, { "classid", cls["classid"] }, { "userid", course["userid"] },
                { "status", 1 }, { "starttime", Now() }, { "options", options }, { "questions", new JObject() }, { "released", new JObject() },
            };
            if (f.files.ContainsKey("cover"))
                lesson["cover"] = new JObject { { "filename", f.files["cover"].Key }, { "data", new JValue(f.files["cover"].Value) } };
            Arr("lessons").Add(lesson);
            return new JObject { { "teachingid", teachingid } };
        }

        private JToken CloseTeaching(Form f)
        {
            JObject lesson = Lesson(f, true);
            lesson["status"] = 2;
            lesson["endtime"] = Now();
            return null;
        }

        /// <summary>
        /// signtype lists the wanted statuses (1 not signed, 2 signed; "" = all); userinfo filters on
        /// name or student number; address 0 (the add-in's location box checked) returns where each
        /// student signed in, any other value leaves it empty.
        /// </summary>
        private JToken SignUserList(Form f)
        {
            JObject lesson = Lesson(f, false);
            JObject cls = LessonClass(lesson);
            string search = f.Opt("userinfo").Trim();
            HashSet<int> wanted = new HashSet<int>(f.Opt("signtype").Split(',').Where(s => s.Trim() != "").Select(s =>
            {
                int n;
                if (!int.TryParse(s.Trim(), out n)) throw new Fail("参数 signtype 格式错误");
                return n;
            }));
            bool showaddress = f.Int("address", 0) == 0;
            JArray list = new JArray();
            foreach (JObject s in cls["students"] ?? new JArray())
            {
                JObject sign = Arr("signins").Cast<JObject>().LastOrDefault(x => (int)x["classid"] == (int)cls["classid"] && (string)x["studentno"] == (string)s["studentno"]);
                int status = sign == null ? 1 : 2;
                if (wanted.Count > 0 && !wanted.Contains(status)) continue;
                if (search != "" && !((string)s["username"]).Contains(search) && !((string)s["studentno"]).Contains(search)) continue;
                list.Add(new JObject
                {
                    { "userid", (string)s["userid"] }, { "username", s["username"] }, { "studentno", s["studentno"] }, { "status", status },
                    { "signdate", sign == null ? "" : (string)sign["signdate"] }, { "address", sign == null || !showaddress ? "" : (string)sign["address"] },
                });
            }
            return list;
        }
        #endregion

        #region question
        private void Push(JObject lesson, string questionid, JObject question)
        {
            string id = (string)question["AddInQuestionId"];
            if (!string.IsNullOrEmpty(id) && id != questionid) throw new Fail("题目id不一致");
            lesson["questions"][questionid] = new JObject { { "sendtime", Now() }, { "question", question } };
        }

        private JToken SendQuestion(Form f)
        {
            JObject lesson = Lesson(f, true);
            string questionid = f.Str("questionid").Trim();
            if (questionid == "") throw new Fail("题目id不能为空");
            Push(lesson, questionid, ParseObject(f.Str("question"), "题目"));
            return null;
        }

        private JToken BatchSendQuestion(Form f)
        {
            JObject lesson = Lesson(f, true);
            JArray questions = ParseArray(f.Str("questions"), "题目列表");
            if (questions.Count == 0) throw new Fail("没有要推送的题目");
            foreach (JObject q in questions)
            {
                if (string.IsNullOrEmpty((string)q["AddInQuestionId"])) throw new Fail("题目缺少id");
            }
            foreach (JObject q in questions) Push(lesson, (string)q["AddInQuestionId"], q);
            return new JObject { { "count", questions.Count } };
        }

        private JToken BackQuestion(Form f)
        {
            JObject lesson = Lesson(f, true);
            string questionid = f.Str("questionid");
            if (!((JObject)lesson["questions"]).Remove(questionid)) throw new Fail("该题目没有推送过");
            ((JObject)lesson["released"]).Remove(questionid);
            return null;
        }

        private JToken SendAnalysis(Form f)
        {
            JObject lesson = Lesson(f, true);
            string questionid = f.Str("questionid");
            if (lesson["questions"][questionid] == null) throw new Fail("该题目还没有推送");
            lesson["released"][questionid] = Now();
            return null;
        }

        /// <summary>A value kept either as text or as JSON (an array of answers or options), as text.</summary>
        private static string Text(JToken t)
        {
            return t == null || t.Type == JTokenType.Null ? null : t is JContainer ? t.ToString(Formatting.None) : (string)t;
        }

        /// <summary>Option letters in an answer: "A", "A,C", ["A","C"] and "AC" all work.</summary>
        private static List<string> Letters(string answer)
        {
            return (answer ?? "").Where(char.IsLetter).Select(ch => char.ToUpperInvariant(ch).ToString()).Distinct().OrderBy(x => x).ToList();
        }

        /// <summary>Blanks of an answer: a JSON array of strings, or one plain string.</summary>
        private static List<string> Blanks(string answer)
        {
            string s = (answer ?? "").Trim();
            if (s.StartsWith("["))
            {
                try { return JArray.Parse(s).Select(x => ((string)x ?? "").Trim()).ToList(); } catch (Exception) { }
            }
            return s == "" ? new List<string>() : new List<string> { s };
        }

        /// <summary>
        /// Statistics of the lesson class's answers to one question: scorerate = right answers /
        /// students; types 1 and 2 get optiondata per option letter plus "未答"; every type gets
        /// series[0] with the distinct answers as xAxis and their counts and names in datas[0].
        /// </summary>
        private JToken AnswerInfo(Form f)
        {
            JObject lesson = Lesson(f, false);
            JObject cls = LessonClass(lesson);
            string questionid = f.Str("questionid");
            JObject question = (JObject)lesson["questions"][questionid]?["question"]
                ?? Arr("questions").Cast<JObject>().FirstOrDefault(q => (string)q["AddInQuestionId"] == questionid);
            int type = f.Int("questiontype", question == null ? 0 : (int)question["QuestionType"]);
            bool choice = type == 1 || type == 2;
            Func<string, List<string>> parts = choice ? (Func<string, List<string>>)Letters : Blanks;
            List<string> right = parts(question == null ? null : Text(question["RightAnswer"]));
            List<JObject> students = (cls["students"] ?? new JArray()).Cast<JObject>().ToList();
            int total = students.Count, rightcount = 0;
            Func<int, double> rate = n => total == 0 ? 0 : Math.Round((double)n / total, 2);
            List<string> unanswered = new List<string>();
            List<KeyValuePair<string, List<string>>> given = new List<KeyValuePair<string, List<string>>>();
            foreach (JObject s in students)
            {
                JObject a = Arr("answers").Cast<JObject>().LastOrDefault(x => (string)x["questionid"] == questionid && (int)x["classid"] == (int)cls["classid"] && (string)x["studentno"] == (string)s["studentno"]);
                List<string> p = parts(a == null ? null : Text(a["answer"]));
                if (p.Count == 0) { unanswered.Add((string)s["username"]); continue; }
                given.Add(new KeyValuePair<string, List<string>>((string)s["username"], p));
                if (right.Count > 0 && p.SequenceEqual(right)) rightcount++;
            }
            JArray optiondata = new JArray();
            if (choice)
            {
                List<string> letters = new List<string>();
                if (question != null && !string.IsNullOrEmpty(Text(question["Options"])))
                    letters.AddRange(ParseArray(Text(question["Options"]), "选项").Select(o => (string)o["optionindex"]));
                letters = letters.Concat(given.SelectMany(g => g.Value)).Distinct().OrderBy(x => x).ToList();
                foreach (string letter in letters)
                {
                    string names = string.Join(",", given.Where(g => g.Value.Contains(letter)).Select(g => g.Key));
                    int count = given.Count(g => g.Value.Contains(letter));
                    optiondata.Add(new JObject { { "answercontent", letter }, { "studentcount", count }, { "optionrate", rate(count) }, { "username", names }, { "datashow", names } });
                }
                if (unanswered.Count > 0)
                    optiondata.Add(new JObject { { "answercontent", "未答" }, { "studentcount", unanswered.Count }, { "optionrate", rate(unanswered.Count) }, { "username", string.Join(",", unanswered) }, { "datashow", string.Join(",", unanswered) } });
            }
            List<IGrouping<string, KeyValuePair<string, List<string>>>> groups = given.GroupBy(g => string.Join(choice ? "" : ",", g.Value)).ToList();
            JObject series = new JObject
            {
                { "xAxis", new JArray(groups.Select(g => g.Key)) }, { "yAxis", new JArray() },
                { "datas", new JArray(new JObject
                    {
                        { "seriesName", "答题人数" }, { "color", "" },
                        { "yData", new JArray(groups.Select(g => g.Count().ToString())) },
                        { "datashow", new JArray(groups.Select(g => string.Join(",", g.Select(x => x.Key)))) },
                    }) },
            };
            return new JObject { { "scorerate", rate(rightcount) }, { "optiondata", optiondata }, { "series", new JArray(series) } };
        }
        #endregion

        #region chat
        private JObject Chat(Form f)
        {
            JObject chat = Arr("chats").Cast<JObject>().FirstOrDefault(c => (int)c["chatid"] == f.Int("chatid"));
            if (chat == null) throw new Fail("提问不存在");
            return chat;
        }

        /// <summary>The lesson class's threads on one slide with one status (1 open, 2 handled).</summary>
        private JToken ChatList(Form f)
        {
            JObject lesson = Lesson(f, false);
            int slideid = f.Int("slideid"), status = f.Int("status");
            JArray list = new JArray();
            foreach (JObject c in Arr("chats").Cast<JObject>().Where(c => (int)c["classid"] == (int)lesson["classid"] && (int)c["slideid"] == slideid && (int)c["status"] == status))
            {
                JObject student = (LessonClass(lesson)["students"] ?? new JArray()).Cast<JObject>().FirstOrDefault(s => (string)s["studentno"] == (string)c["studentno"]);
                JArray details = new JArray((c["messages"] ?? new JArray()).Select(m =>
                {
                    JObject who = FindUser((string)m["userid"]);
                    return new JObject
                    {
                        { "userid", m["userid"] }, { "createtime", m["createtime"] }, { "chatcontent", m["chatcontent"] },
                        { "username", who?["username"] }, { "studentno", who?["studentno"] },
                        { "avatar", who == null || who["avatar"] == null ? "" : f.root + "base/user/avatar?userid=" + m["userid"] },
                    };
                }));
                JToken last = details.LastOrDefault();
                list.Add(new JObject
                {
                    { "chatid", c["chatid"] }, { "status", c["status"] }, { "slideindex", c["slideindex"] },
                    { "chatdate", last == null ? c["createtime"] : last["createtime"] }, { "lastchatcontent", last == null ? "" : last["chatcontent"] },
                    { "userid", student == null ? "" : (string)student["userid"] }, { "username", student?["username"] }, { "studentno", c["studentno"] },
                    { "chatdetails", details },
                });
            }
            return list;
        }

        private JToken DealChat(Form f)
        {
            Chat(f)["status"] = 2;
            return null;
        }

        /// <summary>Marks every open thread of the lesson's class handled (only this deck's, when a thread names its fileid).</summary>
        private JToken AllDealChat(Form f)
        {
            JObject lesson = Lesson(f, false);
            string fileid = f.Opt("fileid");
            int count = 0;
            foreach (JObject c in Arr("chats").Cast<JObject>().Where(c => (int)c["classid"] == (int)lesson["classid"] && (int)c["status"] == 1))
            {
                if (fileid != "" && c["fileid"] != null && (string)c["fileid"] != fileid) continue;
                c["status"] = 2;
                count++;
            }
            return new JObject { { "count", count } };
        }

        private JToken ReplyChat(Form f)
        {
            JObject chat = Chat(f);
            JObject lesson = Lesson(f, false);
            if ((int)chat["classid"] != (int)lesson["classid"]) throw new Fail("该提问不属于本次授课的班级");
            JObject user = Teacher(f);
            string content = f.Str("chatcontent");
            if (content.Trim() == "") throw new Fail("回复内容不能为空");
            if (!(chat["messages"] is JArray)) chat["messages"] = new JArray();
            ((JArray)chat["messages"]).Add(new JObject { { "userid", user["userid"] }, { "createtime", Now() }, { "chatcontent", content } });
            return null;
        }
        #endregion

        #region test
        private JToken SourceAreas(Form f)
        {
            JObject user = Teacher(f);
            return new JArray(Arr("areas").Where(a => (int)a["userid"] == (int)user["userid"]).Select(a => new JObject { { "areaid", a["areaid"] }, { "areaname", a["areaname"] } }));
        }

        private JToken SaveTestSource(Form f)
        {
            JObject user = Teacher(f);
            int areaid = f.Int("areaid");
            if (!Arr("areas").Any(a => (int)a["areaid"] == areaid && (int)a["userid"] == (int)user["userid"])) throw new Fail("素材区不存在");
            int timelimit = f.Int("timelimit");
            if (timelimit <= 0) throw new Fail("建议时长必须是正整数");
            JArray questions = ParseArray(f.Str("questions"), "题目列表");
            if (questions.Count == 0) throw new Fail("没有小题无法转化测验");
            int sourceid = NextId(Arr("sources"), "sourceid");
            Arr("sources").Add(new JObject
            {
                { "sourceid", sourceid }, { "userid", user["userid"] }, { "areaid", areaid }, { "testname", f.Opt("testname") },
                { "timelimit", timelimit }, { "questions", questions }, { "createtime", Now() },
            });
            return new JObject { { "sourceid", sourceid } };
        }

        private JToken StartTest(Form f)
        {
            JObject course = Course(f.Int("courseid"));
            ClassOfCourse(course, f.Int("classid"));
            JObject test = new JObject();
            foreach (KeyValuePair<string, string> field in f.fields) test[field.Key] = field.Value;
            int testid = NextId(Arr("tests"), "testid");
            test["testid"] = testid;
            test["userid"] = course["userid"];
            test["createtime"] = Now();
            test["questions"] = new JArray();
            Arr("tests").Add(test);
            return new JObject { { "testid", testid } };
        }

        private JToken SendTestQuestion(Form f)
        {
            JObject test = Arr("tests").Cast<JObject>().FirstOrDefault(t => (int)t["testid"] == f.Int("testid"));
            if (test == null) throw new Fail("测验不存在");
            int index = f.Int("index"), total = f.Int("total");
            if (index < 0 || index >= total) throw new Fail("题目序号超出范围");
            JObject question = ParseObject(f.Str("question"), "题目");
            int questionid = NextId(Arr("tests").SelectMany(t => t["questions"] ?? new JArray()), "questionid");
            ((JArray)test["questions"]).Add(new JObject { { "questionid", questionid }, { "index", index }, { "total", total }, { "question", question } });
            return new JObject { { "questionid", questionid } };
        }
        #endregion
    }
}
