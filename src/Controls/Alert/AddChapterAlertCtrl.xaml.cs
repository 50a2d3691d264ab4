/*
 * Dialog body for adding a chapter to a course. It reads a ranking and a chapter name from its
 * text boxes and saves them through TeachingAdapter.SaveChapter with the course id and the current
 * user id. On success it closes the hosting form and passes the new chapter to the teaching
 * control; on failure it shows the returned error.
 */
using System;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using AlroNex.Adapter;
using AlroNex.Controls.Teaching;
using AlroNex.Windows.Alert;

namespace AlroNex.Controls.Alert
{
    /// <summary>
    /// AddChapterAlertCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class AddChapterAlertCtrl : UserControl
    {
        public AddChapterAlertForm parentwindow;
        public int courseid;

        public StartTeachingCtrl teachingCtrl;

        public AddChapterAlertCtrl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Both buttons use the fields set here, so the form should be built with this constructor.
        /// </summary>
        public AddChapterAlertCtrl(AddChapterAlertForm parentform, StartTeachingCtrl teachingCtrl, int courseid)
        {
            InitializeComponent();
            this.parentwindow = parentform;
            this.teachingCtrl = teachingCtrl;
            this.courseid = courseid;
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Non-numeric or out-of-range text makes Convert.ToInt32 throw, which the catch
                // below reports as a save failure.
                int ranking = Convert.ToInt32(ptb_ranking.Text);
                string chaptername = ptb_chaptername.Text;
                TeachingAdapter.SaveChapter(ranking, courseid, Globals.ThisAddIn.userid, chaptername, delegate (bool result, int chapterid, string error) {
                    if (result)
                    {
                        MessageWindow alert = new MessageWindow(1, "添加成功");
                        alert.Show();
                        parentwindow.Close();
                        // The new chapter id from the save result is passed on with the entered
                        // name and ranking.
                        teachingCtrl.refreshChapter(chapterid, chaptername, ranking);
                    }
                    else
                    {
                        MessageWindow alert = new MessageWindow(3, error);
                        alert.Show();
                    }
                });
            }
            catch (Exception)
            {
                MessageBox.Show("保存失败，请检查输入信息");
            }
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            parentwindow.Close();
        }
    }
}
