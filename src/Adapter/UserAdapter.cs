/*
 * Sends the login, token and course-list requests through TeachingAdapter.post, so they share its
 * islocal URL choice, error handling, logging and single callback.
 */
using AlroNex.Constant;
using AlroNex.Entity;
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
        public static void doLogin(string tel, string password, UserLoginDelegate callback)
        {
            // The data object is deserialized into a User.
            TeachingAdapter.post(Globals.ThisAddIn.islocal ? ApiConstant.LOGIN_API_LOCAL : ApiConstant.LOGIN_API,
                () => new Dictionary<string, string> { { "phone", tel }, { "password", password } }, d => d.ToObject<User>(), (result, user, error) => callback(result, user, error));
        }

        /// <summary>
        /// 获取打开管理网页用的token
        /// </summary>
        public static void doTestLogin(string userid, TestUserLoginDelegate callback)
        {
            // The user id is sent as given text; the token is read from data.token.
            TeachingAdapter.post(Globals.ThisAddIn.islocal ? ApiConstant.TEST_LOGIN_API_LOCAL : ApiConstant.TEST_LOGIN_API,
                () => new Dictionary<string, string> { { "userid", userid } }, d => (string)d["token"], (result, token, error) => callback(result, token, error));
        }

        /// <summary>
        /// 获取老师的课程列表（含班级、课表和章节）
        /// </summary>
        public static void GetCourseList(int userid, CourseListDelegate callback)
        {
            // The data array is deserialized into Course objects.
            TeachingAdapter.post(Globals.ThisAddIn.islocal ? ApiConstant.COURSELIST_API_LOCAL : ApiConstant.COURSELIST_API,
                () => new Dictionary<string, string> { { "userid", userid.ToString() } }, d => d.ToObject<List<Course>>(), (result, courselist, error) => callback(result, courselist, error));
        }
    }
}
