/*
 * Provides the editor for single-answer choice questions, shown inside its parent window, for a
 * new question or for an existing one. Each option lives as a QuestionOptionCtrl in the options
 * list. The position of a control in that list matches the position of its letter in
 * optionindexarr, and RefreshOptions rebuilds the listBox from the sorted list after every add,
 * move, delete or right-answer change. The checkbox pairs and placeholder labels are only handled
 * once isinited is true. CommitButton_Click checks the form fields in order, writes them into
 * selectquestion, serializes the options to JSON, saves through XmlQuestion and closes the parent
 * window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Panuon.UI;
using AlroNex.Adapter;
using System.IO;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using Newtonsoft.Json.Linq;
using AlroNex.Data;
using static AlroNex.Data.XmlQuestion;
using AlroNex.Util;
using AlroNex.Windows.Alert;

namespace AlroNex.Controls.Prepare
{
    /// <summary>
    /// SelectQuestionCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class SelectQuestionCtrl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Maps a list position to an option letter, so an option list holds at most seven entries;
        /// e.g. position 2 is "C".
        /// </summary>
        private string[] optionindexarr = new string[] { "A", "B", "C", "D", "E", "F", "G" };

        //逻辑参数
        private bool isinited = false;
        /// <summary>
        /// Set only by the edit constructor; it keeps an existing question's Ranking when
        /// committing.
        /// </summary>
        private bool isedit = false;

        //父窗口
        public Windows.Prepare.SelectQuestionWindow parentwindow;

        //当前编辑选择题
        public TeachingQuestion selectquestion;

        //选项列表
        public List<QuestionOptionCtrl> options;

        //无选项构造函数
        public SelectQuestionCtrl()
        {
            // A new question starts empty, with options A and B, and A marked as the right answer
            // by InitOptions.
            selectquestion = new TeachingQuestion();
            InitializeComponent();
            isinited = true;
            InitOptions();
        }

        //有窗口无选项构造函数
        public SelectQuestionCtrl(Windows.Prepare.SelectQuestionWindow window)
        {
            // This constructor is the same as the parameterless one, except that it keeps the
            // parent window, which Close, Minimize, Cancel and Commit use.
            parentwindow = window;
            selectquestion = new TeachingQuestion();
            InitializeComponent();
            isinited = true;
            InitOptions();
        }

        //编辑时使用构造函数
        public SelectQuestionCtrl(Windows.Prepare.SelectQuestionWindow window, TeachingQuestion selectquestion)
        {
            parentwindow = window;
            InitializeComponent();
            isedit = true;
            InitializeWithQuestion(selectquestion);
        }

        //初始化选项
        private void InitOptions()
        {
            options = new List<QuestionOptionCtrl>();
            // Option A is created as the right answer, so a new question starts with a valid
            // answer.
            QuestionOptionCtrl ctrlA = new QuestionOptionCtrl(new QuestionOption("A", "", true), this, "A");
            ctrlA.refresh("A");
            QuestionOptionCtrl ctrlB = new QuestionOptionCtrl(new QuestionOption("B", "", false), this, "B");
            ctrlB.refresh("B");
            options.Add(ctrlA);
            options.Add(ctrlB);
            listBox.Items.Add(ctrlA);
            listBox.Items.Add(ctrlB);
        }

        public void RefreshOptions()
        {
            // The listBox is rebuilt from the list, so the list and not the listBox is the source
            // of truth.
            listBox.Items.Clear();
            // Sorting uses the control's default comparison, so the list order follows the letters
            // again after a swap.
            options.Sort();
            foreach (QuestionOptionCtrl ctrl in options)
            {
                // Every control receives the letter of the final option, e.g. "C" when three
                // options exist.
                ctrl.refresh(options.Last().option.optionindex);
                listBox.Items.Add(ctrl);
            }
        }

        internal void UpOption(string optionIndex)
        {
            // The letter's position in optionindexarr is also used as its position in options,
            // which holds only while the two stay aligned.
            int i = Array.IndexOf(optionindexarr, optionIndex);
            // Example: moving "C" up gives i = 2 and upedindex = 1, so C becomes B and the old B
            // becomes C.
            int upedindex = i - 1;   //获取被上移的位置
            QuestionOptionCtrl option = options[i];
            option.option.optionindex = optionindexarr[upedindex];
            option.OptionIndexButton.Content = optionindexarr[upedindex];
            QuestionOptionCtrl upoption = options[upedindex];
            upoption.option.optionindex = optionIndex;
            upoption.OptionIndexButton.Content = optionIndex;
            RefreshOptions();
        }

        /// <summary>
        /// Removes the control at the letter's position. The letters of the remaining options are
        /// not reassigned here, so deleting B from A, B, C leaves A and C.
        /// </summary>
        internal void DeleteOption(string optionIndex)
        {
            int i = Array.IndexOf(optionindexarr, optionIndex);
            options.Remove(options[i]);
            RefreshOptions();
        }

        /// <summary>
        /// Clears every isright flag before setting one, so at most one option is marked right.
        /// </summary>
        internal void SetRightOption(string optionIndex)
        {
            int i = Array.IndexOf(optionindexarr, optionIndex);
            foreach (QuestionOptionCtrl ctrl in options)
            {
                ctrl.option.isright = false;
            }
            QuestionOptionCtrl right = options[i];
            right.option.isright = true;
            RefreshOptions();
        }

        /// <summary>
        /// This is the mirror of UpOption: the option at i swaps letters with the one at i + 1, and
        /// the re-sort then swaps their places in the list.
        /// </summary>
        internal void DownOption(string optionIndex)
        {
            int i = Array.IndexOf(optionindexarr, optionIndex);
            int downindex = i + 1;   //获取被下移的位置
            QuestionOptionCtrl option = options[i];
            option.option.optionindex = optionindexarr[downindex];
            option.OptionIndexButton.Content = optionindexarr[downindex];
            QuestionOptionCtrl downoption = options[downindex];
            downoption.option.optionindex = optionIndex;
            downoption.OptionIndexButton.Content = optionIndex;
            RefreshOptions();
        }

        /// <summary>
        /// Fills the form from a stored question. A time value of 0 means no limit or no minimum,
        /// so those controls keep their XAML defaults.
        /// </summary>
        private void InitializeWithQuestion(TeachingQuestion selectquestion)
        {
            Score.Text = selectquestion.Score.ToString();
            if (selectquestion.AnswerTimeLimit != 0)
            {
                AnswerLimitCheckBox.IsChecked = true;
                AnswerNotLimitCheckBox.IsChecked = false;
                AnswerTimeLimit.Text = selectquestion.AnswerTimeLimit.ToString();
                AnswerTimeLimit.Visibility = Visibility.Visible;
                label3.Visibility = Visibility.Visible;
            }
            if (selectquestion.MinAnswerTime != 0)
            {
                MinNotSetCheckBox.IsChecked = false;
                MinSetCheckBox.IsChecked = true;
                MinAnswerTime.Text = selectquestion.MinAnswerTime.ToString();
                MinAnswerTime.Visibility = Visibility.Visible;
                label4.Visibility = Visibility.Visible;
            }
            label.Content = "编辑题目";
            // The last argument tells the helper which box it is filling: 1 for the question text,
            // 3 for the analysis.
            QuestionUtil.SetRichTextBoxContent(ContentBox, selectquestion.QuestionContent, selectquestion.AddInQuestionId, 1);
            QuestionUtil.SetRichTextBoxContent(AnalysisBox, selectquestion.Analysis, selectquestion.AddInQuestionId, 3);
            QuestionUtil.SetOptions(listBox, selectquestion.Options, this);
            // Only now does the field refer to the edited question, and Commit will overwrite this
            // same object.
            this.selectquestion = selectquestion;
            // label5 and label6 are the empty-box hints for the analysis and question boxes. They
            // are hidden because the boxes have just been filled.
            label5.Visibility = Visibility.Hidden;
            label6.Visibility = Visibility.Hidden;
            isinited = true;
        }

        /// <summary>
        /// 插入解析图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AnalysisImageClick(object sender, RoutedEventArgs e)
        {
            showDialog(2);
        }

        /// <summary>
        /// 插入题干图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentImageClick(object sender, RoutedEventArgs e)
        {
            showDialog(1);
        }
        /// <summary>
        /// boxtype 1 inserts into the question box; any other value inserts into the analysis box.
        /// </summary>
        void showDialog(int boxtype)
        {
            try
            {
                String fileName = "";
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "静态图片(*.jpg;*.png)|*.jpg;*.png";
                openFileDialog.FilterIndex = 0;
                openFileDialog.RestoreDirectory = true;
                //不可多选  
                openFileDialog.Multiselect = false;
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Only one file can be chosen, and nothing happens when the dialog is
                    // cancelled.
                    fileName = openFileDialog.FileName;
                    FileInfo f = new FileInfo(fileName);
                    //防止图片过大
                    if (f.Length > 1024 * 1024)
                    {
                        System.Windows.MessageBox.Show("图片过大！");
                        return;
                    }
                    // Files over 1 MiB (1,048,576 bytes) were rejected above with a message box.
                    System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                    System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                    image.IsEnabled = true;
                    bitmapImage.BeginInit();
                    bitmapImage.UriSource = new Uri(fileName, UriKind.Absolute);
                    bitmapImage.EndInit();
                    image.Source = bitmapImage;
                    // Images wider or taller than 100 are shown at a fifth of their size, e.g.
                    // 800×600 becomes 160×120. Smaller images keep their natural size.
                    if (bitmapImage.Height > 100 || bitmapImage.Width > 100)
                    {
                        image.Height = bitmapImage.Height * 0.2;
                        image.Width = bitmapImage.Width * 0.2;
                        image.Stretch = Stretch.UniformToFill;
                    }
                    else
                    {
                        image.Stretch = Stretch.None;
                    }

                    if (boxtype == 1)
                    {
                        // The InlineUIContainer constructor places the image at the caret. The new
                        // object needs no variable because the document now holds it.
                        new InlineUIContainer(image, ContentBox.Selection.Start);
                        label6.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        new InlineUIContainer(image, AnalysisBox.Selection.Start);
                        label5.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception ex)
            {

                // Any failure, such as an unreadable file, is logged and not shown to the user.
                ErrorAdapter.saveerror("error", "SelectQuestionCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// 点击确定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommitButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Type 1 marks a choice question. The slide id and index come from the add-in's
                // current slide.
                selectquestion.QuestionType = 1;
                selectquestion.PPTSlideId = Globals.ThisAddIn.pptslideid;
                selectquestion.SlideIndex = Globals.ThisAddIn.pptslideindex;
                if (AnswerLimitCheckBox.IsChecked == true)
                {
                    try
                    {
                        // Convert.ToInt16 throws on text that is not a number, or on values
                        // outside -32768..32767. The catch then shows a format error.
                        if (Convert.ToInt16(AnswerTimeLimit.Text) < 0)
                        {
                            MessageWindow window = new MessageWindow(2, "答题限时不能小于0！");
                            // After a rejected value, the box is reset to the stored value. Fields
                            // checked earlier may already have been written into selectquestion.
                            AnswerTimeLimit.Text = selectquestion.AnswerTimeLimit + "";
                            window.Show();
                            return;
                        }
                        else
                        {
                            selectquestion.AnswerTimeLimit = Convert.ToInt16(AnswerTimeLimit.Text);
                        }

                    }
                    catch
                    {
                        MessageWindow window = new MessageWindow(3, "答题限时输入格式错误！");
                        AnswerTimeLimit.Text = selectquestion.AnswerTimeLimit + "";
                        window.Show();
                        return;
                    }
                }
                try
                {
                    if (StringUtil.IsBlank(Score.Text))
                    {
                        MessageWindow window = new MessageWindow(2, "分值不能为空！");
                        Score.Text = selectquestion.Score + "";
                        window.Show();
                        return;
                    }
                    // Accepted scores are 1 to 100. Example: "0" and "101" are rejected, "100" is
                    // stored.
                    if (Convert.ToInt16(Score.Text) > 100 || Convert.ToInt16(Score.Text) <= 0)
                    {
                        MessageWindow window = new MessageWindow(2, "分值不能大于100小于等于0！");
                        Score.Text = selectquestion.Score + "";
                        window.Show();
                        return;
                    }
                    else
                    {
                        selectquestion.Score = Convert.ToInt16(Score.Text);
                    }
                }
                catch
                {
                    MessageWindow window = new MessageWindow(3, "分值输入格式错误！");
                    Score.Text = selectquestion.Score + "";
                    window.Show();
                    return;
                }
                if (MinSetCheckBox.IsChecked == true)
                {
                    try
                    {
                        if (Convert.ToInt16(MinAnswerTime.Text) < 0)
                        {
                            MessageWindow window = new MessageWindow(2, "最少答题时间不能小于0！");
                            MinAnswerTime.Text = selectquestion.MinAnswerTime + "";
                            window.Show();
                            return;
                        }
                        else
                        {
                            selectquestion.MinAnswerTime = Convert.ToInt16(MinAnswerTime.Text);
                        }

                    }
                    catch
                    {
                        MessageWindow window = new MessageWindow(3, "最少答题时间输入格式错误！");
                        MinAnswerTime.Text = selectquestion.MinAnswerTime + "";
                        window.Show();
                        return;
                    }
                }
                // An empty question body stops the commit, while an empty analysis is stored as
                // "无".
                String content = QuestionUtil.GetRichTextBoxContent(ContentBox);
                if (StringUtil.IsBlank(content))
                {
                    MessageWindow window = new MessageWindow(3, "题干不能为空");
                    window.Show();
                    return;
                }
                else
                {
                    selectquestion.QuestionContent = QuestionUtil.GetRealContent(content);
                }
                String analysis = QuestionUtil.GetRichTextBoxContent(AnalysisBox);
                if (StringUtil.IsBlank(analysis)) selectquestion.Analysis = "无";
                else
                {
                    selectquestion.Analysis = QuestionUtil.GetRealContent(analysis);
                }
                List<QuestionOption> optionlist = new List<QuestionOption>();
                string rightanswerindex = "";
                // Each option needs content. If more than one option were flagged right, the last
                // one in list order would win.
                foreach (QuestionOptionCtrl ctrl in options)
                {
                    if (ctrl.option.isright) rightanswerindex = ctrl.option.optionindex;
                    if (StringUtil.IsBlank(ctrl.option.optioncontent))
                    {
                        MessageWindow window = new MessageWindow(3, "答案" + ctrl.option.optionindex + "没有答案内容");
                        window.Show();
                        return;
                    }
                    optionlist.Add(ctrl.option);
                }
                // Options are stored as a JSON array string built from the QuestionOption objects.
                JArray optionstr = JArray.FromObject(optionlist);
                selectquestion.Options = optionstr.ToString();
                if (!isedit)
                {
                    // A new question goes after the ones already on the slide: with 2 questions
                    // there, Ranking becomes 3. Edited questions keep their Ranking.
                    selectquestion.Ranking = XmlQuestion.GetSlideQuestionCount(Globals.ThisAddIn.pptslideid) + 1;
                }
                // Saving, closing and refreshing happen only when a right answer was found.
                // Otherwise, e.g. after the option marked right was deleted, a message is shown.
                if (rightanswerindex != "")
                {
                    selectquestion.RightAnswer = rightanswerindex;
                    XmlQuestion.saveQuestion(selectquestion);
                    parentwindow.Close();
                    Globals.ThisAddIn.refreshQuestionArea();
                }
                else
                {
                    new MessageWindow(3, "必须有一个正确答案").Show();
                }
            }
            catch (Exception ex)
            {
                // Errors from saving or closing are logged the same way as in showDialog.
                ErrorAdapter.saveerror("error", "SelectQuestionCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window without saving. The edited question object keeps any values that
            // an earlier failed commit had written into it.
            parentwindow.Close();
        }

        /// <summary>
        /// The two time-limit checkboxes act as a pair, and unchecking this one checks the other.
        /// Checking it clears the limit to 0 and hides the input and its label.
        /// </summary>
        private void AnswerNotLimitCheck(object sender, RoutedEventArgs e)
        {
            if (isinited)
            {
                if (AnswerNotLimitCheckBox.IsChecked == false) AnswerLimitCheckBox.IsChecked = true;
                else
                {
                    selectquestion.AnswerTimeLimit = 0;
                    AnswerTimeLimit.Visibility = Visibility.Hidden;
                    AnswerLimitCheckBox.IsChecked = false;
                    label3.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Checking "limit" also resets the stored limit to 0 and shows "0" in the box, so an
        /// earlier value is not kept.
        /// </summary>
        private void AnswerLimitCheck(object sender, RoutedEventArgs e)
        {
            if (isinited)
            {

                if (AnswerLimitCheckBox.IsChecked == false) AnswerNotLimitCheckBox.IsChecked = true;
                else
                {
                    selectquestion.AnswerTimeLimit = 0;
                    AnswerTimeLimit.Visibility = Visibility.Visible;
                    AnswerTimeLimit.Text = selectquestion.AnswerTimeLimit + "";
                    label3.Visibility = Visibility.Visible;
                    AnswerNotLimitCheckBox.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// This pair works like the time-limit pair, but for the minimum answer time.
        /// </summary>
        private void MinNotSet(object sender, RoutedEventArgs e)
        {
            if (isinited)
            {
                if (MinNotSetCheckBox.IsChecked == false) MinSetCheckBox.IsChecked = true;
                else
                {
                    selectquestion.MinAnswerTime = 0;
                    MinAnswerTime.Visibility = Visibility.Hidden;
                    MinSetCheckBox.IsChecked = false;
                    label4.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Checking "set" resets the stored minimum to 0 and shows "0", and the user then types the
        /// real value.
        /// </summary>
        private void MinSet(object sender, RoutedEventArgs e)
        {
            if (isinited)
            {

                if (MinSetCheckBox.IsChecked == false) MinNotSetCheckBox.IsChecked = true;
                else
                {
                    selectquestion.MinAnswerTime = 0;
                    MinAnswerTime.Visibility = Visibility.Visible;
                    MinAnswerTime.Text = "0";
                    MinNotSetCheckBox.IsChecked = false;
                    label4.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Shows the question-box hint whenever the box holds only whitespace, including after an
        /// image is deleted.
        /// </summary>
        private void ContentBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {
                // TextRange.Text returns only text. A box holding just an inserted image trims to
                // empty, so the hint shows again.
                TextRange textRange = new TextRange(ContentBox.Document.ContentStart, ContentBox.Document.ContentEnd);
                string text = textRange.Text;
                if (text.Trim().Length == 0)
                {
                    label6.Visibility = Visibility.Visible;
                }
                else
                {
                    label6.Visibility = Visibility.Hidden;
                }
            }


        }

        /// <summary>
        /// Does the same for the analysis box and its hint label5.
        /// </summary>
        private void AnalysisBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {
                TextRange textRange = new TextRange(AnalysisBox.Document.ContentStart, AnalysisBox.Document.ContentEnd);
                string text = textRange.Text;
                if (text.Trim().Length == 0)
                {
                    label5.Visibility = Visibility.Visible;
                }
                else
                {
                    label5.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// These TextChanged handlers take no action; the numbers are checked only on commit.
        /// </summary>
        private void Score_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {

            }
        }

        private void AnswerTimeLimit_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {

            }
        }

        private void MinAnswerTime_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {

            }

        }

        /// <summary>
        /// The new option takes the letter at position Count, e.g. D when three options exist. It
        /// starts with no content and is not right.
        /// </summary>
        private void AddOption(object sender, RoutedEventArgs e)
        {
            int currentcounter = options.Count();
            // Stops at the seven letters in optionindexarr.
            if (currentcounter >= optionindexarr.Count())
            {
                MessageWindow window1 = new MessageWindow(3, "选项数已达上限");
                window1.Show();
                return;
            }
            string optionindex = optionindexarr[currentcounter];
            QuestionOptionCtrl ctrl = new QuestionOptionCtrl(new QuestionOption(optionindex, "", false), this, optionindex);
            options.Add(ctrl);
            RefreshOptions();
        }

        /// <summary>
        /// Closing here, like Cancel, discards the form without saving.
        /// </summary>
        private void CloseClick(object sender, RoutedEventArgs e)
        {
            parentwindow.Close();
        }

        private void MinClick(object sender, RoutedEventArgs e)
        {
            // The value is a Windows Forms FormWindowState, so the parent window's WindowState
            // takes that type.
            parentwindow.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }
    }
}
