using AlroNex.Constant;
using AlroNex.Entity;
using System;
using System.Collections.Generic;

namespace AlroNex.Adapter
{
    /// <summary>
    /// 用户接口：登录、测验登录、课程列表。回调总会被调用，且在调用者的线程上执行
    /// </summary>
    internal static class UserAdapter
    {
        public delegate void UserLoginDelegate(bool result, User user, string error);
        public delegate void TestUserLoginDelegate(bool result, string token, string error);
        public delegate void CourseListDelegate(bool result, List<Course> courselist, string error);

        /// <summary>
        /// 手机号密码登录，返回用户id、用户名和头像地址
        /// </summary>
        public static async void doLogin(string tel, string password, UserLoginDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string> { { "phone", tel }, { "password", password } };
                User user = await TeachingAdapter.postdata(Globals.ThisAddIn.islocal ? ApiConstant.LOGIN_API_LOCAL : ApiConstant.LOGIN_API, dict, d =>
                {
                    User u = d.ToObject<User>();
                    if (u == null || string.IsNullOrEmpty(u.userid)) throw new Exception("没有用户信息");
                    return u;
                });
                called = true;
                callback(true, user, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "UserAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, null, e.Message);
            }
        }

        /// <summary>
        /// 获取打开管理网页用的token
        /// </summary>
        public static async void doTestLogin(string userid, TestUserLoginDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string> { { "userid", userid } };
                string token = await TeachingAdapter.postdata(Globals.ThisAddIn.islocal ? ApiConstant.TEST_LOGIN_API_LOCAL : ApiConstant.TEST_LOGIN_API, dict, d => (string)d["token"]);
                called = true;
                callback(true, token, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "UserAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, null, e.Message);
            }
        }

        /// <summary>
        /// 获取老师的课程列表（含班级、课表和章节，章节列表不为null）
        /// </summary>
        public static async void GetCourseList(int userid, CourseListDelegate callback)
        {
            bool called = false;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string> { { "userid", userid.ToString() } };
                List<Course> courselist = await TeachingAdapter.postdata(Globals.ThisAddIn.islocal ? ApiConstant.COURSELIST_API_LOCAL : ApiConstant.COURSELIST_API, dict, d =>
                {
                    List<Course> list = d.ToObject<List<Course>>();
                    foreach (Course course in list)
                    {
                        if (course.chapters == null) course.chapters = new List<Chapter>();
                        if (course.classlist == null) course.classlist = new List<ClassEntity>();
                        foreach (ClassEntity item in course.classlist)
                        {
                            if (item.schedulelist == null) item.schedulelist = new List<ScheduleDetail>();
                        }
                    }
                    return list;
                });
                called = true;
                callback(true, courselist, "");
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "UserAdapter.cs", e.Message, e.StackTrace);
                if (!called) callback(false, null, e.Message);
            }
        }
    }
}
