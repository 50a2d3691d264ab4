/*
 * Collects the options for starting a teaching session and starts the session through
 * TeachingAdapter. Both constructors export the first slide of the active presentation as a JPG
 * cover. The paired yes/no check boxes and the three-way follow boxes act like radio groups, and
 * each choice is written as a 1/2 (or 1/2/3) flag into the shared TeachingInfo. Pressing start
 * sends that object to StartCourse. On success the callback records the ids on ThisAddIn, runs the
 * slide show, refreshes the ribbon buttons and closes the parent window.
 */
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using AlroNex.Adapter;
using Forms = System.Windows.Forms;
using AlroNex.Entity;
using static AlroNex.Adapter.TeachingAdapter;
using AlroNex.Windows.Teaching;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using AlroNex.Data;


namespace AlroNex.Controls.Teaching
{
    /// <summary>
    /// TeachingOptionsCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class TeachingOptionsCtrl : UserControl
    {
        private TeachingOptionsWindow parentwindow;  //父窗体
        /// <summary>
        /// Stays false until InitializeComponent returns, so Checked or Unchecked events raised
        /// while the XAML loads leave the flags unchanged.
        /// </summary>
        private bool isinit = false;
        /// <summary>
        /// This single request object collects the course ids and every flag, and StartCourse
        /// receives it.
        /// </summary>
        TeachingInfo teaching = new TeachingInfo();
        /// <summary>
        /// This constructor does not set parentwindow or any ids. Only the cover image is exported.
        /// </summary>
        public TeachingOptionsCtrl()
        {
            InitializeComponent();
            isinit = true;
            string covername = Globals.ThisAddIn.basefilepath + "cover" + XmlSystem.GetFileId() + ".jpg";
            PowerPoint.Slide myslide = Globals.ThisAddIn.Application.ActivePresentation.Slides[1];
            myslide.Export(covername, "JPG", 0, 0);
        }
        /// <summary>
        /// 加载数据
        /// </summary>
        public TeachingOptionsCtrl(TeachingOptionsWindow parent, int courseid,int classid,int scheduleid,int chapterid)
        {
            InitializeComponent();
            isinit = true;
            parentwindow = parent;
            teaching.courseid = courseid;
            teaching.classid = classid;
            teaching.scheduleid = scheduleid;
            teaching.chapterid = chapterid;
            // The cover path is basefilepath + "cover" + the file id + ".jpg", and it holds slide
            // 1 whatever slide is selected.
            string covername = Globals.ThisAddIn.basefilepath + "cover"+ XmlSystem.GetFileId() + ".jpg";
            PowerPoint.Slide myslide = Globals.ThisAddIn.Application.ActivePresentation.Slides[1];
            myslide.Export(covername, "JPG", 0, 0);
        }
        /// <summary>
        /// 开始课程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // Records the start moment as a formatted local-time string on ThisAddIn.
            Globals.ThisAddIn.teachingtime = DateTime.Now.ToString("yyyy年MM月dd日HH时mm分ss秒");
            // The button is disabled while the request is pending. It is enabled again at the end
            // of the callback or in the catch block.
            StartButton.IsEnabled = false;
            try
            {
                int currentSlideId = Globals.ThisAddIn.Application.ActiveWindow.Selection.SlideRange.SlideID;
                // A start request is sent only when no teaching id is stored yet.
                if (Globals.ThisAddIn.teachingid == 0)
                {
                    Adapter.TeachingAdapter.StartCourse(teaching, new StartTeachingDelegate((bool result, int teachingid, string error) => {
                        if (result)
                        {
                            // These ids are kept on ThisAddIn only after the server confirms the
                            // start.
                            Globals.ThisAddIn.teachingid = teachingid;
                            Globals.ThisAddIn.classid = teaching.classid;
                            Globals.ThisAddIn.courseid = teaching.courseid;
                            int slideindex = Globals.ThisAddIn.Application.ActiveWindow.Selection.SlideRange.SlideIndex;
                            int slidecount = Globals.ThisAddIn.Application.ActivePresentation.Slides.Count;
                            PowerPoint.SlideShowSettings slideshow = Globals.ThisAddIn.Application.ActivePresentation.SlideShowSettings;
                            slideshow.RangeType = PowerPoint.PpSlideShowRangeType.ppShowSlideRange;
                            // The show runs from the selected slide to the last one. For example,
                            // slide 3 selected in a 10-slide deck shows slides 3 through 10.
                            slideshow.StartingSlide = slideindex;
                            slideshow.EndingSlide = slidecount;
                            slideshow.Run();
                            Ribbon r = (Ribbon)Globals.ThisAddIn.ribbonObj;
                            // InvalidateControl makes the Office ribbon query these buttons'
                            // callbacks again, so their state can change now that a teaching id
                            // exists.
                            r.ribbon.InvalidateControl("loginButton");
                            r.ribbon.InvalidateControl("startButton");
                            r.ribbon.InvalidateControl("continueButton");
                            r.ribbon.InvalidateControl("closeButton");
                            parentwindow.Close();
                        }
                        // This runs whether the result succeeded or failed, so a failed start can
                        // be retried.
                        StartButton.IsEnabled = true;
                    }));
                }
            }
            catch (Exception ex)
            {
                // Errors thrown before or while sending the request are logged, and the button is
                // enabled again.
                ErrorAdapter.saveerror("error", "TeachingOptionsCtrl.xaml.cs", ex.Message, ex.StackTrace);
                StartButton.IsEnabled = true;
            }
        }
        private void FollowCheck(object sender, RoutedEventArgs e)
        {
            if (isinit)
            {
                CheckBox box = sender as CheckBox;
                // Keeps the clicked box checked, then unchecks the other two. This makes the three
                // boxes act as a single choice.
                box.IsChecked = true;
                if (box.Name == "FollowBox")
                {
                    FalfFollowBox.IsChecked = false;
                    NotFollowBox.IsChecked = false;
                    teaching.FollowFlag = 1;
                }
                else if (box.Name == "NotFollowBox")
                {
                    // NotFollowBox sets flag 2, and any other box that is neither FollowBox nor
                    // NotFollowBox sets flag 3.
                    teaching.FollowFlag = 2;
                    FalfFollowBox.IsChecked = false;
                    FollowBox.IsChecked = false;
                }
                else
                {
                    teaching.FollowFlag = 3;
                    NotFollowBox.IsChecked = false;
                    FollowBox.IsChecked = false;
                }
            }
        }

        private void FollowUnCheck(object sender, RoutedEventArgs e)
        {
            if (isinit)
            {
                // Unchecking the last checked box would leave no choice, so FollowBox is checked
                // again. While FollowCheck clears the other two boxes, the sender is still
                // checked, so this reset does not fire.
                if (FollowBox.IsChecked == false && NotFollowBox.IsChecked == false && FalfFollowBox.IsChecked == false)
                {
                    FollowBox.IsChecked = true;
                }
            }
        }

        private void CaseCheck(object sender, RoutedEventArgs e)
        {
            if (isinit)
            {
                CheckBox box = sender as CheckBox;
                string name = box.Name;
                // The yes box sets CaseFlag to 1, and any other sender sets it to 2.
                box.IsChecked = true;
                if (name == "CaseYesBox")
                {
                    CaseNoBox.IsChecked = false;
                    teaching.CaseFlag = 1;
                }
                else
                {
                    CaseYesBox.IsChecked = false;
                    teaching.CaseFlag = 2;
                }
            }
        }

        private void CaseUnCheck(object sender, RoutedEventArgs e)
        {
            if (isinit)
            {
                CheckBox box = sender as CheckBox;
                string name = box.Name;
                // Unchecking one box checks its partner. When the partner's Checked event routes
                // to CaseCheck, the flag follows: unchecking CaseYesBox checks CaseNoBox, which
                // sets CaseFlag to 2.
                box.IsChecked = false;
                if (name == "CaseYesBox")
                {
                    CaseNoBox.IsChecked = true;
                }
                else
                {
                    CaseYesBox.IsChecked = true;
                }
            }
        }

        private void ScoreCheck(object sender, RoutedEventArgs e)
        {
            if (isinit)
            {
                CheckBox box = sender as CheckBox;
                string name = box.Name;
                // The same pairing as the case boxes: ScoreYesBox gives ScoreFlag 1, and the other
                // box gives 2.
                box.IsChecked = true;
                if (name == "ScoreYesBox")
                {
                    ScoreNoBox.IsChecked = false;
                    teaching.ScoreFlag = 1;
                }
                else
                {
                    ScoreYesBox.IsChecked = false;
                    teaching.ScoreFlag = 2;
                }
            }
        }

        private void ScoreUnCheck(object sender, RoutedEventArgs e)
        {
            if (isinit)
            {
                CheckBox box = sender as CheckBox;
                string name = box.Name;
                // Turning off one score box turns on the other, so exactly one of the pair stays
                // checked.
                box.IsChecked = false;
                if (name == "ScoreYesBox")
                {
                    ScoreNoBox.IsChecked = true;
                }
                else
                {
                    ScoreYesBox.IsChecked = true;
                }
            }
        }

        private void PasteCheck(object sender, RoutedEventArgs e)
        {
            if (isinit)
            {
                CheckBox box = sender as CheckBox;
                string name = box.Name;
                // PasteYesBox gives PasteFlag 1, and the other box gives 2. The other box of the
                // pair is cleared.
                box.IsChecked = true;
                if (name == "PasteYesBox")
                {
                    PasteNoBox.IsChecked = false;
                    teaching.PasteFlag = 1;
                }
                else
                {
                    PasteYesBox.IsChecked = false;
                    teaching.PasteFlag = 2;
                }
            }
        }

        private void PasteUnCheck(object sender, RoutedEventArgs e)
        {
            if (isinit)
            {
                CheckBox box = sender as CheckBox;
                string name = box.Name;
                // Turning off one paste box turns on its partner, so the pair is never left empty.
                box.IsChecked = false;
                if (name == "PasteYesBox")
                {
                    PasteNoBox.IsChecked = true;
                }
                else
                {
                    PasteYesBox.IsChecked = true;
                }
            }
        }

        private void AnswerCheck(object sender, RoutedEventArgs e)
        {
            if (isinit)
            {
                CheckBox box = sender as CheckBox;
                string name = box.Name;
                // AnswerYesBox gives AnswerFlag 1, and the other box gives 2. The other box of the
                // pair is cleared.
                box.IsChecked = true;
                if (name == "AnswerYesBox")
                {
                    AnswerNoBox.IsChecked = false;
                    teaching.AnswerFlag = 1;
                }
                else
                {
                    AnswerYesBox.IsChecked = false;
                    teaching.AnswerFlag = 2;
                }
            }
        }

        private void AnswerUnCheck(object sender, RoutedEventArgs e)
        {
            if (isinit)
            {
                CheckBox box = sender as CheckBox;
                string name = box.Name;
                // Turning off one answer box turns on its partner, so exactly one answer option
                // stays selected.
                box.IsChecked = false;
                if (name == "AnswerYesBox")
                {
                    AnswerNoBox.IsChecked = true;
                }
                else
                {
                    AnswerYesBox.IsChecked = true;
                }
            }
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            // Closes the hosting options window, not just this control.
            parentwindow.Close();
        }

        private void MinClick(object sender, RoutedEventArgs e)
        {
            // The parent is a Windows Forms window, so it is minimized through the Forms window
            // state.
            parentwindow.WindowState = Forms.FormWindowState.Minimized;
        }
    }
}
