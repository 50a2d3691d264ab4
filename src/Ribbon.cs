/*
 * Supplies the Office ribbon for a presentation add-in: it returns the ribbon markup from an
 * embedded resource and answers the ribbon's callbacks for images, labels, visibility and button
 * clicks. All state lives in Globals.ThisAddIn. A userid of zero means nobody is logged in, and a
 * non-zero teachingid means a lesson is running. GetImage, GetLabel and GetVisible read these
 * values. Click handlers change them and then invalidate controls, so the ribbon asks for the
 * values again. Ribbon_Load must run before any handler that invalidates controls, because it
 * stores the IRibbonUI they use. Most handlers first require the active presentation to be a .pptx
 * file, then a login, and only then open a window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Newtonsoft.Json.Linq;
using AlroNex.Adapter;
using AlroNex.Data;
using AlroNex.Windows;
using AlroNex.Windows.Alert;
using AlroNex.Windows.Prepare;
using AlroNex.Windows.Teaching;


namespace AlroNex
{
    /// <summary>
    /// Office reaches the ribbon object and its named callbacks through COM, so the class has to be
    /// visible to COM.
    /// </summary>
    [ComVisible(true)]
    public class Ribbon : Microsoft.Office.Core.IRibbonExtensibility
    {
        /// <summary>
        /// Null until Ribbon_Load stores the ribbon interface; login_Click and closeButton_Click
        /// use it to make Office call GetImage, GetLabel and GetVisible again.
        /// </summary>
        public Microsoft.Office.Core.IRibbonUI ribbon;
        #region 构造函数




        public Ribbon()
        {
        }

        #endregion



        #region IRibbonExtensibility Members

        /// <summary>
        /// Returns the same markup for every ribbonID, or null when no embedded resource matches
        /// the name.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
             return GetResourceText("AlroNex.Ribbon.xml");
        }

        #endregion

        #region Ribbon Callbacks
        /// <summary>
        /// 保存Ribbon界面对象
        /// </summary>
        /// <param name="ribbonUI"></param>
        public void Ribbon_Load(Microsoft.Office.Core.IRibbonUI ribbonUI)
        {
            // Kept so that later state changes can refresh the ribbon through InvalidateControl
            // and Invalidate.
            ribbon = ribbonUI;
        }



        /// <summary>
        /// 设置按钮大图片
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public Bitmap GetImage(Microsoft.Office.Core.IRibbonControl control)
        {
            // Picks a bitmap by comparing the control Id with case-sensitive string equality; any
            // Id not listed here falls through to Resource.hhh.
            if (control.Id.Equals("loginButton"))
            {
                // Only the login state affects this image, not teachingid, and the ribbon asks for
                // it again only after the control is invalidated, as logout does.
                if (Globals.ThisAddIn.userid == 0)
                {
                    return Resource.notloginheader_new;
                }
                else
                    return Resource.header;
            }
            else if (control.Id.Equals("startButton"))
            {
                return Resource.startteaching;
            }
            else if (control.Id.Equals("wendaButton"))
            {
                return Resource.simplequestion;
            }
            else if (control.Id.Equals("liejuButton"))
            {
                return Resource.simplequestion;
            }
            else if (control.Id.Equals("blankButton"))
            {
                return Resource.blankquestion;
            }
            else if (control.Id.Equals("selectButton"))
            {
                return Resource.selectquestion;
            }
            else if (control.Id.Equals("mSelectButton"))
            {
                return Resource.mselectquestion;
            }
            else if (control.Id.Equals("testButton"))
            {
                return Resource.test;
            }
            else if (control.Id.Equals("testStartButton"))
            {
                return Resource.test;
                
            }
            else if (control.Id.Equals("webButton"))
            {
                return Resource.test;
            }
            else if (control.Id.Equals("continueButton"))
            {
                return Resource.startteaching;
            }
            else if (control.Id.Equals("closeButton"))
            {
                return Resource.closeteaching;
            }
            else if (control.Id.Equals("aboutButton"))
            {
                return Resource.about;
            }
            return Resource.hhh;
        }

        /// <summary>
        /// Each label is wrapped in newlines; an Id that is not listed returns null.
        /// </summary>
        public string GetLabel(Microsoft.Office.Core.IRibbonControl control)
        {
            // For the login button, a running lesson wins over the login state. For example,
            // userid 5 with teachingid 0 gives the user name followed by the logout text, while
            // any non-zero teachingid gives the course-information label whatever userid holds.
            if (control.Id.Equals("loginButton"))
            {
                if (Globals.ThisAddIn.teachingid != 0)
                {
                    return "\n课程信息\n";
                }
                else if (Globals.ThisAddIn.userid == 0)
                {
                    return "\n登录\n";
                }
                else
                    return Globals.ThisAddIn.username+"\n退出登录\n";
            }
            else if (control.Id.Equals("startButton"))
            {
                return "\n开始教学\n";
            }
            else if (control.Id.Equals("wendaButton"))
            {
                return "\n问答题\n";
            }
            else if (control.Id.Equals("liejuButton"))
            {
                return "\n列举题\n";
            }
            else if (control.Id.Equals("blankButton"))
            {
                return "\n填空题\n";
            }
            else if (control.Id.Equals("selectButton"))
            {
                return "\n单选题\n";
            }
            else if (control.Id.Equals("mSelectButton"))
            {
                return "\n多选题\n";
            }
            else if (control.Id.Equals("testButton"))
            {
                return "\n转化测验\n";
            }
            else if (control.Id.Equals("continueButton"))
            {
                return "\n继续播放\n";
            }
            else if (control.Id.Equals("closeButton"))
            {
                return "\n结束授课\n";
            }
            else if (control.Id.Equals("aboutButton"))
            {
                return "\n关于\n";
            }
            else if (control.Id.Equals("testStartButton"))
            {
                return "\n开始测验\n";
            }
            else if (control.Id.Equals("webButton"))
            {
                return "\n管理后台\n";
            }
            return null;
        }

        /// <summary>
        /// 管理后台按钮回调事件
        /// </summary>
        /// <param name="control"></param>
        public void webButton_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            // Checks run in a fixed order: the file type, then the login, then the token request.
            if (!ISPPTX())
            {
                MessageWindow alert = new MessageWindow(2, "请使用PPTX文件");
                alert.Show();
                return;
            }
            if (Globals.ThisAddIn.userid == 0)
            {
                // The number passed to showLoginCtrl differs for each button that can ask for a
                // login: 1 login, 2 start teaching, 3 conversion test, 4 management site, 5 start
                // test.
                showLoginCtrl(4);
                return;
            }
            // The request runs with a callback that receives a success flag, a token and an error
            // text; nothing is shown when the flag is false.
            UserAdapter.doTestLogin(Globals.ThisAddIn.userid.ToString(), (result, token, error) =>
            {
                if (result)
                {
                    // Starting a process with a web address opens it in the default browser,
                    // carrying the user id and the fresh token as query parameters.
                    System.Diagnostics.Process.Start("http://edu.example/manage/#/nav/myClass?userid=" + Globals.ThisAddIn.userid + "&token="+token);
                }
                else
                {
                    
                }
            });
        }

        /// <summary>
        /// 测试开始按钮
        /// </summary>
        /// <param name="control"></param>
        public void testStartButton_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            // Same file-type and login checks as the other server-backed buttons, then the
            // start-test window opens.
            if (!ISPPTX())
            {
                MessageWindow alert = new MessageWindow(2, "请使用PPTX文件");
                alert.Show();
                return;
            }
            if (Globals.ThisAddIn.userid == 0)
            {
                showLoginCtrl(5);
                return;
            }

            StartTestWindow win = new StartTestWindow();
            win.Show();
        }

        /// <summary>
        /// 关于我们窗体
        /// </summary>
        /// <param name="control"></param>
        public void aboutButton_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            // The about window needs only a .pptx presentation; it works without a login.
            if (!ISPPTX())
            {
                MessageWindow alert = new MessageWindow(2, "请使用PPTX文件");
                alert.Show();
                return;
            }
            AboutWindow win = new AboutWindow();
            win.Show();
        }


        /// <summary>
        /// With a lesson running, only the continue and close buttons are visible. Every other Id
        /// the ribbon asks about, start included, is visible only when teachingid is zero. For
        /// example, teachingid 7 gives startButton false, continueButton true, closeButton true and
        /// blankButton false.
        /// </summary>
        public bool GetVisible(Microsoft.Office.Core.IRibbonControl control)
        {
            bool isStart = false;
            if (Globals.ThisAddIn.teachingid != 0)
            {
                isStart = true;
            }
            if (control.Id.Equals("startButton"))
            {
                return !isStart;
            }
            else if (control.Id.Equals("continueButton"))
            {
                return isStart;
            }
            else if (control.Id.Equals("closeButton"))
            {
                return isStart;
            }
            return !isStart;
        }


        /// <summary>
        /// Looks through the assembly's manifest resource names and matches them ignoring case. It
        /// reads the whole text of the first match and returns null when nothing matches.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// 添加填空题
        /// </summary>
        /// <param name="control"></param>
        public void blankButton_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            // Question editors need a .pptx presentation but no login.
            if (!ISPPTX())
            {
                MessageWindow alert = new MessageWindow(2, "请使用PPTX文件");
                alert.Show();
                return;
            }
            // Questions cannot be edited while a lesson runs, so the editor stays closed until the
            // lesson is ended with closeButton_Click.
            if (Globals.ThisAddIn.teachingid != 0)
            {
                MessageWindow alert = new MessageWindow(3, "授课正在进行中，请结束授课后再编辑题目");
                alert.Show();
                return;
            }
            BlankQuestionWindow bank = new BlankQuestionWindow();
            bank.Show();
        }

        /// <summary>
        /// 添加问答题
        /// </summary>
        /// <param name="control"></param>
        public void wendaButton_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            // Same two checks as the fill-in-the-blank editor, then the question-and-answer editor
            // opens.
            if (!ISPPTX())
            {
                MessageWindow alert = new MessageWindow(2, "请使用PPTX文件");
                alert.Show();
                return;
            }
            if (Globals.ThisAddIn.teachingid != 0)
            {
                MessageWindow alert = new MessageWindow(3, "授课正在进行中，请结束授课后再编辑题目");
                alert.Show();
                return;
            }
            SimpleQuestionWindow bank = new SimpleQuestionWindow();
            bank.Show();
        }

        /// <summary>
        /// 添加列举题
        /// </summary>
        /// <param name="control"></param>
        public void liejuButton_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            // Same two checks, then the listing-question editor opens.
            if (!ISPPTX())
            {
                MessageWindow alert = new MessageWindow(2, "请使用PPTX文件");
                alert.Show();
                return;
            }
            if (Globals.ThisAddIn.teachingid != 0)
            {
                MessageWindow alert = new MessageWindow(3, "授课正在进行中，请结束授课后再编辑题目");
                alert.Show();
                return;
            }
            LiejuQuestionWindow bank = new LiejuQuestionWindow();
            bank.Show();
        }

        /// <summary>
        /// 创建单选题事件
        /// </summary>
        /// <param name="control"></param>
        public void selectButton_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            // Same two checks, then the single-choice editor opens.
            if (!ISPPTX())
            {
                MessageWindow alert = new MessageWindow(2, "请使用PPTX文件");
                alert.Show();
                return;
            }
            if (Globals.ThisAddIn.teachingid != 0)
            {
                MessageWindow alert = new MessageWindow(3, "授课正在进行中，请结束授课后再编辑题目");
                alert.Show();
                return;
            }
            SelectQuestionWindow bank = new SelectQuestionWindow();
            bank.Show();
        }

        /// <summary>
        /// 创建多选题事件
        /// </summary>
        /// <param name="control"></param>
        public void mSelectButton_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            // Same two checks, then the multiple-choice editor opens.
            if (!ISPPTX())
            {
                MessageWindow alert = new MessageWindow(2, "请使用PPTX文件");
                alert.Show();
                return;
            }
            if (Globals.ThisAddIn.teachingid != 0)
            {
                MessageWindow alert = new MessageWindow(3, "授课正在进行中，请结束授课后再编辑题目");
                alert.Show();
                return;
            }
            MSelectQuestionWindow bank = new MSelectQuestionWindow();
            bank.Show();
        }

        /// <summary>
        /// 登录事件消息
        /// </summary>
        /// <param name="control"></param>
        public void login_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            // During a lesson the button shows the class information, matching its
            // course-information label from GetLabel; this is checked even before the file type.
            if (Globals.ThisAddIn.teachingid != 0)
            {
                ClassMessageWindow classMsg = new ClassMessageWindow();
                classMsg.Show();
                return;
            }
            if (!ISPPTX())
            {
                MessageWindow alert = new MessageWindow(2, "请使用PPTX文件");
                alert.Show();
                return;
            }
            if (Globals.ThisAddIn.userid == 0)
            {

                // Not logged in, so a login window opens unless one is already open.
                showLoginCtrl(1);
                return;
            }
            else
            {
                if (Globals.ThisAddIn.teachingid != 0)
                {
                    MessageWindow alert = new MessageWindow(3, "未结束授课无法退出！");
                    alert.Show();
                    return;
                }
                // The logout confirmation is modal, and its callback receives true only when the
                // user confirms.
                AlertWindow alert1 = new AlertWindow(2, "确定退出登录吗？", delegate (bool result)
                {
                    //确定按钮回调事件
                    if (result)
                    {
                        // Logging out also zeroes the lesson, class and course ids, so no lesson
                        // state outlives the user.
                        Globals.ThisAddIn.userid = 0;
                        Globals.ThisAddIn.teachingid = 0;
                        Globals.ThisAddIn.classid = 0;
                        Globals.ThisAddIn.courseid = 0;
                        // Only the login button is refreshed, so it goes back to the not-logged-in
                        // image and the login label.
                        ribbon.InvalidateControl("loginButton");
                    }
                });
                alert1.ShowDialog();
            }

        }

        /// <summary>
        /// 开始教学按钮事件
        /// </summary>
        /// <param name="control"></param>
        public void startButton_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            // Starting a lesson needs a .pptx presentation and a login, with 2 as the login
            // source.
            if (!ISPPTX())
            {
                MessageWindow alert = new MessageWindow(2, "请使用PPTX文件");
                alert.Show();
                return;
            }
            if (Globals.ThisAddIn.userid == 0)
            {
                showLoginCtrl(2);
                return;
            }
            StartTeachingWindow start = new StartTeachingWindow();
            start.Show();
        }

        public void continueButton_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            if (!ISPPTX())
            {
                MessageWindow alert = new MessageWindow(2, "请使用PPTX文件");
                alert.Show();
                return;
            }
            // Resuming needs only the file type; the add-in's ContinueView does the rest.
            Globals.ThisAddIn.ContinueView();
        }

        public void closeButton_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            if (!ISPPTX())
            {
                MessageWindow alert = new MessageWindow(2, "请使用PPTX文件");
                alert.Show();
                return;
            }
            // The close runs only inside the confirmation callback, and the dialog is modal, so
            // the handler waits for the answer.
            AlertWindow alert1 = new AlertWindow(2, "确认关闭并结束当前授课吗？", delegate (bool result)
            {
                //确定按钮回调事件
                if (result)
                {
                    // The local lesson state, lesson time included, is cleared only when the server
                    // confirms the close. If the call fails, the error is shown and teachingid stays
                    // non-zero, so the continue and close buttons stay visible and the teacher can
                    // try again.
                    TeachingAdapter.CloseTeaching(Globals.ThisAddIn.teachingid, (res, error) =>
                    {
                        if (res)//如果关闭失败授权将不会被撤销
                        {
                            // Zeroing teachingid is what flips GetVisible and GetLabel. The
                            // invalidations below make the ribbon call them again, which brings
                            // back the start button, the login label and every button hidden during
                            // the lesson, and hides continue and close.
                            Globals.ThisAddIn.teachingtime = "";
                            Globals.ThisAddIn.teachingid = 0;
                            Globals.ThisAddIn.courseid = 0;
                            Globals.ThisAddIn.classid = 0;
                            ribbon.InvalidateControl("loginButton");
                            ribbon.InvalidateControl("startButton");
                            ribbon.InvalidateControl("continueButton");
                            ribbon.InvalidateControl("closeButton");
                            ribbon.Invalidate();
                            // The collections the lesson used to track sent questions, answers and
                            // files are emptied, so a new lesson starts with none of them.
                            Globals.ThisAddIn.SendAnswerSet.Clear();
                            Globals.ThisAddIn.SendQuestionSet.Clear();
                            Globals.ThisAddIn.SendQuestionList.Clear();
                            Globals.ThisAddIn.teachingfiles.Clear();
                            // The teaching window is closed and its reference set to null, so no
                            // later code reaches a closed window.
                            if (Globals.ThisAddIn.teachingwindow != null) {
                                Globals.ThisAddIn.teachingwindow.Close();
                                Globals.ThisAddIn.teachingwindow = null;
                            }
                        }
                        else
                        {
                            // On failure the server's error text is shown, and the lesson state
                            // stays as it was.
                            MessageWindow alert2 = new MessageWindow(3, error);
                            alert2.Show();
                        }
                    });
                }
            });
            alert1.ShowDialog();
        }

        private void showLoginCtrl(int from)
        {
            // The shared ishaveloginwindow flag stops a second login window from opening. This
            // method only sets it to true, so a new login window can open here only after it is
            // set back to false.
            if (!Globals.ThisAddIn.ishaveloginwindow)
            {
                LoginWindow win = new LoginWindow(from);
                win.Show();
                Globals.ThisAddIn.ishaveloginwindow = true;              
            }
            else {
                MessageWindow alert2 = new MessageWindow(2, "不要重复点击登录！");
                alert2.Show();
            }
        }

        /// <summary>
        /// 转化测试按钮回调事件
        /// </summary>
        /// <param name="control"></param>
        public void testButton_Click(Microsoft.Office.Core.IRibbonControl control)
        {

            // Same file-type and login checks, with 3 as the login source, then the
            // conversion-test window opens.
            if (!ISPPTX())
            {
                MessageWindow alert = new MessageWindow(2, "请使用PPTX文件");
                alert.Show();
                return;
            }
            if (Globals.ThisAddIn.userid == 0)
            {
                showLoginCtrl(3);
                return;
            }
            TestWindow test = new TestWindow();
            test.Show();
        }



        /// <summary>
        /// 删除所有题目
        /// </summary>
        /// <param name="control"></param>
        public void testSingleButton_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            // Deletes every question at once. There is no file-type check, no lesson check and no
            // confirmation here.
            XmlQuestion.DeleteAllQuestion();
        }

        /// <summary>
        /// 将题目数据写入日志文件
        /// </summary>
        /// <param name="control"></param>
        public void showQuestionButton_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            // Gathers all questions in the presentation and turns the list into a JSON array.
            List<XmlQuestion.TeachingQuestion> questionList = XmlQuestion.GetPptAllQuestions();
            JArray jarr = JArray.FromObject(questionList);
            try
            {
                // FileMode.Create overwrites any earlier log. baselogpath is joined to the file
                // name directly, so it must end with a path separator.
                FileStream fs1 = new FileStream(Globals.ThisAddIn.baselogpath + "yiweiquestion.log", FileMode.Create);
                // Encoding.Default is the system's code page, so the bytes written depend on the
                // machine.
                byte[] bt1 = System.Text.Encoding.Default.GetBytes(jarr.ToString());
                fs1.Write(bt1, 0, bt1.Length);
                fs1.Flush();
                fs1.Close();
            }
            catch {
                
            }
        }

        /// <summary>
        /// 清除缓存文件
        /// </summary>
        /// <param name="control"></param>
        public void cacheButton_Click(Microsoft.Office.Core.IRibbonControl control)
        {
            // Empties the cache folder but keeps the folder itself.
            try
            {
                // basefilepath must name an existing folder; otherwise listing it throws and the
                // catch below ends the method without deleting anything.
                string filePath = Globals.ThisAddIn.basefilepath;
                DirectoryInfo dir = new DirectoryInfo(filePath); //定义一个DirectoryInfo对象

                FileSystemInfo[] fileArr = dir.GetFileSystemInfos(); //把该目录下的所有文件和文件夹目录添加到FileSystem....的集合中

                foreach (FileSystemInfo fileinfo in fileArr)
                {
                    if (fileinfo is DirectoryInfo)            //判断是否为文件夹
                    {
                        DirectoryInfo subdir = new DirectoryInfo(fileinfo.FullName);
                        // Deleting with true removes the subfolder with everything under it.
                        subdir.Delete(true);          //删除子目录和文件
                    }
                    else
                    {
                        File.Delete(fileinfo.FullName);                 //删除指定文件
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// The full path must end in ".pptx", in any case. It reads ActivePresentation, so it
        /// needs an open presentation.
        /// </summary>
        public bool ISPPTX()
        {
            string PPTName = Globals.ThisAddIn.Application.ActivePresentation.FullName;
            // For example, "Lesson.PPTX" passes, while "Lesson.ppt" or a name without an extension
            // returns false.
            if (!PPTName.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Helpers

        #endregion
    }
}
