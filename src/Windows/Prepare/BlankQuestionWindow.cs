/*
 * Fill-in-the-blank question dialog. The parameterless constructor hosts an empty
 * BlankQuestionCtrl; the other passes an existing TeachingQuestion to it.
 */
using AlroNex.Controls.Prepare;
using static AlroNex.Data.XmlQuestion;

namespace AlroNex.Windows.Prepare
{
    /// <summary>
    /// 填空题编辑窗口
    /// </summary>
    public class BlankQuestionWindow : HostForm
    {
        public BlankQuestionWindow()
        {
            Host(new BlankQuestionCtrl(this));
        }

        public BlankQuestionWindow(TeachingQuestion question)
        {
            Host(new BlankQuestionCtrl(this, question));
        }
    }
}
