/*
 * Dialog for LiejuQuestionCtrl. The parameterless constructor hosts a blank control; the other
 * passes an existing TeachingQuestion to it.
 */
using AlroNex.Controls.Prepare;
using static AlroNex.Data.XmlQuestion;

namespace AlroNex.Windows.Prepare
{
    /// <summary>
    /// 列举题编辑窗口
    /// </summary>
    internal class LiejuQuestionWindow : HostForm
    {
        public LiejuQuestionWindow()
        {
            Host(new LiejuQuestionCtrl(this));
        }

        public LiejuQuestionWindow(TeachingQuestion question)
        {
            Host(new LiejuQuestionCtrl(this, question));
        }
    }
}
