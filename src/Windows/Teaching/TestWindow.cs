/*
 * Test conversion dialog: a HostForm sized to the TestCtrl it hosts.
 */
using AlroNex.Controls.Teaching;

namespace AlroNex.Windows.Teaching
{
    /// <summary>
    /// 转化测验窗口
    /// </summary>
    public class TestWindow : HostForm
    {
        public TestWindow()
        {
            Host(new TestCtrl(this));
        }
    }
}
