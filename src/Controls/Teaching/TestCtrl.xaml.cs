/*
 * Lets the user turn the current presentation's questions into a test. Constructing with a parent
 * window stores that window and starts loading the user's source areas into SourceAreaBox. The
 * import button validates the form, then saves the test through TeachingAdapter. On success it
 * closes the stored window and opens the alert form. The parameterless constructor leaves
 * parentwindow null and skips InitData.
 */
using Panuon.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using AlroNex.Adapter;
using AlroNex.Data;
using AlroNex.Entity;
using AlroNex.Util;
using AlroNex.Windows;
using AlroNex.Windows.Alert;
using AlroNex.Windows.Teaching;
using Size = System.Drawing.Size;

namespace AlroNex.Controls.Teaching
{
    /// <summary>
    /// TestCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class TestCtrl : UserControl
    {
        /// <summary>
        /// Close, minimize and a successful import all act on this window.
        /// </summary>
        public TestWindow parentwindow;
        public TestCtrl()
        {
            InitializeComponent();
        }
        public TestCtrl(TestWindow parent)
        {
            InitializeComponent();
            parentwindow = parent;
            InitData();
        }
        private void InitData()
        {
            try
            {
                TeachingAdapter.GetTestSourceAreaList(Globals.ThisAddIn.userid, (bool result, List<TestSourceArea> arealist, string error) =>
                {
                    if (result)
                    {
                        // The list is applied inside Dispatcher.Invoke so the combo box is updated
                        // on the control's UI thread, whichever thread runs the callback.
                        this.Dispatcher.Invoke(() =>
                        {
                            SourceAreaBox.ItemsSource = arealist;
                            SourceAreaBox.DisplayMemberPath = "areaname";
                            // ImportButton_Click reads the area id through this path. If the list
                            // is empty, SelectedValue stays null, Convert.ToInt32(null) returns 0,
                            // and the areaid == 0 check rejects the import.
                            SourceAreaBox.SelectedValuePath = "areaid";
                            SourceAreaBox.SelectedIndex = 0;
                            // The test name defaults to the current teaching name, and the user
                            // can edit it.
                            SourceNameBox.Text = Globals.ThisAddIn.teachingname;
                        });
                    }
                    else
                    {
                        
                    }
                });
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "TestCtrl.xaml.cs", ex.Message, ex.StackTrace);
                return;
            }
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            parentwindow.Close();
        }

        private void MinClick(object sender, RoutedEventArgs e)
        {
            parentwindow.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All fields are read before validation. The checks then run in order: question
                // count, positive integer, at most 255, then area. The first failure shows its
                // message and returns before anything is saved.
                int areaid = Convert.ToInt32(SourceAreaBox.SelectedValue);
                string testname = SourceNameBox.Text;
                string timestr = TimeLimitBox.Text;
                // If the presentation has no questions, the import stops here.
                int questioncount = XmlQuestion.GetPptAllQuestionsCount();
                if (questioncount == 0)
                {
                    MessageWindow mw = new MessageWindow(3, "没有小题无法转化测验");
                    mw.Show();
                    return;
                }
                if (!StringUtil.IsIntPositive(timestr))
                {
                    MessageWindow mw = new MessageWindow(3, "建议时长必须是正整数");
                    mw.Show();
                    return;
                }
                // IsIntPositive has already passed, so the text has no leading zero and more than
                // three digits means above 255; checking the length first keeps Convert.ToInt16
                // from overflowing on values over 32767. Anything from 256 up gets the 255 message.
                if (timestr.Length > 3 || Convert.ToInt16(timestr) > 255)
                {
                    MessageWindow mw = new MessageWindow(3, "建议时长小于等于255");
                    mw.Show();
                    return;
                }
                if (areaid == 0)
                {
                    MessageWindow mw = new MessageWindow(3, "没有素材区");
                    mw.Show();
                    return;
                }
                // The time limit is sent as the validated text, for example "45", not as a number.
                TeachingAdapter.SaveTestSource(Globals.ThisAddIn.userid, areaid, testname, timestr, (bool result,string error) =>
                {
                    if (result)
                    {
                        // On success the test window closes before the alert form opens. On
                        // failure the window stays open and the server's error text is shown.
                        parentwindow.Close();
                        TestAlertForm testAlert = new TestAlertForm(1);
                        testAlert.Show();
                    }
                    else
                    {
                        new MessageWindow(3, error).Show();
                    }
                });
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "TestCtrl.xaml.cs", ex.Message, ex.StackTrace);
                return;
            }
        }
    }
}
