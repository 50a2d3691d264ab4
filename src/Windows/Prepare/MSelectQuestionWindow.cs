/*
 * Multiple-choice question dialog. The parameterless constructor hosts an empty
 * MSelectQuestionCtrl; the other passes an existing TeachingQuestion to it.
 */
using AlroNex.Controls.Prepare;
using static AlroNex.Data.XmlQuestion;

namespace AlroNex.Windows.Prepare
{
    /// <summary>
    /// 多选题编辑窗口
    /// </summary>
    public class MSelectQuestionWindow : HostForm
    {
        public MSelectQuestionWindow()
        {
            Host(new MSelectQuestionCtrl(this));
        }

        public MSelectQuestionWindow(TeachingQuestion question)
        {
            Host(new MSelectQuestionCtrl(this, question));
        }
    }
}
