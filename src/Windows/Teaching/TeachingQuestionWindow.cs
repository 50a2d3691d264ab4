/*
 * Lesson question dialog: a HostForm sized to the TeachingQuestionCtrl it hosts.
 */
using AlroNex.Controls.Teaching;

namespace AlroNex.Windows.Teaching
{
    /// <summary>
    /// 授课小题窗口
    /// </summary>
    public class TeachingQuestionWindow : HostForm
    {
        public TeachingQuestionWindow()
        {
            Host(new TeachingQuestionCtrl(this));
        }
    }
}
