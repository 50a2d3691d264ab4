/*
 * Question-and-answer dialog. The parameterless constructor hosts an empty SimpleQuestionCtrl; the
 * other passes an existing TeachingQuestion to it.
 */
using AlroNex.Controls.Prepare;
using static AlroNex.Data.XmlQuestion;

namespace AlroNex.Windows.Prepare
{
    /// <summary>
    /// 问答题编辑窗口
    /// </summary>
    public class SimpleQuestionWindow : HostForm
    {
        public SimpleQuestionWindow()
        {
            Host(new SimpleQuestionCtrl(this));
        }

        public SimpleQuestionWindow(TeachingQuestion question)
        {
            Host(new SimpleQuestionCtrl(this, question));
        }
    }
}
