/*
 * Single-choice question dialog. The parameterless constructor hosts an empty SelectQuestionCtrl;
 * the other passes an existing TeachingQuestion to it.
 */
using AlroNex.Controls.Prepare;
using static AlroNex.Data.XmlQuestion;

namespace AlroNex.Windows.Prepare
{
    /// <summary>
    /// 单选题编辑窗口
    /// </summary>
    public class SelectQuestionWindow : HostForm
    {
        public SelectQuestionWindow()
        {
            Host(new SelectQuestionCtrl(this));
        }

        public SelectQuestionWindow(TeachingQuestion question)
        {
            Host(new SelectQuestionCtrl(this, question));
        }
    }
}
