/*
 * Renders one question row for the teaching panel: a label with ranking, type name and score, and
 * two visible/hidden indicator pairs for the pushed and answer-released states, driven by the
 * wrapped TeachingQuestion's flags. The owning list changes those flags and calls InitWithQuestion
 * to redraw, then Selected or UnSelected to switch between a grey and a white background.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AlroNex.Windows.Teaching;
using static AlroNex.Data.XmlQuestion;
using AlroNex.Util;

namespace AlroNex.Controls.Teaching
{
    /// <summary>
    /// TeachingQuestionDetailCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class TeachingQuestionDetailCtrl : UserControl
    {
        //码上竞答面板里，小题的Ctrl（封装了小题标签、按钮内容）

        public TeachingQuestion inquestion;
        /// <summary>
        /// Grey background for the selected row.
        /// </summary>
        private Color color2 = Color.FromRgb(136, 143, 142);
        /// <summary>
        /// White background for unselected rows.
        /// </summary>
        private Color color3 = Color.FromRgb(255, 255, 255);

        public TeachingQuestionDetailCtrl()
        {
            InitializeComponent();
        }

        public TeachingQuestionDetailCtrl(TeachingQuestion question)
        {
            InitializeComponent();
            inquestion = question;

            #region UI交互： Sending Question和Sending Answer的标识。 
            InitWithQuestion();
            #endregion


        }


        /// <summary>
        /// Reapplies the label and indicators from inquestion and resets the background to white,
        /// so a selected row loses its highlight until Selected is called again; callers call
        /// Selected after it for that reason.
        /// </summary>
        public void InitWithQuestion()
        {
            try
            {
                string questiontype = Util.QuestionUtil.GetQuestionType(inquestion.QuestionType);
                contentlabel.Content = inquestion.Ranking + "、" + questiontype + "（" + inquestion.Score + "分）";

                // Exactly one button of each pair is visible at a time.
                if (inquestion.IfSendQuestion) //已经推送
                {
                    SendQuestionButton.Visibility = Visibility.Visible;
                    NotSendQuestionButton.Visibility = Visibility.Hidden;
                }
                else//还未推送
                {
                    NotSendQuestionButton.Visibility = Visibility.Visible;
                    SendQuestionButton.Visibility = Visibility.Hidden;
                }

                if (inquestion.IfSendAnswer)
                {
                    SendAnswerButton.Visibility = Visibility.Visible;
                    NotSendAnswerButton.Visibility = Visibility.Hidden;
                }
                else
                {
                    SendAnswerButton.Visibility = Visibility.Hidden;//已推送
                    NotSendAnswerButton.Visibility = Visibility.Visible;//未推送  
                }

                Background = new SolidColorBrush(color3);
            }
            catch(Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "TeachingQuestionDetailCtrl.xaml.cs", e.Message, e.StackTrace);
            }
        }

        internal void Selected()
        {
            Background = new SolidColorBrush(color2);
        }

        internal void UnSelected()
        {
            Background = new SolidColorBrush(color3);
        }
    }
}
