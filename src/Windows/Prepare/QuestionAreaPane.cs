/*
 * WinForms user control for a custom task pane that fills itself with an ElementHost wrapping one
 * QuestionAreaCtrl. The public field lets ThisAddIn.refreshQuestionArea call InitListView on that
 * control.
 */
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using AlroNex.Controls.Prepare;

namespace AlroNex.Windows.Prepare
{
    /// <summary>
    /// 小题面板（任务窗格中承载 QuestionAreaCtrl）
    /// </summary>
    public class QuestionAreaPane : UserControl
    {
        public QuestionAreaCtrl questionAreaCtrl;

        public QuestionAreaPane()
        {
            questionAreaCtrl = new QuestionAreaCtrl();
            this.Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = questionAreaCtrl });
        }
    }
}
