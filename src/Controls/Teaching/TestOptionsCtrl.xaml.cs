/*
 * Collects test options as pairs of Yes/No check boxes and pushes a test, with each question found
 * in the current PPT, through TeachingAdapter. The two boxes of each option act as a radio pair. A
 * box's Check handler clears its partner and writes 1 (Yes box) or 2 (any other box) into the
 * matching flag on the shared TestInfo. Its UnCheck handler re-checks the partner, which fires the
 * partner's Check handler. The constructor's ids go into the same TestInfo, so StartButton_Click
 * sends ids and chosen flags together.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using AlroNex.Adapter;
using AlroNex.Data;
using AlroNex.Entity;
using AlroNex.Windows.Alert;
using AlroNex.Windows.Teaching;

namespace AlroNex.Controls.Teaching
{
    /// <summary>
    /// TestOptionsCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class TestOptionsCtrl : UserControl
    {

        /// <summary>
        /// The host window; its WindowState takes a Windows Forms FormWindowState, so the host is a
        /// Forms window. Only the second constructor sets it, and CloseClick and MinClick act on
        /// it.
        /// </summary>
        private TestOptionsWindow parentwindow;

        /// <summary>
        /// Stays false while InitializeComponent loads the XAML. Every handler is gated on it, so
        /// Checked/Unchecked events raised while boxes get their initial state cannot change flags
        /// or partner boxes.
        /// </summary>
        private Boolean isinit = false;

        /// <summary>
        /// Filled by the constructor and the Check handlers, then sent whole to
        /// TeachingAdapter.StartTest. A flag is written only when one of its boxes becomes checked,
        /// so an untouched option keeps whatever value TestInfo starts with.
        /// </summary>
        private TestInfo test = new TestInfo();

        public TestOptionsCtrl()
        {
            InitializeComponent();
            isinit = true;
        }

        public TestOptionsCtrl(TestOptionsWindow parent,int courseid,int classid,int scheduleid)
        {
            InitializeComponent();
            isinit = true;
            parentwindow = parent;
            // These ids travel inside the TestInfo; courseid is also copied to Globals after a
            // successful push.
            this.test.courseid = courseid;
            this.test.classid = classid;
            this.test.scheduleid = scheduleid;
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // Disabled at once so a second click cannot start another push while one is running;
            // each exit path below turns it back on.
            this.StartButton.IsEnabled = false;
            try
            {
                var questions = XmlQuestion.GetPptAllQuestions();
                // With no questions nothing is sent to the server, and the button is restored
                // straight away.
                if(questions.Count == 0)
                {
                    var window = new MessageWindow(3, "当前PPT没有小题！");
                    window.Show();
                    this.StartButton.IsEnabled = true;
                    return;
                }
                this.StartButton.Content = "推送中，请稍后...";
                // On success the callback gets the new test id; on failure it gets an error text.
                // Both branches end by relabelling and re-enabling the button.
                TeachingAdapter.StartTest(this.test, delegate (bool result, int testid, string error)
                {
                    if (result)
                    {
                        // Kept globally only when creation succeeds (TestAlert's data link reads
                        // both). A failed push leaves the previous ids in place.
                        Globals.ThisAddIn.testid = testid;
                        Globals.ThisAddIn.testcourseid = this.test.courseid;
                        // i++ gives each question its 0-based position along with the total, so
                        // three questions go out as (0, 3), (1, 3) and (2, 3).
                        var i = 0;
                        foreach(var q in questions)
                        {
                            // The callback is empty, so the result and error for each single
                            // question are dropped, and the alert below opens whatever they are.
                            TeachingAdapter.StartTestQuestion(testid, q, i++, questions.Count, delegate (bool resultflag, int questionid, string errormessage)
                            {
                            });
                        }
                        // Opened once, after a push has been issued for every question.
                        new TestAlertForm(2).Show();
                    }
                    else
                    {
                        var window = new MessageWindow(3, error);
                        window.Show();
                    }
                    this.StartButton.Content = "完成->再次推送";
                    this.StartButton.IsEnabled = true;
                });
            }catch(Exception ex)
            {
                // Reached only by exceptions thrown while this method runs, including inside the
                // callback if the adapter calls it before StartTest returns. The error is logged
                // and the button made clickable again.
                ErrorAdapter.saveerror("error", "TestOptionsCtrl.xaml.cs", ex.Message, ex.StackTrace);
                this.StartButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Worked trace: with CaseYesBox checked, the user checks CaseNoBox. This handler runs the
        /// default branch and unchecks CaseYesBox. That fires CaseUnCheck for CaseYesBox, which
        /// sets CaseNoBox to true; since it is already true, no further event fires. CaseFlag then
        /// becomes 2. Setting box.IsChecked to true here repeats its current state and raises
        /// nothing.
        /// </summary>
        private void CaseCheck(object sender, RoutedEventArgs e)
        {
            if (this.isinit)
            {
                var box = sender as CheckBox;
                var name = box.Name;
                box.IsChecked = true;
                switch (name)
                {
                    case "CaseYesBox":
                        this.CaseNoBox.IsChecked = false;
                        this.test.CaseFlag = 1;
                        break;
                    default:
                        this.CaseYesBox.IsChecked = false;
                        this.test.CaseFlag = 2;
                        break;
                }
            }
        }

        /// <summary>
        /// Stops the pair from ending with both boxes clear. Unchecking a box re-checks its
        /// partner, which fires the partner's Check handler, so clicking the checked box switches
        /// the option rather than leaving it empty.
        /// </summary>
        private void CaseUnCheck(object sender, RoutedEventArgs e)
        {
            if (this.isinit)
            {
                var box = sender as CheckBox;
                var name = box.Name;
                box.IsChecked = false;
                switch (name)
                {
                    case "CaseYesBox":
                        this.CaseNoBox.IsChecked = true;
                        break;
                    default:
                        this.CaseYesBox.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Pairs RandomYesBox with RandomNoBox in the same way as CaseCheck and records the choice
        /// in RandomFlag.
        /// </summary>
        private void RandomCheck(object sender, RoutedEventArgs e)
        {
            if (this.isinit)
            {
                var box = sender as CheckBox;
                var name = box.Name;
                box.IsChecked = true;
                switch (name)
                {
                    case "RandomYesBox":
                        this.RandomNoBox.IsChecked = false;
                        this.test.RandomFlag = 1;
                        break;
                    default:
                        this.RandomYesBox.IsChecked = false;
                        this.test.RandomFlag = 2;
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps one Random box checked, as CaseUnCheck does for its pair.
        /// </summary>
        private void RandomUnCheck(object sender, RoutedEventArgs e)
        {
            if (this.isinit)
            {
                var box = sender as CheckBox;
                var name = box.Name;
                box.IsChecked = false;
                switch (name)
                {
                    case "RandomYesBox":
                        this.RandomNoBox.IsChecked = true;
                        break;
                    default:
                        this.RandomYesBox.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Pairs TimeYesBox with TimeNoBox and records the choice in TimeFlag; any box not named
        /// TimeYesBox counts as No.
        /// </summary>
        private void TimeCheck(object sender, RoutedEventArgs e)
        {
            if (this.isinit)
            {
                var box = sender as CheckBox;
                var name = box.Name;
                box.IsChecked = true;
                switch (name)
                {
                    case "TimeYesBox":
                        this.TimeNoBox.IsChecked = false;
                        this.test.TimeFlag = 1;
                        break;
                    default:
                        this.TimeYesBox.IsChecked = false;
                        this.test.TimeFlag = 2;
                        break;
                }
            }
        }

        /// <summary>
        /// Re-checks the partner Time box, so the resulting Checked event updates TimeFlag.
        /// </summary>
        private void TimeUnCheck(object sender, RoutedEventArgs e)
        {
            if (this.isinit)
            {
                var box = sender as CheckBox;
                var name = box.Name;
                box.IsChecked = false;
                switch (name)
                {
                    case "TimeYesBox":
                        this.TimeNoBox.IsChecked = true;
                        break;
                    default:
                        this.TimeYesBox.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Pairs ResultYesBox with ResultNoBox and records the choice in ResultFlag.
        /// </summary>
        private void ResultCheck(object sender, RoutedEventArgs e)
        {
            if (this.isinit)
            {
                var box = sender as CheckBox;
                var name = box.Name;
                box.IsChecked = true;
                switch (name)
                {
                    case "ResultYesBox":
                        this.ResultNoBox.IsChecked = false;
                        this.test.ResultFlag = 1;
                        break;
                    default:
                        this.ResultYesBox.IsChecked = false;
                        this.test.ResultFlag = 2;
                        break;
                }
            }
        }

        /// <summary>
        /// Re-checks the partner Result box so one of the two always stays selected.
        /// </summary>
        private void ResultUnCheck(object sender, RoutedEventArgs e)
        {
            if (this.isinit)
            {
                var box = sender as CheckBox;
                var name = box.Name;
                box.IsChecked = false;
                switch (name)
                {
                    case "ResultYesBox":
                        this.ResultNoBox.IsChecked = true;
                        break;
                    default:
                        this.ResultYesBox.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Pairs ScoreYesBox with ScoreNoBox and records the choice in ScoreFlag.
        /// </summary>
        private void ScoreCheck(object sender, RoutedEventArgs e)
        {
            if (this.isinit)
            {
                var box = sender as CheckBox;
                var name = box.Name;
                box.IsChecked = true;
                switch (name)
                {
                    case "ScoreYesBox":
                        this.ScoreNoBox.IsChecked = false;
                        this.test.ScoreFlag = 1;
                        break;
                    default:
                        this.ScoreYesBox.IsChecked = false;
                        this.test.ScoreFlag = 2;
                        break;
                }
            }
        }

        /// <summary>
        /// Re-checks the partner Score box so one of the two always stays selected.
        /// </summary>
        private void ScoreUnCheck(object sender, RoutedEventArgs e)
        {
            if (this.isinit)
            {
                var box = sender as CheckBox;
                var name = box.Name;
                box.IsChecked = false;
                switch (name)
                {
                    case "ScoreYesBox":
                        this.ScoreNoBox.IsChecked = true;
                        break;
                    default:
                        this.ScoreYesBox.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Pairs PasteYesBox with PasteNoBox and records the choice in PasteFlag.
        /// </summary>
        private void PasteCheck(object sender, RoutedEventArgs e)
        {
            if (this.isinit)
            {
                var box = sender as CheckBox;
                var name = box.Name;
                box.IsChecked = true;
                switch (name)
                {
                    case "PasteYesBox":
                        this.PasteNoBox.IsChecked = false;
                        this.test.PasteFlag = 1;
                        break;
                    default:
                        this.PasteYesBox.IsChecked = false;
                        this.test.PasteFlag = 2;
                        break;
                }
            }
        }

        /// <summary>
        /// Re-checks the partner Paste box so one of the two always stays selected.
        /// </summary>
        private void PasteUnCheck(object sender, RoutedEventArgs e)
        {
            if (this.isinit)
            {
                var box = sender as CheckBox;
                var name = box.Name;
                box.IsChecked = false;
                switch (name)
                {
                    case "PasteYesBox":
                        this.PasteNoBox.IsChecked = true;
                        break;
                    default:
                        this.PasteYesBox.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Pairs AnswerYesBox with AnswerNoBox and records the choice in AnswerFlag.
        /// </summary>
        private void AnswerCheck(object sender, RoutedEventArgs e)
        {
            if (this.isinit)
            {
                var box = sender as CheckBox;
                var name = box.Name;
                box.IsChecked = true;
                switch (name)
                {
                    case "AnswerYesBox":
                        this.AnswerNoBox.IsChecked = false;
                        this.test.AnswerFlag = 1;
                        break;
                    default:
                        this.AnswerYesBox.IsChecked = false;
                        this.test.AnswerFlag = 2;
                        break;
                }
            }
        }

        /// <summary>
        /// Re-checks the partner Answer box so one of the two always stays selected.
        /// </summary>
        private void AnswerUnCheck(object sender, RoutedEventArgs e)
        {
            if (this.isinit)
            {
                var box = sender as CheckBox;
                var name = box.Name;
                box.IsChecked = false;
                switch (name)
                {
                    case "AnswerYesBox":
                        this.AnswerNoBox.IsChecked = true;
                        break;
                    default:
                        this.AnswerYesBox.IsChecked = true;
                        break;
                }
            }
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            // Closes the whole host window, not just this control.
            this.parentwindow.Close();
        }

        private void MinClick(object sender, RoutedEventArgs e)
        {
            // Minimises the host Forms window through its FormWindowState.
            this.parentwindow.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }
    }
}
