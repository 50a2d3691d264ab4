/*
 * Shows the current slide's questions as an ordered list of question controls and lets each
 * question move up or down. InitListView rebuilds the controls from the slide's stored questions,
 * sorts them and numbers them by position. The move methods change the Ranking of two neighbouring
 * questions, then call InitListViewByOrder. That method re-sorts the same controls and numbers
 * them again. Errors during either rebuild are logged and swallowed.
 */
using AlroNex.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AlroNex.Controls.Prepare
{
    /// <summary>
    /// QuestionAreaCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionAreaCtrl : UserControl
    {
        /// <summary>
        /// Holds the question controls in display order; after InitListView or InitListViewByOrder,
        /// position i carries Ranking i + 1.
        /// </summary>
        private List<QuestionDetailCtrl> questionList = new List<QuestionDetailCtrl>();
        public QuestionAreaCtrl()
        {
            this.InitializeComponent();
            // The list is loaded once, from whichever slide Globals.ThisAddIn.pptslideid names
            // when the control is built.
            InitListView();
        }
        //加载题目列表
        public void InitListView() {
            try{
                // A fresh list replaces the old one, so controls from an earlier load are dropped
                // rather than reused.
                this.questionList = new List<QuestionDetailCtrl>();
                List<XmlQuestion.TeachingQuestion> slidequestions = XmlQuestion.GetSlideQuestions(Globals.ThisAddIn.pptslideid);
                this.listBox.Items.Clear();
                for (int i = 0; i < slidequestions.Count; i++)
                {
                    // Each control gets the total count and this area as its parent, so its own
                    // buttons can call back into the move methods.
                    QuestionDetailCtrl questionDetailCtrl = new QuestionDetailCtrl(slidequestions[i], slidequestions.Count,this);
                    this.questionList.Add(questionDetailCtrl);
                }
                // The order comes from the comparison that QuestionDetailCtrl defines. After this
                // sort, position i is shown as question number i + 1 and stored as Ranking i + 1.
                questionList.Sort();
                for (int i = 0; i < this.questionList.Count; i++)
                {
                    QuestionDetailCtrl questionDetailCtrl = this.questionList[i];
                    this.listBox.Items.Add(questionDetailCtrl);
                    questionDetailCtrl.question.Ranking = i + 1;
                    questionDetailCtrl.refresh(this.questionList.Count, i+1);
                }
                // If an exception is thrown partway, the list box keeps whatever was added and
                // this label is not updated.
                this.label.Content = "小题（共" + questionList.Count + "题）";
            }catch(Exception e){
                Adapter.ErrorAdapter.saveerror("error", "QuestionAreaCtrl.xaml.cs", e.Message, e.StackTrace);
            }
        }
        //依照题目顺序重新加载题目列表
        public void InitListViewByOrder() {
            try
            {
                // The controls are not reloaded from the slide, and the count label is not
                // touched, since the number of questions cannot change here.
                questionList.Sort();
                this.listBox.Items.Clear();
                for (int i = 0; i < this.questionList.Count; i++)
                {
                    QuestionDetailCtrl questionDetailCtrl = this.questionList[i];
                    questionDetailCtrl.question.Ranking = i + 1;
                    questionDetailCtrl.refresh(this.questionList.Count, i + 1);
                    this.listBox.Items.Add(questionDetailCtrl);
                }
            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "QuestionAreaCtrl.xaml.cs", e.Message, e.StackTrace);
            }
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {


        }
        //上升一名题目
        internal void UpQuestionDetail(int ranking)
        {
            // Ranking is 1-based and the list index is Ranking - 1, so ranking must be at least 2.
            // With ranking 3, index 2 gets Ranking 2 and index 1 gets Ranking 3. There is no try
            // block here, so ranking 1 throws.
            questionList[ranking-1].question.Ranking = ranking-1;
            questionList[ranking-2].question.Ranking = ranking;
            InitListViewByOrder();
        }
        //下降一名题目
        internal void DownQuestionDetail(int ranking)
        {
            // Ranking must be below the list count. With ranking 2, index 1 gets Ranking 3 and
            // index 2 gets Ranking 2; then the list is sorted and renumbered again.
            questionList[ranking-1].question.Ranking = ranking + 1;
            questionList[ranking].question.Ranking = ranking;
            InitListViewByOrder();
        }
    }
}
