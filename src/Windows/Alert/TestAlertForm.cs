/*
 * Test notice dialog that hosts TestAlert with the given type.
 */
using AlroNex.Controls.Alert;

namespace AlroNex.Windows.Alert
{
    /// <summary>
    /// 测验提示窗口：1 导入成功，2 发布测验成功
    /// </summary>
    public class TestAlertForm : HostForm
    {
        public TestAlertForm(int type)
        {
            Host(new TestAlert(this, type));
        }
    }
}
