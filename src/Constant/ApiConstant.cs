/*
 * Holds the server endpoint URLs, site links and text separators used across the add-in as public
 * static strings, in two parallel sets: one built on a local prefix and one on an online prefix.
 * Each endpoint is built by appending a relative path to its prefix once, when the class is first
 * initialised, so reassigning a prefix field later does not change endpoints already built from
 * it. When the ALRONEX_SERVER environment variable is set, it replaces the base of both prefixes,
 * so the two sets become identical. The separator constants are single uncommon characters, or ###
 * for fill-in-the-blank answers, used to split joined image and answer lists.
 */
namespace AlroNex.Constant
{
    /// <summary>
    /// Static field initialisers run in textual order, so each prefix must stay declared above the
    /// endpoints that read it; moved below them, it would still be null when read and each endpoint
    /// would hold only its relative path, such as user/login.
    /// </summary>
    public static class ApiConstant
    {
        /// <summary>
        /// 本地接口前缀
        /// </summary>
        public static string API_HEADER_LOCAL = (System.Environment.GetEnvironmentVariable("ALRONEX_SERVER") ?? "http://192.168.0.202:88/") + "pptapi/";
        /// <summary>
        /// The environment value is used as given, so it must end with a slash, since pptapi/ and
        /// base/user/avatar are appended with no separator. The avatar link ends in an open query,
        /// so the caller appends the user id directly.
        /// </summary>
        public static string AVATAR_API_LOCAL = (System.Environment.GetEnvironmentVariable("ALRONEX_SERVER") ?? "http://192.168.0.202:88/") + "base/user/avatar?userid=";

        /// <summary>
        /// 线上接口地址
        /// </summary>
        public static string API_HEADER = (System.Environment.GetEnvironmentVariable("ALRONEX_SERVER") ?? "http://edu.portal.example/") + "pptapi/";
        /// <summary>
        /// The ?? operator falls back to the built-in host only when the variable is unset (null).
        /// Endpoints without the _LOCAL suffix are built on this online prefix.
        /// </summary>
        public static string AVATAR_API = (System.Environment.GetEnvironmentVariable("ALRONEX_SERVER") ?? "http://edu.portal.example/") + "base/user/avatar?userid=";

        /// <summary>
        /// 链接官网
        /// </summary>
        public static string WEB_URL = "http://edu.portal.example/manage/";
        /// <summary>
        /// WEB_URL and LOCAL_URL do not read ALRONEX_SERVER. TestAlert uses LOCAL_URL when
        /// Globals.ThisAddIn.islocal is true and WEB_URL otherwise, then appends a hash route
        /// carrying userid and token.
        /// </summary>
        public static string LOCAL_URL = "http://edu.portal.example/";

        public static string VERSION = "2.0.6";//版本号

        //登录接口
        public static string LOGIN_API = API_HEADER + "user/login";

        //测验登录接口
        public static string TEST_LOGIN_API = API_HEADER + "user/testlogin";

        //课程接口
        public static string COURSELIST_API = API_HEADER + "user/getUserCourseList";

        //上课接口
        public static string STARTTEACHING_API = API_HEADER + "teaching/startcourse";

        //下课接口
        public static string CLOSETEACHING_API = API_HEADER + "teaching/closeteaching";

        //PPT发送接口
        public static string SENDPPT_API = API_HEADER + "teaching/sendppt";

        //学生发送ppt图片接口
        public static string UPDATESLIDEIMAGE_API = API_HEADER + "teaching/updatepptimage";

        //计时器接口
        public static string TIMER_API = API_HEADER + "teaching/timermessage";

        //签到名单接口
        public static string SIGNLIST_API = API_HEADER + "teaching/signuserlist";

        //发送题目接口
        public static string SENDQUESTION_API = API_HEADER + "question/sendquestion";

        //题目返回接口
        public static string BACKQUESTION_API = API_HEADER + "question/backquestion";

        //批量发送题目接口
        public static string BATCHSENDQUESTION_API = API_HEADER + "question/batchsendquestion";

        //题目解析接口
        public static string SENDANSWER_API = API_HEADER + "question/sendanalysis";

        //学生聊天列表接口
        public static string GETSTUDENTCHATLIST_API = API_HEADER + "chat/chatlist";

        //当前对话接口
        public static string GETTALKLIST_API = API_HEADER + "chat/timerchatdetail";

        //一键已处理接口
        public static string ALLDEALCHAT_API = API_HEADER + "chat/alldealchat";

        //已处理聊天接口
        public static string DEALCHAT_API = API_HEADER + "chat/dealchat";

        //聊天回复接口
        public static string REPLYCHAT_API = API_HEADER + "chat/replychat";

        //批改名单接口
        public static string GETQUESTIONANSWERDATALIST_API = API_HEADER + "question/questionanswerinfo";

        //测验获取图片接口
        public static string GETTESTSOURCEAREALIST_API = API_HEADER + "test/getsourcearea";

        //测验保存图片接口
        public static string SAVETESTSOURCE_API = API_HEADER + "test/savetestsource";

        //版本检测接口
        public static string CHECKVERSION_API = API_HEADER + "teaching/versoncheck";

        //更新接口
        public static string DOLOAD_URL = API_HEADER + "teachingfile/downloadnewaddin";

        //测验开始接口
        public static string START_TEST_API = API_HEADER + "test/starttest";

        //测验发题接口
        public static string SEND_TEST_QUESTION_API = API_HEADER + "test/sendtestquestion";

        //同步章节
        public static string SAVE_CHAPTER_API = API_HEADER + "user/saveCourseChapter";

        //图片分隔符
        public static string IMAGE_STRING_SPLIT = "嫑";

        //答案分隔符
        public static string RIGHT_ANSWER_STRING_SPLIT = "嘦";


        //填空题答案转换符
        public static string RIGHT_ANSWER_STRING_SPLIT_BLANK = "###";

        /// <summary>
        /// 本地
        /// </summary>
        //登录接口
        public static string LOGIN_API_LOCAL = API_HEADER_LOCAL + "user/login";

        //测验登录接口
        public static string TEST_LOGIN_API_LOCAL = API_HEADER_LOCAL + "user/testlogin";

        //课程接口
        public static string COURSELIST_API_LOCAL = API_HEADER_LOCAL + "user/getUserCourseList";


        //上课接口
        public static string STARTTEACHING_API_LOCAL = API_HEADER_LOCAL + "teaching/startcourse";

        //PPT发送接口
        public static string SENDPPT_API_LOCAL = API_HEADER_LOCAL + "teaching/sendppt";

        //学生发送ppt图片接口
        public static string UPDATESLIDEIMAGE_API_LOCAL = API_HEADER_LOCAL + "teaching/updatepptimage";

        //计时器接口
        public static string TIMER_API_LOCAL = API_HEADER_LOCAL + "teaching/timermessage";

        //签到名单接口
        public static string SIGNLIST_API_LOCAL = API_HEADER_LOCAL + "teaching/signuserlist";

        //发送题目接口
        public static string SENDQUESTION_API_LOCAL = API_HEADER_LOCAL + "question/sendquestion";

        //题目返回接口
        public static string BACKQUESTION_API_LOCAL = API_HEADER_LOCAL + "question/backquestion";

        //批量发送题目接口
        public static string BATCHSENDQUESTION_API_LOCAL = API_HEADER_LOCAL + "question/batchsendquestion";

        //题目解析接口
        public static string SENDANSWER_API_LOCAL = API_HEADER_LOCAL + "question/sendanalysis";

        //学生聊天列表接口
        public static string GETSTUDENTCHATLIST_API_LOCAL = API_HEADER_LOCAL + "chat/chatlist";

        //当前对话接口
        public static string GETTALKLIST_API_LOCAL = API_HEADER_LOCAL + "chat/timerchatdetail";

        //一键已处理接口
        public static string ALLDEALCHAT_API_LOCAL = API_HEADER_LOCAL + "chat/alldealchat";

        //已处理聊天接口
        public static string DEALCHAT_API_LOCAL = API_HEADER_LOCAL + "chat/dealchat";

        //聊天回复接口
        public static string REPLYCHAT_API_LOCAL = API_HEADER_LOCAL + "chat/replychat";

        //批改名单接口
        public static string GETQUESTIONANSWERDATALIST_API_LOCAL = API_HEADER_LOCAL + "question/questionanswerinfo";

        //测验获取图片接口
        public static string GETTESTSOURCEAREALIST_API_LOCAL = API_HEADER_LOCAL + "test/getsourcearea";

        //测验保存图片接口
        public static string SAVETESTSOURCE_API_LOCAL = API_HEADER_LOCAL + "test/savetestsource";

        //下课接口
        public static string CLOSETEACHING_API_LOCAL = API_HEADER_LOCAL + "teaching/closeteaching";

        //版本检测接口
        public static string CHECKVERSION_API_LOCAL = API_HEADER_LOCAL + "teaching/versoncheck";

        //更新接口
        public static string DOLOAD_URL_LOCAL = API_HEADER_LOCAL + "teachingfile/downloadnewaddin";

        //测验开始接口
        public static string START_TEST_API_LOCAL = API_HEADER_LOCAL + "test/starttest";

        //测验发题接口
        public static string SEND_TEST_QUESTION_API_LOCAL = API_HEADER_LOCAL + "test/sendtestquestion";

        //章节同步
        public static string SAVE_CHAPTER_API_LOCAL = API_HEADER_LOCAL + "user/saveCourseChapter";
    }
}
