/*
 * Add-chapter dialog that hosts an AddChapterAlertCtrl, passing it the form, the StartTeachingCtrl
 * and the course id.
 */
using AlroNex.Controls.Alert;
using AlroNex.Controls.Teaching;

namespace AlroNex.Windows.Alert
{
    /// <summary>
    /// 添加章节窗口
    /// </summary>
    public class AddChapterAlertForm : HostForm
    {
        public AddChapterAlertForm(int courseid, StartTeachingCtrl teachingctrl)
        {
            Host(new AddChapterAlertCtrl(this, teachingctrl, courseid));
        }
    }
}
