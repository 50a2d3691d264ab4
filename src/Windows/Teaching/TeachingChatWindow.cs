/*
 * Discussion dialog. Its TeachingChatCtrl is fixed at 800 by 600, which becomes the client size.
 */
using AlroNex.Controls.Teaching;

namespace AlroNex.Windows.Teaching
{
    /// <summary>
    /// 授课讨论窗口
    /// </summary>
    public class TeachingChatWindow : HostForm
    {
        public TeachingChatWindow()
        {
            Host(new TeachingChatCtrl(this) { Width = 800, Height = 600 });
        }
    }
}
