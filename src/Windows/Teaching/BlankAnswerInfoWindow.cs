using AlroNex.Controls.Teaching;
using static AlroNex.Data.XmlQuestion;

namespace AlroNex.Windows.Teaching
{
    /// <summary>
    /// 非选择题答题统计窗口
    /// </summary>
    public class BlankAnswerInfoWindow : HostForm
    {
        public BlankAnswerInfoWindow(int type, TeachingQuestion question, TeachingQuestionWindow owner)
        {
            // type (1 choice, 2 other) is already decided by the window class; owner keeps the
            // dialog above the lesson window.
            Owner = owner;
            Host(new BlankQuestionAnswerCtrl(this, question));
        }
    }
}
