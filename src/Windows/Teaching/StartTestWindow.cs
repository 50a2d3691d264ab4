/*
 * Publish-test dialog. Its StartTestCtrl is fixed at 560 by 420, which becomes the client size.
 */
using AlroNex.Controls.Teaching;

namespace AlroNex.Windows.Teaching
{
    /// <summary>
    /// 发布测验窗口
    /// </summary>
    public class StartTestWindow : HostForm
    {
        public StartTestWindow()
        {
            Host(new StartTestCtrl(this) { Width = 560, Height = 420 });
        }
    }
}
