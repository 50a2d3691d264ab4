/*
 * Start-lesson dialog: a HostForm sized to the StartTeachingCtrl it hosts.
 */
using AlroNex.Controls.Teaching;

namespace AlroNex.Windows.Teaching
{
    /// <summary>
    /// 开始授课窗口
    /// </summary>
    public class StartTeachingWindow : HostForm
    {
        public StartTeachingWindow()
        {
            Host(new StartTeachingCtrl(this));
        }
    }
}
