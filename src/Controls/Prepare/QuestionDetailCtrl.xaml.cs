/*
 * Displays one teaching question as a card in a question area, with a title built from its
 * ranking, type name and score, its rendered content, and buttons to edit, delete and move it up
 * or down. The owning area control does the moving, and refresh lets a card retitle itself, reset
 * its move buttons and save its question after the order changes. Each edit, delete and move
 * handler first checks the add-in's teaching id, and when it is nonzero it only shows a message
 * and changes nothing. Cards sort by ranking through CompareTo.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Office.Interop.PowerPoint;
using Panuon.UI;
using System.Windows.Forms;

using AlroNex.Windows.Prepare;
using AlroNex.Data;
using AlroNex.Util;

using AlroNex.Adapter;
using AlroNex.Windows.Alert;
namespace AlroNex.Controls.Prepare
{
    /// <summary>
    /// QuestionDetailCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionDetailCtrl : System.Windows.Controls.UserControl,IComparable<QuestionDetailCtrl>
    {
        /// <summary>
        /// The question behind this card, read for the title, the sort order, editing, deleting and
        /// saving.
        /// </summary>
        public XmlQuestion.TeachingQuestion question;

        /// <summary>
        /// Set only by the three-argument constructor; with the parameterless one it stays null.
        /// </summary>
        private QuestionAreaCtrl parentctrl;

        public QuestionDetailCtrl()
        {
            InitializeComponent();
        }

        public QuestionDetailCtrl(XmlQuestion.TeachingQuestion question, int totalquestion,QuestionAreaCtrl parentctrl)
        {
            InitializeComponent();
            this.question = question;
            // Example: Ranking 3 with Score 5 gives "3.<type name>(5分)".
            title.Content = question.Ranking + "." + QuestionUtil.GetQuestionType(question.QuestionType) + "(" + question.Score + "分)";
            QuestionUtil.GetContentImage(QuestionContent, question.QuestionContent, 1, question.AddInQuestionId);
            // The first-position test comes before the last-position test, so ranking 1 enables
            // Down even when totalquestion is 1.
            if(this.question.Ranking == 1)
            {
                UpOrderButton.IsEnabled = false;
                DownOrderButton.IsEnabled = true;
            }
            else if(this.question.Ranking == totalquestion)
            {
                UpOrderButton.IsEnabled = true;
                DownOrderButton.IsEnabled = false;
            }
            else
            {
                UpOrderButton.IsEnabled = true;
                DownOrderButton.IsEnabled = true;
            }
            this.parentctrl = parentctrl;
        }

        /// <summary>
        /// refresh does not write ranking into question.Ranking, so the title and the saved Ranking
        /// agree only if the caller has already updated the question.
        /// </summary>
        internal void refresh(int questioncount,int ranking)
        {
            try
            {
                title.Content = ranking + "." + QuestionUtil.GetQuestionType(this.question.QuestionType) + "(" + this.question.Score + "分)";
                // The single-question case is tested first, so a count of 1 disables both buttons
                // before the ranking-1 branch can enable Down. Example: count 4 and ranking 4
                // enables Up and disables Down.
                if(questioncount==1)
                {
                    UpOrderButton.IsEnabled = false;
                    DownOrderButton.IsEnabled = false;
                }
                else if(ranking ==1)
                {
                    UpOrderButton.IsEnabled = false;
                    DownOrderButton.IsEnabled = true;
                }
                else if(ranking ==questioncount)
                {
                    UpOrderButton.IsEnabled = true;
                    DownOrderButton.IsEnabled = false;
                }
                else
                {
                    UpOrderButton.IsEnabled = true;
                    DownOrderButton.IsEnabled = true;
                }
                // Saving comes after the UI update; any failure is logged through ErrorAdapter and
                // not rethrown.
                XmlQuestion.saveQuestion(this.question);
            }
            catch(Exception ex)
            {
                ErrorAdapter.saveerror("error", "QuestionDetailCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
            

        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            // A nonzero teaching id means a lesson is running, and the message tells the user to
            // end it before editing questions.
            if (Globals.ThisAddIn.teachingid != 0)
            {
                MessageWindow window = new MessageWindow(3, "授课正在进行中，请结束授课后再编辑题目");
                window.Show();
            }
            else
            {
                try
                {
                    // The editor gets the question fetched again by its AddInQuestionId, not the
                    // instance held in the field.
                    XmlQuestion.TeachingQuestion newquestion = XmlQuestion.GetQuestionById(question.AddInQuestionId);
                    // Each type code 1, 2, 3, 4 and 6 opens its own editor window, and any other
                    // code opens nothing.
                    if (this.question.QuestionType == 1)
                    {
                        SelectQuestionWindow selectWindow = new SelectQuestionWindow(newquestion);
                        selectWindow.Show();
                    }
                    if (this.question.QuestionType == 2)
                    {
                        MSelectQuestionWindow mselectWindow = new MSelectQuestionWindow(newquestion);
                        mselectWindow.Show();
                    }
                    if (this.question.QuestionType == 3)
                    {
                        BlankQuestionWindow blankWindow = new BlankQuestionWindow(newquestion);
                        blankWindow.Show();
                    }
                    if (this.question.QuestionType == 4)
                    {
                        SimpleQuestionWindow simpleWindow = new SimpleQuestionWindow(newquestion);
                        simpleWindow.Show();
                    }
                    if (this.question.QuestionType == 6)
                    {
                        LiejuQuestionWindow liejuWindow = new LiejuQuestionWindow(newquestion);
                        liejuWindow.Show();
                    }
                }
                catch (Exception ex)
                {
                    ErrorAdapter.saveerror("error", "QuestionDetailCtrl.xaml.cs", ex.Message, ex.StackTrace);
                }
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.ThisAddIn.teachingid != 0)
            {
                MessageWindow window = new MessageWindow(3, "授课正在进行中，请结束授课后再编辑题目");
                window.Show();
            }
            else
            {
                try
                {
                    // AlertWindow calls this with the user's choice; only a true confirm deletes
                    // the question by id and then asks the add-in to refresh the question area.
                    AlertWindow.ConfirmDelegate todelete = (confirm) =>
                    {
                        if (confirm==true)
                        {
                            XmlQuestion.Delete(question.AddInQuestionId);
                            Globals.ThisAddIn.refreshQuestionArea();
                        }
                    };
                    AlertWindow alertWindow = new AlertWindow(2, "确认要删除本小题吗？", todelete);
                    // ShowDialog blocks until the alert closes, and the delete itself runs only
                    // inside the delegate above.
                    alertWindow.ShowDialog();
                }
                catch (Exception ex)
                {
                    ErrorAdapter.saveerror("error", "QuestionDetailCtrl.xaml.cs", ex.Message, ex.StackTrace);
                }
            }

        }

        /// <summary>
        /// Orders cards ascending by their question's Ranking.
        /// </summary>
        public int CompareTo(QuestionDetailCtrl other)
        {
            return question.Ranking.CompareTo(other.question.Ranking);
        }

        private void UpOrderClick(object sender, RoutedEventArgs e)
        {
            if (Globals.ThisAddIn.teachingid != 0)
            {
                MessageWindow window = new MessageWindow(3, "授课正在进行中，请结束授课后再编辑题目");
                window.Show();
            }
            else
            {
                try
                {
                    // The area control receives this card's current ranking and carries out the
                    // move; this handler changes neither the buttons nor the title.
                    parentctrl.UpQuestionDetail(question.Ranking);

                }
                catch (Exception ex)
                {
                    ErrorAdapter.saveerror("error", "QuestionDetailCtrl.xaml.cs", ex.Message, ex.StackTrace);
                }
            }
        }

        private void DownOrderClick(object sender, RoutedEventArgs e)
        {
            if (Globals.ThisAddIn.teachingid != 0)
            {
                MessageWindow window = new MessageWindow(3, "授课正在进行中，请结束授课后再编辑题目");
                window.Show();
            }
            else
            {
                try
                {
                    // Mirrors UpOrderClick, passing the current ranking so the area control can
                    // move the card down.
                    parentctrl.DownQuestionDetail(question.Ranking);

                }
                catch (Exception ex)
                {
                    ErrorAdapter.saveerror("error", "QuestionDetailCtrl.xaml.cs", ex.Message, ex.StackTrace);
                }
            }
        }
    }
}
