/*
 * Shows one numbered answer of a list-style question and lets the user remove it; the constructor
 * fills the index and content text and keeps the owning question control.
 */
using System.Windows;
using System.Windows.Controls;

using Microsoft.Office.Interop.PowerPoint;
using Panuon.UI;
using System.Windows.Forms;

using AlroNex.Windows.Prepare;
using AlroNex.Data;
using AlroNex.Util;

namespace AlroNex.Controls.Prepare
{
    /// <summary>
    /// QuestionAnswerCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionAnswerCtrl : System.Windows.Controls.UserControl
    {
        public LiejuQuestionCtrl parentctrl;

        public QuestionAnswerCtrl()
        {
            InitializeComponent();
        }

        public QuestionAnswerCtrl(int answerindex, string answercontent, LiejuQuestionCtrl questionctrl)
        {
            InitializeComponent();
            this.answercontent.Text = answercontent;
            this.answerindex.Text = answerindex + "";
            this.parentctrl = questionctrl;

        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            // The owner is asked to delete the answer by the index as displayed text, not by an
            // integer, so that text must match how the owner identifies its answers.
            parentctrl.deleteAnswer(answerindex.Text);
        }
    }
}
