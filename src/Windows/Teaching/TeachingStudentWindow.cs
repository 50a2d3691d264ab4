/*
 * Lesson sign-in dialog: a HostForm sized to the TeachingStudentCtrl it hosts.
 */
using AlroNex.Controls.Teaching;

namespace AlroNex.Windows.Teaching
{
    /// <summary>
    /// 授课签到窗口
    /// </summary>
    public class TeachingStudentWindow : HostForm
    {
        public TeachingStudentWindow()
        {
            Host(new TeachingStudentCtrl(this));
        }
    }
}
