/*
 * Provides the editor for one free-answer question (QuestionType 4): a score box, two optional
 * time settings and three rich text boxes for the stem, the right answer and the analysis. The
 * constructors either start a blank question or call InitializeWithQuestion to load an existing
 * one into the boxes. The isinited flag is shared by every event handler and stays false until
 * that setup is done, so events raised earlier are ignored. CommitButton_Click checks the inputs
 * in a fixed order, copies them onto simpleQuestion, saves it through XmlQuestion and then closes
 * the host window.
 */
using System;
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

namespace AlroNex.Controls.Prepare
{
    /// <summary>
    /// SimpleQuestionCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class SimpleQuestionCtrl : UserControl
    {
        /// <summary>
        /// Host window that Close, Minimize, Cancel and a successful commit act on; only the two
        /// constructors that take a window set it.
        /// </summary>
        private SimpleQuestionWindow parentwindow;
        /// <summary>
        /// The initializer keeps this non-null even if InitializeWithQuestion throws before it
        /// assigns the passed question.
        /// </summary>
        private TeachingQuestion simpleQuestion = new TeachingQuestion();
        /// <summary>
        /// Gate checked by every handler below; while false they return without touching the UI or
        /// the question, so events raised by InitializeComponent or by the loading code cannot undo
        /// its settings.
        /// </summary>
        private bool isinited = false;
        /// <summary>
        /// True only for the constructor that edits an existing question; on commit it decides
        /// whether a new Ranking is assigned.
        /// </summary>
        private bool isedit = false;
        public SimpleQuestionCtrl()
        {
            this.InitializeComponent();
            simpleQuestion = new TeachingQuestion();
            isinited = true;
        }
        public SimpleQuestionCtrl(SimpleQuestionWindow parentwindow)
        {
            this.InitializeComponent();
            simpleQuestion = new TeachingQuestion();
            this.parentwindow = parentwindow;
            isinited = true;
        }
        /// <summary>
        /// Edit mode: the passed question is not stored until InitializeWithQuestion succeeds, so
        /// if loading throws, the control keeps the fresh question from the field initializer and
        /// isinited stays false.
        /// </summary>
        public SimpleQuestionCtrl(SimpleQuestionWindow parentwindow, TeachingQuestion simpleQuestion)
        {
            this.InitializeComponent();
            this.parentwindow = parentwindow;
            isedit = true;
            this.InitializeWithQuestion(simpleQuestion);
        }
        /// <summary>
        /// Copies a stored question into the controls, in this order: score, time settings, title,
        /// then the three rich text boxes; isinited is set last, so the checkbox handlers ignore
        /// the changes made here.
        /// </summary>
        private void InitializeWithQuestion(TeachingQuestion simpleQuestion)
        {
            try
            {
                Score.Text = simpleQuestion.Score.ToString();
                // A stored value of 0 means no limit; the default checkbox state and hidden input
                // are left as they are in that case.
                if (simpleQuestion.AnswerTimeLimit != 0)
                {
                    AnswerLimitCheckBox.IsChecked = true;
                    AnswerNotLimitCheckBox.IsChecked = false;
                    AnswerTimeLimit.Text = simpleQuestion.AnswerTimeLimit.ToString();
                    AnswerTimeLimit.Visibility = System.Windows.Visibility.Visible;
                    label3.Visibility = System.Windows.Visibility.Visible;
                }
                if (simpleQuestion.MinAnswerTime != 0)
                {
                    MinNotSetCheckBox.IsChecked = false;
                    MinSetCheckBox.IsChecked = true;
                    MinAnswerTime.Text = simpleQuestion.MinAnswerTime.ToString();
                    MinAnswerTime.Visibility = System.Windows.Visibility.Visible;
                    label4.Visibility = System.Windows.Visibility.Visible;
                }
                label.Content = "编辑题目";
                // The last argument differs per box (1 stem, 2 right answer, 3 analysis), so
                // QuestionUtil can tell the three contents apart under the same AddInQuestionId.
                QuestionUtil.SetRichTextBoxContent(this.ContentBox, simpleQuestion.QuestionContent,simpleQuestion.AddInQuestionId,1);
                QuestionUtil.SetRichTextBoxContent(this.RightAnswerBox, simpleQuestion.RightAnswer, simpleQuestion.AddInQuestionId, 2);
                QuestionUtil.SetRichTextBoxContent(this.AnalysisBox, simpleQuestion.Analysis, simpleQuestion.AddInQuestionId, 3);
                this.simpleQuestion = simpleQuestion;
                isinited = true;
                // The three placeholder labels are hidden because loaded boxes are taken to hold
                // content; later TextChanged events show them again if a box becomes blank.
                this.label5.Visibility = System.Windows.Visibility.Hidden;
                this.label6.Visibility = System.Windows.Visibility.Hidden;
                this.label7.Visibility = System.Windows.Visibility.Hidden;
            }catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "SimpleQuestionCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        
        }
        private void ContentImageClick(object sender, RoutedEventArgs e)
        {
            showDialog(1);
        }
        private void AnalysisImageClick(object sender, RoutedEventArgs e)
        {
            showDialog(2);
        }
        private void AnswerImageClick(object sender, RoutedEventArgs e)
        {
            showDialog(3);
        }
        /// <summary>
        /// Lets the user pick one JPG or PNG file and inserts it as an inline image at the
        /// selection start of the box selected by boxtype: 1 is the stem, 2 the analysis, and any
        /// other value the right answer.
        /// </summary>
        private void showDialog(int boxtype)
        {
            try
            {
                string picPath = "";
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = "静态图片(*.jpg;*.png)|*.jpg;*.png";
                dialog.FilterIndex = 0;
                dialog.RestoreDirectory = true;
                dialog.Multiselect = false;
                // A cancelled dialog leaves everything unchanged.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    picPath = dialog.FileName;
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(picPath);
                    // Files over 1048576 bytes (1 MiB) are rejected before any image is built; a
                    // 1048576-byte file is still accepted.
                    if (fileInfo.Length > 1048576)
                    {
                        System.Windows.MessageBox.Show("图片过大！");
                        return;
                    }
                    System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                    BitmapImage myPngImage = new BitmapImage();
                    image.IsEnabled = true;
                    myPngImage.BeginInit();
                    myPngImage.UriSource = new System.Uri(picPath, System.UriKind.Absolute);
                    myPngImage.EndInit();
                    image.Source = myPngImage;
                    // Images wider or taller than 200 are shown at 20% of their size, keeping the
                    // aspect ratio: 1000x600 becomes 200x120, and 150x300 (only the height exceeds
                    // 200) becomes 30x60. Smaller images are shown at natural size.
                    if (myPngImage.Height > 200 || myPngImage.Width > 200)
                    {
                        image.Height = myPngImage.Height * 0.2;
                        image.Width = myPngImage.Width * 0.2;
                        image.Stretch = System.Windows.Media.Stretch.UniformToFill;
                    }
                    else
                    {
                        image.Stretch = System.Windows.Media.Stretch.None;
                    }
                    if (boxtype == 1)
                    {
                        // The InlineUIContainer constructor that takes a position inserts itself
                        // into the document there, so the new object needs no variable; the box's
                        // placeholder label is then hidden.
                        new System.Windows.Documents.InlineUIContainer(image, ContentBox.Selection.Start);
                        label6.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else if(boxtype == 2)
                    {
                        new System.Windows.Documents.InlineUIContainer(image, AnalysisBox.Selection.Start);
                        label5.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        new System.Windows.Documents.InlineUIContainer(image, RightAnswerBox.Selection.Start);
                        label7.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }catch(Exception ex)
            {
                ErrorAdapter.saveerror("error", "SimpleQuestionCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }
        /// <summary>
        /// Validates in this order: answer time limit, score, minimum answer time, stem. The first
        /// failure shows a message, puts the field's last stored value back into its text box and
        /// returns without saving. Values that already passed are written onto simpleQuestion
        /// before a later check fails.
        /// </summary>
        private void CommitButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                simpleQuestion.QuestionType = 4;
                simpleQuestion.PPTSlideId = Globals.ThisAddIn.pptslideid;
                simpleQuestion.SlideIndex = Globals.ThisAddIn.pptslideindex;
                if (AnswerLimitCheckBox.IsChecked == true)
                {
                    try
                    {
                        // Convert.ToInt16 throws on text that is not a number or lies outside
                        // -32768..32767; the catch below turns that into the format-error message.
                        // Negative numbers get their own message.
                        if (Convert.ToInt16(AnswerTimeLimit.Text) < 0)
                            {
                            MessageWindow messageWindow = new MessageWindow(2, "答题限时不能小于0！");
                            AnswerTimeLimit.Text = simpleQuestion.AnswerTimeLimit.ToString();
                            messageWindow.Show();
                            return;
                        }
                        simpleQuestion.AnswerTimeLimit = Convert.ToInt16(AnswerTimeLimit.Text);
                    }catch
                    {
                        MessageWindow messageWindow = new MessageWindow(3, "答题限时输入格式错误！");
                        AnswerTimeLimit.Text = simpleQuestion.AnswerTimeLimit.ToString();
                        messageWindow.Show();
                        return;
                    }
                }
                try
                {
                    // Blank is checked before parsing so an empty score gets its own message
                    // instead of the format error.
                    if (StringUtil.IsBlank(Score.Text))
                    {
                        MessageWindow messageWindow = new MessageWindow(2, "分值不能为空！");
                        Score.Text = simpleQuestion.Score.ToString();
                        messageWindow.Show();
                        return;
                    }
                    // Accepted scores run from 1 to 100 inclusive: "100" passes, while "0", "-5"
                    // and "101" are rejected here and "abc" falls to the catch.
                    if (Convert.ToInt16(Score.Text) > 100 || Convert.ToInt16(Score.Text)<=0)
                    {
                        MessageWindow messageWindow = new MessageWindow(2, "分值不能大于100小于等于0！");
                        Score.Text = simpleQuestion.Score.ToString();
                        messageWindow.Show();
                        return;
                    }
                        simpleQuestion.Score = Convert.ToInt16(Score.Text);
                }
                catch
                {
                    MessageWindow messageWindow = new MessageWindow(3, "分值输入格式错误！");
                    Score.Text = simpleQuestion.Score.ToString();
                    messageWindow.Show();
                    return;
                }
                if (MinSetCheckBox.IsChecked == true)
                {
                    try
                    {
                        if (Convert.ToInt16(MinAnswerTime.Text) < 0)
                        {
                            MessageWindow messageWindow = new MessageWindow(2, "最少答题时间不能小于0！");
                            MinAnswerTime.Text = simpleQuestion.MinAnswerTime.ToString();
                            messageWindow.Show();
                            return;
                        }
                        simpleQuestion.MinAnswerTime = Convert.ToInt16(MinAnswerTime.Text);
                    }
                    catch
                    {
                        MessageWindow messageWindow = new MessageWindow(3, "最少答题时间输入格式错误！");
                        MinAnswerTime.Text = simpleQuestion.MinAnswerTime.ToString();
                        messageWindow.Show();
                        return;
                    }
                }
                // A blank stem stops the commit; the right answer may be blank and is saved as
                // whatever GetRealContent returns for it.
                string content = QuestionUtil.GetRichTextBoxContent(ContentBox);
                if (StringUtil.IsBlank(content))
                {
                    MessageWindow messageWindow = new MessageWindow(3, "题干不能为空");
                    messageWindow.Show();
                    return;
                }
                simpleQuestion.QuestionContent = QuestionUtil.GetRealContent(content);
                string rightcontent = QuestionUtil.GetRichTextBoxContent(RightAnswerBox);
                simpleQuestion.RightAnswer = QuestionUtil.GetRealContent(rightcontent);
                string analcontent = QuestionUtil.GetRichTextBoxContent(AnalysisBox);
                // A blank analysis is stored as a fixed placeholder string rather than as empty
                // content.
                if (StringUtil.IsBlank(analcontent))
                {
                    simpleQuestion.Analysis = "无";
                }else
                {
                    simpleQuestion.Analysis = QuestionUtil.GetRealContent(analcontent);
                }
                // New questions go after those already on the slide: with 2 saved there, Ranking
                // becomes 3. Edited questions keep their existing Ranking.
                if (!isedit)
                {
                    simpleQuestion.Ranking = Data.XmlQuestion.GetSlideQuestionCount(Globals.ThisAddIn.pptslideid) + 1;
                }
                // The window closes and the question area refreshes only after the save returns;
                // if anything in the try throws, the error is logged and the window stays open.
                XmlQuestion.saveQuestion(simpleQuestion);
                parentwindow.Close();
                Globals.ThisAddIn.refreshQuestionArea();
            }
            catch(Exception ex)
            {
                ErrorAdapter.saveerror("error", "SimpleQuestionCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
            
        }
        private void CloseClick(object sender, RoutedEventArgs e)
        {
            parentwindow.Close();
        }
        private void MinClick(object sender, RoutedEventArgs e)
        {
            // The host is a Windows Forms window, so its FormWindowState is used rather than the
            // WPF one.
            parentwindow.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            parentwindow.Close();
        }

        /// <summary>
        /// Makes the "no limit" and "limit" checkboxes behave as a pair. Unchecking this one checks
        /// the other, and checking it sets the stored limit to 0 at once, hides the input and
        /// unchecks the other box.
        /// </summary>
        private void AnswerNotLimitCheck(object sender, RoutedEventArgs e)
        {
            if (isinited)
            {
                // If the uncheck came from AnswerLimitCheck checking its own box, setting that box
                // to true again causes no change.
                if (this.AnswerNotLimitCheckBox.IsChecked == false)
                {
                    this.AnswerLimitCheckBox.IsChecked = true;
                }
                else
                {
                    this.simpleQuestion.AnswerTimeLimit = 0;
                    this.AnswerTimeLimit.Visibility = System.Windows.Visibility.Hidden;
                    this.AnswerLimitCheckBox.IsChecked = false;
                    this.label3.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// Mirror of AnswerNotLimitCheck. When checked, it shows the input filled with the stored
        /// limit, which is 0 after "no limit" was chosen, and unchecks the partner box.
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
                    this.AnswerTimeLimit.Visibility = System.Windows.Visibility.Visible;
                    this.AnswerTimeLimit.Text = simpleQuestion.AnswerTimeLimit.ToString();
                    this.label3.Visibility = System.Windows.Visibility.Visible;
                    this.AnswerNotLimitCheckBox.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// Same pairing for the minimum answer time: choosing "not set" zeroes the stored
        /// MinAnswerTime immediately, not at commit, and hides its input and label.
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
                    this.simpleQuestion.MinAnswerTime = 0;
                    this.MinAnswerTime.Visibility = System.Windows.Visibility.Hidden;
                    this.MinSetCheckBox.IsChecked = false;
                    this.label4.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// Checking "set" shows the minimum-time input filled with the stored value; the new value
        /// is only parsed and stored when the question is committed.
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
                    this.MinAnswerTime.Visibility = System.Windows.Visibility.Visible;
                    this.MinAnswerTime.Text = simpleQuestion.MinAnswerTime.ToString();
                    this.MinNotSetCheckBox.IsChecked = false;
                    this.label4.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Shows label6, the stem's placeholder, whenever the stem has no visible text. Trim covers
        /// whitespace and the paragraph break that TextRange.Text includes, so a box with only
        /// spaces or empty lines counts as empty.
        /// </summary>
        private void ContentBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {
                TextRange textRange = new TextRange(ContentBox.Document.ContentStart, ContentBox.Document.ContentEnd);
                string question = textRange.Text;
                if (question.Trim().Length == 0)
                {
                    this.label6.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.label6.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Same placeholder logic for the analysis box, which owns label5.
        /// </summary>
        private void AnalysisBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {
                TextRange textRange = new TextRange(AnalysisBox.Document.ContentStart, AnalysisBox.Document.ContentEnd);
                string question = textRange.Text;
                if (question.Trim().Length == 0)
                {
                    this.label5.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.label5.Visibility = System.Windows.Visibility.Hidden;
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
        /// Same placeholder logic for the right-answer box, which owns label7; the handler's name
        /// differs from the box it reads (RightAnswerBox).
        /// </summary>
        private void AnswerBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {
                TextRange textRange = new TextRange(RightAnswerBox.Document.ContentStart, RightAnswerBox.Document.ContentEnd);
                string answer = textRange.Text;
                if (answer.Trim().Length == 0)
                {
                    this.label7.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.label7.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }
    }
}
