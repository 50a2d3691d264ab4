/*
 * Holds the add-in's shared state and reacts to PowerPoint events. At startup it creates the file,
 * user and log folders under roaming application data, subscribes to slide selection and slide
 * show start, and asks the server for the newest version. Selecting a slide records its id and
 * index, then creates the task pane on first use and refreshes its list. Starting a show while
 * teachingid is non-zero brings up the floating TeachingWindow. The startup handler is attached in
 * InternalStartup, which Initialize calls once Application is set, and the ribbon object the host
 * requests is kept in ribbonObj.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Tools;
using AlroNex.Adapter;
using AlroNex.Constant;
using AlroNex.Util;
using AlroNex.Windows.Prepare;
using AlroNex.Windows.Teaching;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace AlroNex
{
    public sealed partial class ThisAddIn
    {
        public object ribbonObj;//功能区对象
        public int userid;
        public string username;
        public int teachingid;//当前授课id，0为未授课
        public string teachingname;
        public string teachingtime;
        public int courseid;
        public int classid;
        public string classname;
        public string classcode;
        public int testid;
        public int testcourseid;
        /// <summary>
        /// Both are written by Application_SlideSelectionChanged. The id stays with a slide when
        /// slides are reordered; the index is the slide's current position.
        /// </summary>
        public int pptslideid;//当前选中幻灯片
        public int pptslideindex;
        public bool islocal = false;//局域网/互联网
        public bool ishaveloginwindow = false;
        public int loginclicktime = 0;
        /// <summary>
        /// Stays null unless CheckVersion finds a server version that differs from
        /// ApiConstant.VERSION.
        /// </summary>
        public string versioncode;//服务器上的最新版本
        /// <summary>
        /// Each of the three paths ends in a directory separator, so a file name can be appended by
        /// plain concatenation, for example basefilepath + name.
        /// </summary>
        public string basefilepath;//缓存文件夹
        public string baseuserpath;//用户文件夹
        public string baselogpath;//日志文件夹
        public Dictionary<string, DateTime> SendQuestionSet = new Dictionary<string, DateTime>();//已发送题目
        public Dictionary<string, DateTime> SendAnswerSet = new Dictionary<string, DateTime>();//已公布答案
        public Dictionary<int, List<string>> SendQuestionList = new Dictionary<int, List<string>>();//幻灯片id->题目id
        public List<string> teachingfiles = new List<string>();
        /// <summary>
        /// Created on the first slide show of a lesson and reused until it has been disposed.
        /// </summary>
        public TeachingWindow teachingwindow;//授课窗体
        public AnswerInfoWindow answerinfowindow;
        public BlankAnswerInfoWindow blankanswerinfowindow;
        /// <summary>
        /// Both stay null until the first slide selection; refreshQuestionArea then creates them
        /// together, once.
        /// </summary>
        private CustomTaskPane questionareapane;//小题面板
        private QuestionAreaPane questionarea;

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            try
            {
                string basepath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AlroNex");
                basefilepath = Path.Combine(basepath, "file") + Path.DirectorySeparatorChar;
                baseuserpath = Path.Combine(basepath, "user") + Path.DirectorySeparatorChar;
                baselogpath = Path.Combine(basepath, "log") + Path.DirectorySeparatorChar;
                // CreateDirectory does nothing when the folder already exists, so later startups
                // pass here without error.
                Directory.CreateDirectory(basefilepath);
                Directory.CreateDirectory(baseuserpath);
                Directory.CreateDirectory(baselogpath);
                // If anything above throws, such as a folder that cannot be created, these
                // subscriptions and the version check are skipped and the error is only logged.
                this.Application.SlideSelectionChanged += Application_SlideSelectionChanged;
                this.Application.SlideShowBegin += Application_SlideShowBegin;
                CheckVersion();
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "ThisAddIn.cs", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// 版本检测，有新版本时下载安装包
        /// </summary>
        private void CheckVersion()
        {
            TeachingAdapter.CheckVersion((result, version, error) =>
            {
                // This compares for equality, not order, so any server version that differs, older
                // or newer, starts a download. The version string is the fileid, and islocal picks
                // the local-network or internet address.
                if (result && version != ApiConstant.VERSION)
                {
                    new WebUtils().DoLoadFile((islocal ? ApiConstant.DOLOAD_URL_LOCAL : ApiConstant.DOLOAD_URL) + "?fileid=" + version, version);
                    versioncode = version;
                }
            });
        }

        /// <summary>
        /// 选中幻灯片时刷新小题面板
        /// </summary>
        private void Application_SlideSelectionChanged(PowerPoint.SlideRange SldRange)
        {
            try
            {
                // Stored before the refresh, so both values are already current when
                // refreshQuestionArea runs.
                pptslideid = SldRange.SlideID;
                pptslideindex = SldRange.SlideIndex;
                refreshQuestionArea();
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "ThisAddIn.cs", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// 授课中放映时显示授课窗体
        /// </summary>
        private void Application_SlideShowBegin(PowerPoint.SlideShowWindow Wn)
        {
            // Outside a lesson, the show runs without the teaching window.
            if (teachingid == 0)
            {
                return;
            }
            // A form shown with Show is disposed when it is closed, so a new one is made then.
            // Otherwise the open window is shown again rather than adding a second.
            if (teachingwindow == null || teachingwindow.IsDisposed)
            {
                teachingwindow = new TeachingWindow();
            }
            teachingwindow.Show();
        }

        /// <summary>
        /// 刷新小题面板
        /// </summary>
        public void refreshQuestionArea()
        {
            // The first call creates the control and its task pane; later calls reuse them.
            if (questionareapane == null)
            {
                questionarea = new QuestionAreaPane();
                questionareapane = this.CustomTaskPanes.Add(questionarea, "小题");
            }
            // Set on every call, so a pane the user closed reappears on the next slide selection.
            questionareapane.Visible = true;
            questionarea.questionAreaCtrl.InitListView();
        }

        /// <summary>
        /// 从选中幻灯片继续放映
        /// </summary>
        public void ContinueView()
        {
            try
            {
                // The show runs from the first selected slide to the last slide: with slide 3 of
                // 10 selected, it covers slides 3 to 10. These range settings remain on the
                // presentation after the show ends.
                PowerPoint.SlideShowSettings slideshow = this.Application.ActivePresentation.SlideShowSettings;
                slideshow.RangeType = PowerPoint.PpSlideShowRangeType.ppShowSlideRange;
                slideshow.StartingSlide = this.Application.ActiveWindow.Selection.SlideRange.SlideIndex;
                slideshow.EndingSlide = this.Application.ActivePresentation.Slides.Count;
                slideshow.Run();
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "ThisAddIn.cs", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// The host asks for the ribbon through this method. The instance is stored as an object in
        /// ribbonObj and cast back to Ribbon for the return.
        /// </summary>
        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            ribbonObj = new Ribbon();
            return (Ribbon)ribbonObj;
        }

        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
        }
    }
}
