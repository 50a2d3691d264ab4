/*
 * Lesson message dialog: a HostForm sized to the ClassMessageCtrl it hosts.
 */
using AlroNex.Controls.Teaching;

namespace AlroNex.Windows.Teaching
{
    /// <summary>
    /// 授课信息窗口
    /// </summary>
    public class ClassMessageWindow : HostForm
    {
        public ClassMessageWindow()
        {
            Host(new ClassMessageCtrl(this));
        }
    }
}
