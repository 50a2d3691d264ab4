/*
 * Provides the editor for one question of type 6 whose correct answers form a list of rows. One
 * constructor starts a new question with one blank answer row; the other fills every field from an
 * existing question and adds one row per stored answer. Answer rows are QuestionAnswerCtrl
 * instances that call back into deleteAnswer. The commit handler validates the inputs, writes them
 * into liejuQuestion, saves through XmlQuestion.saveQuestion, closes the parent window and
 * refreshes the question area. Event handlers do nothing until isinited is set, so changes made
 * during setup do not trigger them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using AlroNex.Adapter;
using AlroNex.Constant;
using AlroNex.Data;
using static AlroNex.Data.XmlQuestion;
using AlroNex.Util;
using AlroNex.Windows.Alert;
using AlroNex.Windows.Prepare;

namespace AlroNex.Controls.Prepare
{
    /// <summary>
    /// LiejuQuestionCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class LiejuQuestionCtrl : UserControl
    {
        private LiejuQuestionWindow parentwindow;
        /// <summary>
        /// The question being edited; the new-question constructor keeps this blank instance, and
        /// the edit constructor replaces it once every field is filled.
        /// </summary>
        private TeachingQuestion liejuQuestion = new TeachingQuestion();
        /// <summary>
        /// As in SimpleQuestionCtrl: the checkbox and text events raised during setup are ignored.
        /// </summary>
        private bool isinited = false;
        /// <summary>
        /// True only for the editing constructor; it stops commit from assigning a new ranking.
        /// </summary>
        private bool isedit = false;

        internal LiejuQuestionCtrl(LiejuQuestionWindow parentwindow)
        {
            this.InitializeComponent();
            this.parentwindow = parentwindow;
            // The first row is numbered 1; each new row takes the current row count plus one.
            AnswerPanel.Children.Add(new QuestionAnswerCtrl(1, "", this));
            isinited = true;
        }
        internal LiejuQuestionCtrl(LiejuQuestionWindow parentwindow, TeachingQuestion liejuQuestion)
        {
            this.InitializeComponent();
            this.parentwindow = parentwindow;
            isedit = true;
            try
            {
                // isinited is still false here, so the checkbox changes below fire handlers that
                // do nothing. That is why this constructor sets the boxes' visibility itself.
                Score.Text = liejuQuestion.Score.ToString();
                if (liejuQuestion.AnswerTimeLimit != 0)
                {
                    AnswerLimitCheckBox.IsChecked = true;
                    AnswerNotLimitCheckBox.IsChecked = false;
                    AnswerTimeLimit.Text = liejuQuestion.AnswerTimeLimit.ToString();
                    AnswerTimeLimit.Visibility = Visibility.Visible;
                    label3.Visibility = Visibility.Visible;
                }
                if (liejuQuestion.MinAnswerTime != 0)
                {
                    MinNotSetCheckBox.IsChecked = false;
                    MinSetCheckBox.IsChecked = true;
                    MinAnswerTime.Text = liejuQuestion.MinAnswerTime.ToString();
                    MinAnswerTime.Visibility = Visibility.Visible;
                    label4.Visibility = Visibility.Visible;
                }
                label.Content = "编辑题目";
                QuestionUtil.SetRichTextBoxContent(this.ContentBox, liejuQuestion.QuestionContent, liejuQuestion.AddInQuestionId, 1);
                QuestionUtil.SetRichTextBoxContent(this.AnalysisBox, liejuQuestion.Analysis, liejuQuestion.AddInQuestionId, 3);
                // 答案：每个答案一行
                foreach (string answer in (liejuQuestion.RightAnswer ?? "").Split(new string[] { ApiConstant.RIGHT_ANSWER_STRING_SPLIT }, StringSplitOptions.None))
                {
                    // A null answer gives one blank row. Because empty segments are kept, "a",
                    // separator, "", separator, "b" gives three rows, the middle one blank.
                    AnswerPanel.Children.Add(new QuestionAnswerCtrl(AnswerPanel.Children.Count + 1, answer, this));
                }
                this.liejuQuestion = liejuQuestion;
                isinited = true;
                // Both hints are hidden because the stem and analysis were just loaded. If any
                // step above throws, the error is logged, isinited stays false and the blank
                // question is kept.
                this.label5.Visibility = Visibility.Hidden;
                this.label6.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "LiejuQuestionCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }

        private void AddAnswerClick(object sender, RoutedEventArgs e)
        {
            AnswerPanel.Children.Add(new QuestionAnswerCtrl(AnswerPanel.Children.Count + 1, "", this));
        }

        /// <summary>
        /// Removes the answer row with this index and numbers the remaining rows 1, 2, 3...
        /// </summary>
        public void deleteAnswer(string answerindex)
        {
            // The row to remove is found by its displayed number. The loop must stop after the
            // removal, because changing the collection while enumerating it throws.
            foreach (QuestionAnswerCtrl ctrl in AnswerPanel.Children)
            {
                if (ctrl.answerindex.Text == answerindex)
                {
                    AnswerPanel.Children.Remove(ctrl);
                    break;
                }
            }
            // Renumbers the remaining rows so the next added row, at Count + 1, gets a unique
            // number. For example, deleting "2" from rows 1, 2 and 3 leaves rows 1 and 2, the old
            // 3 becoming 2.
            for (int i = 0; i < AnswerPanel.Children.Count; i++)
            {
                ((QuestionAnswerCtrl)AnswerPanel.Children[i]).answerindex.Text = (i + 1) + "";
            }
        }

        private void ContentImageClick(object sender, RoutedEventArgs e)
        {
            // label6 is the stem's hint, and label5 (below) is the analysis hint.
            showDialog(ContentBox, label6);
        }
        private void AnalysisImageClick(object sender, RoutedEventArgs e)
        {
            showDialog(AnalysisBox, label5);
        }
        /// <summary>
        /// Inserts a picture at the caret of box and hides its hint label, as in SimpleQuestionCtrl.
        /// </summary>
        private void showDialog(RichTextBox box, Label hint)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = "静态图片(*.jpg;*.png)|*.jpg;*.png";
                dialog.FilterIndex = 0;
                dialog.RestoreDirectory = true;
                dialog.Multiselect = false;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string picPath = dialog.FileName;
                    // Files over 1048576 bytes (1 MiB) are refused before any image is loaded.
                    if (new System.IO.FileInfo(picPath).Length > 1048576)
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
                    // A picture larger than 200 in either dimension is shown at a fifth of its
                    // size, for example 1000x500 becomes 200x100; smaller pictures keep their
                    // natural size.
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
                    // This constructor inserts the picture into the box's document at the
                    // selection start.
                    new InlineUIContainer(image, box.Selection.Start);
                    hint.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "LiejuQuestionCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Same checks and messages as SimpleQuestionCtrl (time limit, score, minimum time, stem),
        /// then at least one non-blank answer.
        /// </summary>
        private void CommitButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The type and the slide id and index are taken from Globals.ThisAddIn at commit
                // time, so an edited question is stored against the current slide.
                liejuQuestion.QuestionType = 6;
                liejuQuestion.PPTSlideId = Globals.ThisAddIn.pptslideid;
                liejuQuestion.SlideIndex = Globals.ThisAddIn.pptslideindex;
                // The checks run in order: time limit, score, minimum time, stem, then answers. A
                // value accepted before a later check fails has already been written to
                // liejuQuestion.
                if (AnswerLimitCheckBox.IsChecked == true)
                {
                    try
                    {
                        // Convert.ToInt16 throws for text that is not a number or lies outside
                        // -32768 to 32767, which lands in the format-error branch.
                        if (Convert.ToInt16(AnswerTimeLimit.Text) < 0)
                        {
                            MessageWindow messageWindow = new MessageWindow(2, "答题限时不能小于0！");
                            AnswerTimeLimit.Text = liejuQuestion.AnswerTimeLimit.ToString();
                            messageWindow.Show();
                            return;
                        }
                        liejuQuestion.AnswerTimeLimit = Convert.ToInt16(AnswerTimeLimit.Text);
                    }
                    catch
                    {
                        MessageWindow messageWindow = new MessageWindow(3, "答题限时输入格式错误！");
                        AnswerTimeLimit.Text = liejuQuestion.AnswerTimeLimit.ToString();
                        messageWindow.Show();
                        return;
                    }
                }
                try
                {
                    // A blank score gets its own message; otherwise it must be 1 to 100. For
                    // example "0" and "101" give the range message, "abc" the format message, and
                    // each resets the box to the stored score.
                    if (StringUtil.IsBlank(Score.Text))
                    {
                        MessageWindow messageWindow = new MessageWindow(2, "分值不能为空！");
                        Score.Text = liejuQuestion.Score.ToString();
                        messageWindow.Show();
                        return;
                    }
                    if (Convert.ToInt16(Score.Text) > 100 || Convert.ToInt16(Score.Text) <= 0)
                    {
                        MessageWindow messageWindow = new MessageWindow(2, "分值不能大于100小于等于0！");
                        Score.Text = liejuQuestion.Score.ToString();
                        messageWindow.Show();
                        return;
                    }
                    liejuQuestion.Score = Convert.ToInt16(Score.Text);
                }
                catch
                {
                    MessageWindow messageWindow = new MessageWindow(3, "分值输入格式错误！");
                    Score.Text = liejuQuestion.Score.ToString();
                    messageWindow.Show();
                    return;
                }
                // Checked only while the minimum-time box is ticked; otherwise the stored value
                // stays, and it is already 0 if MinNotSet cleared it.
                if (MinSetCheckBox.IsChecked == true)
                {
                    try
                    {
                        if (Convert.ToInt16(MinAnswerTime.Text) < 0)
                        {
                            MessageWindow messageWindow = new MessageWindow(2, "最少答题时间不能小于0！");
                            MinAnswerTime.Text = liejuQuestion.MinAnswerTime.ToString();
                            messageWindow.Show();
                            return;
                        }
                        liejuQuestion.MinAnswerTime = Convert.ToInt16(MinAnswerTime.Text);
                    }
                    catch
                    {
                        MessageWindow messageWindow = new MessageWindow(3, "最少答题时间输入格式错误！");
                        MinAnswerTime.Text = liejuQuestion.MinAnswerTime.ToString();
                        messageWindow.Show();
                        return;
                    }
                }
                // Only a stem that is not blank is accepted; blank analysis is allowed and
                // replaced below.
                string content = QuestionUtil.GetRichTextBoxContent(ContentBox);
                if (StringUtil.IsBlank(content))
                {
                    MessageWindow messageWindow = new MessageWindow(3, "题干不能为空");
                    messageWindow.Show();
                    return;
                }
                // 答案：空白行不保存
                List<string> answers = new List<string>();
                foreach (QuestionAnswerCtrl ctrl in AnswerPanel.Children)
                {
                    if (!StringUtil.IsBlank(ctrl.answercontent.Text))
                    {
                        answers.Add(ctrl.answercontent.Text.Trim());
                    }
                }
                if (answers.Count == 0)
                {
                    MessageWindow messageWindow = new MessageWindow(2, "请至少填写一个答案！");
                    messageWindow.Show();
                    return;
                }
                liejuQuestion.QuestionContent = QuestionUtil.GetRealContent(content);
                // Rows are trimmed and blank rows skipped, then joined with the separator that the
                // edit constructor splits on. For example, rows "a", " " and " b " store "a",
                // separator, "b".
                liejuQuestion.RightAnswer = string.Join(ApiConstant.RIGHT_ANSWER_STRING_SPLIT, answers);
                string analcontent = QuestionUtil.GetRichTextBoxContent(AnalysisBox);
                if (StringUtil.IsBlank(analcontent))
                {
                    liejuQuestion.Analysis = "无";
                }
                else
                {
                    liejuQuestion.Analysis = QuestionUtil.GetRealContent(analcontent);
                }
                // Only a new question is numbered, as one more than the slide's current question
                // count; an edited question keeps its ranking.
                if (!isedit)
                {
                    liejuQuestion.Ranking = XmlQuestion.GetSlideQuestionCount(Globals.ThisAddIn.pptslideid) + 1;
                }
                // The question is saved first, then the window is closed, then the question area
                // is refreshed, so the refresh sees the saved question.
                XmlQuestion.saveQuestion(liejuQuestion);
                parentwindow.Close();
                Globals.ThisAddIn.refreshQuestionArea();
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "LiejuQuestionCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }
        private void CloseClick(object sender, RoutedEventArgs e)
        {
            parentwindow.Close();
        }
        private void MinClick(object sender, RoutedEventArgs e)
        {
            parentwindow.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }

        /// <summary>
        /// The two answer-time boxes act as a radio pair, as in SimpleQuestionCtrl.
        /// </summary>
        private void AnswerNotLimitCheck(object sender, RoutedEventArgs e)
        {
            // Unchecking this box checks its partner, whose handler then shows the limit box, so
            // the pair never ends up both unchecked. Choosing no limit sets the stored limit to 0
            // at once, before commit.
            if (isinited)
            {
                if (this.AnswerNotLimitCheckBox.IsChecked == false)
                {
                    this.AnswerLimitCheckBox.IsChecked = true;
                }
                else
                {
                    this.liejuQuestion.AnswerTimeLimit = 0;
                    this.AnswerTimeLimit.Visibility = Visibility.Hidden;
                    this.AnswerLimitCheckBox.IsChecked = false;
                    this.label3.Visibility = Visibility.Hidden;
                }
            }
        }
        private void AnswerLimitCheck(object sender, RoutedEventArgs e)
        {
            // Checking this box shows the limit box filled with the stored limit and unchecks the
            // partner; unchecking it checks the partner instead.
            if (isinited)
            {
                if (this.AnswerLimitCheckBox.IsChecked == false)
                {
                    this.AnswerNotLimitCheckBox.IsChecked = true;
                }
                else
                {
                    this.AnswerTimeLimit.Visibility = Visibility.Visible;
                    this.AnswerTimeLimit.Text = liejuQuestion.AnswerTimeLimit.ToString();
                    this.label3.Visibility = Visibility.Visible;
                    this.AnswerNotLimitCheckBox.IsChecked = false;
                }
            }
        }
        private void MinNotSet(object sender, RoutedEventArgs e)
        {
            // Works like AnswerNotLimitCheck for the minimum answer time: choosing "not set"
            // stores 0 at once and hides the input.
            if (isinited)
            {
                if (this.MinNotSetCheckBox.IsChecked == false)
                {
                    this.MinSetCheckBox.IsChecked = true;
                }
                else
                {
                    this.liejuQuestion.MinAnswerTime = 0;
                    this.MinAnswerTime.Visibility = Visibility.Hidden;
                    this.MinSetCheckBox.IsChecked = false;
                    this.label4.Visibility = Visibility.Hidden;
                }
            }
        }
        private void MinSet(object sender, RoutedEventArgs e)
        {
            // Shows the minimum-time box filled with the stored value, and unchecks the partner.
            if (isinited)
            {
                if (this.MinSetCheckBox.IsChecked == false)
                {
                    this.MinNotSetCheckBox.IsChecked = true;
                }
                else
                {
                    this.MinAnswerTime.Visibility = Visibility.Visible;
                    this.MinAnswerTime.Text = liejuQuestion.MinAnswerTime.ToString();
                    this.MinNotSetCheckBox.IsChecked = false;
                    this.label4.Visibility = Visibility.Visible;
                }
            }
        }

        private void ContentBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {
                // The hint shows again whenever the stem's text is empty or only whitespace.
                string question = new TextRange(ContentBox.Document.ContentStart, ContentBox.Document.ContentEnd).Text;
                this.label6.Visibility = question.Trim().Length == 0 ? Visibility.Visible : Visibility.Hidden;
            }
        }
        private void AnalysisBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {
                // The analysis hint follows the same rule as the stem hint.
                string analysis = new TextRange(AnalysisBox.Document.ContentStart, AnalysisBox.Document.ContentEnd).Text;
                this.label5.Visibility = analysis.Trim().Length == 0 ? Visibility.Visible : Visibility.Hidden;
            }
        }
    }
}
