/*
 * About dialog: a HostForm sized to the AboutCtrl it hosts.
 */
using AlroNex.Controls.Prepare;

namespace AlroNex.Windows.Teaching
{
    /// <summary>
    /// 关于窗口
    /// </summary>
    public class AboutWindow : HostForm
    {
        public AboutWindow()
        {
            Host(new AboutCtrl(this));
        }
    }
}
