/*
 * Lets a user build or edit a multiple-choice question that may have several right answers, inside
 * a dialog window hosted by the add-in. The control holds a question object, a list of option
 * controls and a fixed run of letters from A to G. The option controls call back into UpOption,
 * DownOption, DeleteOption and SetRightOption, which change letters or right flags and then call
 * RefreshOptions to rebuild the list box. Two checkbox pairs switch the answer time limit and the
 * minimum answer time on or off, through handlers that stay idle until isinited is set. On commit
 * the inputs are checked in turn, the options and right answers are written as JSON, and the
 * question is saved for the current slide before the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AlroNex.Adapter;
using AlroNex.Data;
using static AlroNex.Data.XmlQuestion;
using AlroNex.Util;
using AlroNex.Windows.Alert;
using AlroNex.Windows.Prepare;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.Net.Http;
using System.Drawing;
using System.IO;
using System.Xml.Linq;

namespace AlroNex.Controls.Prepare
{
    /// <summary>
    /// MSelectQuestionCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class MSelectQuestionCtrl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Window that hosts this control; commit, cancel, close and minimize all act on it, and
        /// the parameterless constructor leaves it null.
        /// </summary>
        public MSelectQuestionWindow parentwindow;
        /// <summary>
        /// Question being built or edited; commit writes the checked inputs into it, and the
        /// checkbox handlers reset its time values to 0.
        /// </summary>
        public TeachingQuestion mselectquestion;
        /// <summary>
        /// Option controls in display order. The methods below turn a letter into a position in
        /// optionindexarr and read that position here, so they rely on the option at position n
        /// carrying the nth letter.
        /// </summary>
        public List<QuestionOptionCtrl> options;
        /// <summary>
        /// Letters that options can take; its seven entries cap how many options AddOption allows.
        /// </summary>
        string[] optionindexarr = { "A", "B", "C", "D", "E", "F", "G" };
        /// <summary>
        /// Stays false while the XAML loads and, when editing, while stored values are copied into
        /// the controls, so the checkbox handlers ignore the events that this setup raises.
        /// </summary>
        bool isinited = false;

        /// <summary>
        /// Set only by the editing constructor; when true the saved question keeps its Ranking,
        /// otherwise commit gives it a ranking after the slide's existing questions.
        /// </summary>
        bool isedit = false;

        /// <summary>
        /// Starts a new question with the two default options and no parent window.
        /// </summary>
        public MSelectQuestionCtrl()
        {
            this.mselectquestion = new TeachingQuestion();
            InitializeComponent();
            isinited = true;
            InitOptions();
        }

        /// <summary>
        /// Starts a new question inside the given window, with option A marked right and option B
        /// not.
        /// </summary>
        public MSelectQuestionCtrl(MSelectQuestionWindow window)
        {
            this.parentwindow = window;
            this.mselectquestion = new TeachingQuestion();
            InitializeComponent();
            isinited = true;
            InitOptions();
        }

        /// <summary>
        /// Opens an existing question for editing. isinited is set at the end of
        /// InitializeWithQuestion, so if that throws, the handlers stay idle.
        /// </summary>
        public MSelectQuestionCtrl(MSelectQuestionWindow window, TeachingQuestion mselectquestion)
        {
            this.parentwindow = window;
            InitializeComponent();
            isedit = true;
            InitializeWithQuestion(mselectquestion);
        }

        /// <summary>
        /// Both default options start with empty text and are added to the list and the list box
        /// directly, without going through RefreshOptions.
        /// </summary>
        private void InitOptions()
        {
            this.options = new List<QuestionOptionCtrl> { };
            var option1 = new QuestionOptionCtrl(new QuestionOption("A", "", true), this, "A");
            option1.refresh("A");
            var option2 = new QuestionOptionCtrl(new QuestionOption("B", "", false), this, "B");
            option2.refresh("B");
            this.options.Add(option1);
            this.options.Add(option2);
            this.listBox.Items.Add(option1);
            this.listBox.Items.Add(option2);
        }

        public void RefreshOptions()
        {
            // The list box is cleared and refilled so that its order follows the list after
            // sorting.
            this.listBox.Items.Clear();
            this.options.Sort();
            foreach(QuestionOptionCtrl option in this.options)
            {
                // Every option is refreshed with the letter of the last option; with options A, B
                // and C, each one receives "C".
                option.refresh(this.options.Last().option.optionindex);
                this.listBox.Items.Add(option);
            }
        }

        internal void UpOption(string optionIndex)
        {
            // Example for "C": index 2 and upindex 1. The option at 2 takes "B", the one at 1
            // takes "C", both buttons show their new letters, and the refresh re-sorts the list.
            int index = Array.IndexOf(optionindexarr, optionIndex);
            int upindex = index - 1;

            QuestionOptionCtrl option = this.options[index];
            option.option.optionindex = optionindexarr[upindex];
            option.OptionIndexButton.Content = optionindexarr[upindex];
            QuestionOptionCtrl upoption = this.options[upindex];
            upoption.option.optionindex = optionIndex;
            upoption.OptionIndexButton.Content = optionIndex;
            this.RefreshOptions();
        }

        internal void DeleteOption(string optionIndex)
        {
            // The option is removed by its position, which is found from its letter.
            int index = Array.IndexOf(optionindexarr, optionIndex);
            this.options.Remove(this.options[index]);
            this.RefreshOptions();
        }

        internal void SetRightOption(string optionIndex)
        {
            // Flips the right flag, so several options can be right at once, and a second click
            // clears it.
            int index = Array.IndexOf(optionindexarr, optionIndex);
            QuestionOptionCtrl option = this.options[index];
            option.option.isright = !option.option.isright;
            this.RefreshOptions();
        }

        internal void DownOption(string optionIndex)
        {
            // Mirror of UpOption. For "A", index is 0 and downindex is 1: option 0 takes "B" and
            // option 1 takes "A".
            int index = Array.IndexOf(optionindexarr, optionIndex);
            int downindex = index + 1;

            QuestionOptionCtrl option = this.options[index];
            option.option.optionindex = optionindexarr[downindex];
            option.OptionIndexButton.Content = optionindexarr[downindex];
            QuestionOptionCtrl downoption = this.options[downindex];
            downoption.option.optionindex = optionIndex;
            downoption.OptionIndexButton.Content = optionIndex;
            this.RefreshOptions();
        }

        private void InitializeWithQuestion(TeachingQuestion selectquestion)
        {
            try
            {
                // Copies the stored question into the controls. The limit boxes are switched only
                // for a nonzero value, so a zero leaves them as they are.
                this.Score.Text = selectquestion.Score.ToString();

                if (selectquestion.AnswerTimeLimit != 0)
                {
                    this.AnswerLimitCheckBox.IsChecked = true;
                    this.AnswerNotLimitCheckBox.IsChecked = false;
                    this.AnswerTimeLimit.Text = selectquestion.AnswerTimeLimit.ToString();
                    this.AnswerTimeLimit.Visibility = Visibility.Visible;
                    this.label3.Visibility = Visibility.Visible;
                }
                
                if (selectquestion.MinAnswerTime != 0) {
                    this.MinNotSetCheckBox.IsChecked = false;
                    this.MinSetCheckBox.IsChecked = true;
                    this.MinAnswerTime.Text = selectquestion.MinAnswerTime.ToString();
                    this.MinAnswerTime.Visibility = Visibility.Visible;
                    this.label4.Visibility = Visibility.Visible;
                }
                // The heading changes to the edit heading. The given question replaces the field,
                // so commit updates it in place. The hint labels are hidden because both boxes are
                // being filled.
                this.label.Content = "编辑题目"; 
                QuestionUtil.SetRichTextBoxContent(this.ContentBox, selectquestion.QuestionContent, selectquestion.AddInQuestionId, 1);
                QuestionUtil.SetRichTextBoxContent(this.AnalysisBox, selectquestion.Analysis, selectquestion.AddInQuestionId, 3);
                QuestionUtil.SetOptions(this.listBox, selectquestion.Options, this);
                this.mselectquestion = selectquestion;
                this.label5.Visibility = Visibility.Hidden;
                this.label6.Visibility = Visibility.Hidden;
                isinited = true;
            }
            catch (Exception e)
            {
                // Any error is logged and swallowed, which can leave the control partly filled and
                // isinited still false.
                ErrorAdapter.saveerror("error", "MSelectQuestionCtrl.xaml.cs", e.Message, e.StackTrace);
            }
        }


        private void AnalysisImageClick(object sender, RoutedEventArgs e)
        {
            showDialog(2);
        }

        private void ContentImageClick(object sender, RoutedEventArgs e)
        {
            showDialog(1);
        }


        /// <summary>
        /// boxtype 1 targets the content box; any other value targets the analysis box.
        /// </summary>
        private void showDialog(int boxtype)
        {
            try
            {
                string str_file = "";
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "静态图片(*.jpg;*.png)|*.jpg;*.png";
                dialog.FilterIndex = 0;
                dialog.RestoreDirectory = true;
                dialog.Multiselect = false;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    str_file = dialog.FileName;
                    FileInfo f = new FileInfo(str_file);
                    // 1048576 bytes is 1 MiB; a larger file is rejected before it is loaded.
                    if (f.Length > 1048576)
                    {
                        System.Windows.MessageBox.Show("图片过大！");
                        return;
                    }
                    System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                    BitmapImage bmimg = new BitmapImage();
                    image.IsEnabled = true;
                    // BeginInit and EndInit let UriSource be set before the bitmap loads, so its
                    // Width and Height are known afterwards.
                    bmimg.BeginInit();
                    bmimg.UriSource = new Uri(str_file, UriKind.Absolute);
                    bmimg.EndInit();
                    image.Source = bmimg;
                    // If either side is over 100, the image is shown at one fifth of its size: 800
                    // by 600 becomes 160 by 120. Smaller images keep their natural size.
                    if (bmimg.Height > 100 || bmimg.Width > 100)
                    {
                        image.Height = bmimg.Height * 0.2;
                        image.Width = bmimg.Width * 0.2;
                        image.Stretch = System.Windows.Media.Stretch.UniformToFill;
                    }
                    else
                    {
                        image.Stretch = System.Windows.Media.Stretch.None;
                    }
                    if (boxtype == 1)
                    {
                        // This InlineUIContainer constructor inserts the image at the selection
                        // start by itself; the hint label is hidden because the box now has
                        // content.
                        InlineUIContainer ui = new InlineUIContainer(image, this.ContentBox.Selection.Start);
                        this.label6.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        InlineUIContainer ui = new InlineUIContainer(image, this.AnalysisBox.Selection.Start);
                        this.label5.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch(Exception e) {
                ErrorAdapter.saveerror("error", "MSelectQuestionCtrl.xaml.cs", e.Message, e.StackTrace);
            }
        }

        private void CommitButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Type 2 is stored, with the slide id and index taken from the add-in's current
                // slide.
                mselectquestion.QuestionType = 2;
                mselectquestion.PPTSlideId = Globals.ThisAddIn.pptslideid;
                mselectquestion.SlideIndex = Globals.ThisAddIn.pptslideindex;

                // The limit is read only when the limit box is checked. Convert.ToInt16 throws on
                // text that is not a number or falls outside -32768 to 32767, and the catch
                // reports that as a format error. Rejected input is replaced by the last stored
                // value.
                if (this.AnswerLimitCheckBox.IsChecked == true)
                {
                    try {
                        if(Convert.ToInt16(this.AnswerTimeLimit.Text)<0)
                        {
                            MessageWindow msgWin = new MessageWindow(2, "答题限时不能小于0！");
                            this.AnswerTimeLimit.Text = mselectquestion.AnswerTimeLimit.ToString();
                            msgWin.Show();
                            return;
                        }
                        else
                        {
                            mselectquestion.AnswerTimeLimit = Convert.ToInt16(this.AnswerTimeLimit.Text);
                        }
                    }
                    catch
                    {
                        MessageWindow msgWin = new MessageWindow(3, "答题限时输入格式错误！");
                        this.AnswerTimeLimit.Text = mselectquestion.AnswerTimeLimit.ToString();
                        msgWin.Show();
                        return;
                    }
                }
                // A score must be 1 to 100, and a blank score gets its own message; "0" and "101"
                // are rejected, "100" is accepted.
                try
                {
                    if (AlroNex.Util.StringUtil.IsBlank(this.Score.Text))
                    {
                        MessageWindow msgWin = new MessageWindow(2, "分值不能为空！");
                        this.Score.Text = mselectquestion.Score.ToString();
                        msgWin.Show();
                        return;
                    }
                    else if ((Convert.ToInt16(this.Score.Text) > 100 || Convert.ToInt16(this.Score.Text) <= 0))
                    {
                        MessageWindow msgWin = new MessageWindow(2, "分值不能大于100小于等于0！");
                        this.Score.Text = mselectquestion.Score.ToString();
                        msgWin.Show();
                        return;
                    }
                    else
                    {
                        mselectquestion.Score = Convert.ToInt16(this.Score.Text);
                    }
                }
                catch
                {
                    MessageWindow msgWin = new MessageWindow(3, "分值输入格式错误！");
                    this.Score.Text = mselectquestion.Score.ToString();
                    msgWin.Show();
                    return;
                }

                // Same pattern as the time limit: checked only when enabled, negatives rejected,
                // bad text restored from the stored value.
                if (this.MinSetCheckBox.IsChecked == true)
                {
                    try
                    {
                        if (Convert.ToInt16(this.MinAnswerTime.Text) < 0)
                        {
                            MessageWindow msgWin = new MessageWindow(2, "最少答题时间不能小于0！");
                            this.MinAnswerTime.Text = mselectquestion.MinAnswerTime.ToString();
                            msgWin.Show();
                            return;
                        }
                        else
                        {
                            mselectquestion.MinAnswerTime = Convert.ToInt16(this.MinAnswerTime.Text);
                        }
                    }
                    catch
                    {
                        MessageWindow msgWin = new MessageWindow(3, "最少答题时间输入格式错误！");
                        this.MinAnswerTime.Text = mselectquestion.MinAnswerTime.ToString();
                        msgWin.Show();
                        return;
                    }
                }

                // Content is required; GetRealContent is applied to the box's content before it is
                // stored.
                string rtbcontent = QuestionUtil.GetRichTextBoxContent(this.ContentBox);
                if (StringUtil.IsBlank(rtbcontent))
                {
                    MessageWindow msgWin = new MessageWindow(3, "题干不能为空");
                    msgWin.Show();
                    return;
                }
                else
                {
                    this.mselectquestion.QuestionContent = QuestionUtil.GetRealContent(rtbcontent);
                }

                string analysiscontent = QuestionUtil.GetRichTextBoxContent(this.AnalysisBox);
                if (StringUtil.IsBlank(analysiscontent))
                {
                    // A blank analysis is stored as "无".
                    this.mselectquestion.Analysis = "无";
                }
                else
                {
                    this.mselectquestion.Analysis = QuestionUtil.GetRealContent(analysiscontent);
                }

                // Options are walked in list order, and each right one adds its letter; with A and
                // C right the list is ["A","C"]. An option with blank content stops the commit.
                // Fields already written earlier in this method stay on the question when a later
                // check returns.
                var optionlist = new List<QuestionOption> { };
                var rightanswerlist = new List<string> { };

                foreach (QuestionOptionCtrl option in this.options)
                {
                    if (option.option.isright)
                    {
                        rightanswerlist.Add(option.option.optionindex);
                    }
                    if (StringUtil.IsBlank(option.option.optioncontent))
                    {
                        MessageWindow msgWin = new MessageWindow(3, "答案" + option.option.optionindex + "没有答案内容");
                        msgWin.Show();
                        return;
                    }
                    optionlist.Add(option.option);
                }

                if (rightanswerlist.Count == 0)
                {
                    MessageWindow msgWin = new MessageWindow(3, "必须有至少一个正确答案");
                    msgWin.Show();
                    return;
                }

                // Newtonsoft's JArray.ToString writes indented JSON text into the question's
                // string fields.
                var rightarray = Newtonsoft.Json.Linq.JArray.FromObject(rightanswerlist);
                this.mselectquestion.RightAnswer = rightarray.ToString();

                var optionarray = Newtonsoft.Json.Linq.JArray.FromObject(optionlist);
                this.mselectquestion.Options = optionarray.ToString();

                if (!isedit)
                {
                    // A new question goes after the slide's existing questions; with two already
                    // there, its Ranking is 3.
                    mselectquestion.Ranking = XmlQuestion.GetSlideQuestionCount(Globals.ThisAddIn.pptslideid) + 1;
                }

                if (rightanswerlist.Count != 0)
                {
                    // Saves, closes the host window and then refreshes the add-in's question area.
                    XmlQuestion.saveQuestion(this. mselectquestion);
                    this.parentwindow.Close();
                    Globals.ThisAddIn.refreshQuestionArea();
                }
            }
            catch(Exception ex)
            {
                ErrorAdapter.saveerror("error", "MSelectQuestionCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes without saving; nothing is written to the question here.
            this.parentwindow.Close();
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.parentwindow.Close();
        }


        private void MinClick(object sender, RoutedEventArgs e)
        {
            // The host window takes a Windows Forms FormWindowState for its WindowState.
            this.parentwindow.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }


        /// <summary>
        /// The two answer-limit handlers work from each box's current state to keep one box of the
        /// pair checked. Clearing this box checks the other. Checking it stores 0 and hides the
        /// input and its label. Setting the other box raises that box's handler in turn.
        /// </summary>
        private void AnswerNotLimitCheck(object sender, RoutedEventArgs e)
        {
            if (isinited)
            {
                if (this.AnswerNotLimitCheckBox.IsChecked == false)
                {
                    this.AnswerLimitCheckBox.IsChecked = true;
                }
                else
                {
                    mselectquestion.AnswerTimeLimit = 0;
                    this.AnswerTimeLimit.Visibility = Visibility.Hidden;
                    this.AnswerLimitCheckBox.IsChecked = false;
                    this.label3.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Checking the limit box resets the stored limit to 0 and shows "0" in the input, so no
        /// earlier value carries over.
        /// </summary>
        private void AnswerLimitCheck(object sender, RoutedEventArgs e)
        {
            if (isinited)
            {
                if (this.AnswerLimitCheckBox.IsChecked == false)
                {
                    this.AnswerNotLimitCheckBox.IsChecked = true;
                }
                else
                {
                    mselectquestion.AnswerTimeLimit = 0;
                    this.AnswerTimeLimit.Visibility = Visibility.Visible;
                    this.AnswerTimeLimit.Text = mselectquestion.AnswerTimeLimit.ToString();
                    this.label3.Visibility = Visibility.Visible;
                    this.AnswerNotLimitCheckBox.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// Same pairing for the minimum time: clearing this box checks the set box, and checking it
        /// stores 0 and hides the input.
        /// </summary>
        private void MinNotSet(object sender, RoutedEventArgs e)
        {
            if (isinited)
            {
                if (this.MinNotSetCheckBox.IsChecked == false)
                {
                    this.MinSetCheckBox.IsChecked = true;
                }
                else
                {
                    mselectquestion.MinAnswerTime = 0;
                    this.MinAnswerTime.Visibility = Visibility.Hidden;
                    this.MinSetCheckBox.IsChecked = false;
                    this.label4.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Checking the set box stores 0, shows the input with "0" and clears the not-set box.
        /// </summary>
        private void MinSet(object sender, RoutedEventArgs e)
        {
            if (isinited)
            {
                if (this.MinSetCheckBox.IsChecked == false)
                {
                    this.MinNotSetCheckBox.IsChecked = true;
                }
                else
                {
                    mselectquestion.MinAnswerTime = 0;
                    this.MinAnswerTime.Visibility = Visibility.Visible;
                    this.MinAnswerTime.Text = "0";
                    this.MinNotSetCheckBox.IsChecked = false;
                    this.label4.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// The hint label6 is shown while the content box holds only whitespace and hidden once it
        /// has text.
        /// </summary>
        private void ContentBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {
                TextRange textRange = new TextRange(ContentBox.Document.ContentStart, ContentBox.Document.ContentEnd);
                string str = textRange.Text;
                if (str.Trim().Length == 0)
                {
                    this.label6.Visibility = Visibility.Visible;
                }
                else
                {
                    this.label6.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Same rule for the analysis box and its hint label5.
        /// </summary>
        private void AnalysisBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {
                TextRange textRange = new TextRange(AnalysisBox.Document.ContentStart, AnalysisBox.Document.ContentEnd);
                string str = textRange.Text;
                if (str.Trim().Length == 0)
                {
                    this.label5.Visibility = Visibility.Visible;
                }
                else
                {
                    this.label5.Visibility = Visibility.Hidden;
                }
            }
        }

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
        /// The next letter is the one at the current count, so three options give "D". At seven
        /// options, AddOption refuses. The new control reaches the list box through RefreshOptions.
        /// </summary>
        private void AddOption(object sender, RoutedEventArgs e)
        {
            int optioncount = this.options.Count();
            if (optioncount >= optionindexarr.Count())
            {
                MessageWindow msgWin = new MessageWindow(3, "选项数已达上限");
                msgWin.Show();
                return;
            }
            var nextoptionindex = optionindexarr[optioncount];

            var optioncontrol = new QuestionOptionCtrl(new QuestionOption(nextoptionindex, "", false), this, nextoptionindex);
            this.options.Add(optioncontrol);
            this.RefreshOptions();
        }
    }
}
