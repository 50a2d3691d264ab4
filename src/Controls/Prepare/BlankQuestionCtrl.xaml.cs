/*
 * Lets the user create or edit a fill-in-the-blank question (QuestionType 3) inside a
 * BlankQuestionWindow, working on a single TeachingQuestion held in blankquestion. The editing
 * constructor fills every control from an existing question, while the other two start from an
 * empty one. The user writes the stem and the analysis in two rich text boxes and can insert small
 * jpg or png images into either. The commit handler checks the time limit, score, minimum time,
 * stem and the answer taken from the stem, in that order, then saves through XmlQuestion, closes
 * the window and refreshes the add-in's question area. The isinited flag keeps checkbox and text
 * handlers inert while controls are being set up.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using AlroNex.Util;
using AlroNex.Data;
using static AlroNex.Data.XmlQuestion;
using System.Windows.Documents;
using MessageBox = System.Windows.Forms.MessageBox;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using AlroNex.Adapter;
using System.IO;
using AlroNex.Windows.Alert;
using AlroNex.Windows.Prepare;

namespace AlroNex.Controls.Prepare
{
    /// <summary>
    /// BlankQuestionCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class BlankQuestionCtrl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Stays false until setup finishes, so events raised by InitializeComponent or by the
        /// editing constructor setting IsChecked do nothing; if InitializeWithQuestion throws
        /// before setting it, it stays false and those handlers keep doing nothing.
        /// </summary>
        private bool isinited = false;
        /// <summary>
        /// True only for the editing constructor; the commit handler then keeps the question's
        /// existing Ranking instead of appending it to the slide.
        /// </summary>
        private bool isedit = false;

        /// <summary>
        /// Closed or minimised by the commit, close, minimise and cancel handlers; the
        /// parameterless constructor leaves it unset, so those handlers rely on it being assigned
        /// afterwards.
        /// </summary>
        public BlankQuestionWindow parentwindow;

        /// <summary>
        /// The question being built; validated values are written into it field by field during
        /// commit, and the checkbox handlers reset its time fields to 0.
        /// </summary>
        public TeachingQuestion blankquestion;

        public BlankQuestionCtrl()
        {
            // Created before InitializeComponent so the object exists before any control is built.
            blankquestion = new TeachingQuestion();
            InitializeComponent();
            isinited = true;
        }

        public BlankQuestionCtrl(BlankQuestionWindow window)
        {
            parentwindow = window;
            blankquestion = new TeachingQuestion();
            InitializeComponent();
            isinited = true;
        }

        /// <summary>
        /// Edit mode: blankquestion is only assigned inside InitializeWithQuestion, after the
        /// checkboxes have been set, so isinited is still false while their handlers fire.
        /// </summary>
        public BlankQuestionCtrl(BlankQuestionWindow window, TeachingQuestion blankquestion)
        {
            parentwindow = window;
            InitializeComponent();
            isedit = true;
            InitializeWithQuestion(blankquestion);
        }

        //根据传入的问题来初始化所有控件
        private void InitializeWithQuestion(TeachingQuestion blankquestion)
        {
            try
            {
                // A zero AnswerTimeLimit or MinAnswerTime means no limit, so the related checkbox
                // pair and fields are switched only for non-zero values and otherwise keep their
                // XAML defaults.
                Score.Text = blankquestion.Score.ToString();

                if (blankquestion.AnswerTimeLimit != 0)
                {
                    AnswerLimitCheckBox.IsChecked = true;
                    AnswerNotLimitCheckBox.IsChecked = false;
                    AnswerTimeLimit.Text = blankquestion.AnswerTimeLimit.ToString();
                    AnswerTimeLimit.Visibility = Visibility.Visible;
                    label3.Visibility = Visibility.Visible;
                }

                if (blankquestion.MinAnswerTime != 0)
                {
                    MinNotSetCheckBox.IsChecked = false;
                    MinSetCheckBox.IsChecked = true;
                    MinAnswerTime.Text = blankquestion.MinAnswerTime.ToString();
                    MinAnswerTime.Visibility = Visibility.Visible;
                    label4.Visibility = Visibility.Visible;
                }
                label.Content = "编辑题目";

                //初始化内容控件和解析控件
                QuestionUtil.SetRichTextBoxContent(ContentBox, blankquestion.QuestionContent, blankquestion.AddInQuestionId, 1);
                // Stem and analysis use different type arguments, 1 and 3, for the same question
                // id.
                QuestionUtil.SetRichTextBoxContent(AnalysisBox, blankquestion.Analysis, blankquestion.AddInQuestionId, 3);
                // Assigned after the controls are filled, then isinited is raised, so later
                // checkbox clicks act on this question.
                this.blankquestion = blankquestion;

                isinited = true;

                //如果问题中的富文本框有内容就隐藏验证控件
                label5.Visibility = Visibility.Hidden;
                // An existing question is assumed to have stem and analysis text, so both
                // empty-box warnings (label5 for analysis, label6 for stem) are hidden without
                // checking.
                label6.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "BlankQuestionCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }


        }

        //分析富文本框显示图片按钮触发事件
        private void AnalysisImageClick(object sender, RoutedEventArgs e)
        {
            // Any value other than 1 sends the image to the analysis box.
            showDialog(2);
        }

        //内容富文本框显示图片按钮触发事件
        private void ContentImageClick(object sender, RoutedEventArgs e)
        {
            showDialog(1);
        }

        //弹出选择图片的对话框，并把选中的图片加入到相应的富文本框中去
        private void showDialog(int boxtype)
        {
            try
            {

                string filename = "";
                OpenFileDialog dialog = new OpenFileDialog();            //列出本地图片供用户选择

                dialog.Filter = "静态图片(*.jpg;*.png)|*.jpg;*.png";
                dialog.FilterIndex = 0;
                dialog.RestoreDirectory = true;
                dialog.Multiselect = false;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    filename = dialog.FileName;

                    //判断图片大小小于1M
                    FileInfo fileInfo = new FileInfo(filename);
                    // 1048576 bytes is 1024 × 1024, so any file over one megabyte is rejected
                    // before it is loaded.
                    if (fileInfo.Length > 1048576)
                    {
                        System.Windows.MessageBox.Show("图片过大！");
                        return;
                    }

                    Image image = new Image();
                    BitmapImage bi = new BitmapImage();


                    image.IsEnabled = true;

                    bi.BeginInit();
                    bi.UriSource = new System.Uri(filename, UriKind.Absolute);


                    // EndInit loads the image from the file so its pixel size is known for the
                    // scaling check below.
                    bi.EndInit();

                    image.Source = bi;

                    //判断图片大小，如果过大就缩小一点
                    if (bi.Height > 100 || bi.Width > 100)
                    {
                        image.Height = bi.Height * 0.2;
                        image.Width = bi.Width * 0.2;
                        image.Stretch = System.Windows.Media.Stretch.UniformToFill;
                    }
                    else
                    {
                        image.Stretch = System.Windows.Media.Stretch.None;
                    }

                    if (boxtype == 1)
                    {
                        //将图片加到内容富文本框中
                        InlineUIContainer charcontainer = new InlineUIContainer(image, ContentBox.Selection.Start);
                        // The stem now has content, so its empty warning is hidden.
                        label6.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        //将图片加到解析富文本框中
                        InlineUIContainer charcontainer = new InlineUIContainer(image, AnalysisBox.Selection.Start);
                        label5.Visibility = Visibility.Hidden;
                    }

                }
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "BlankQuestionCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }

        private void CommitButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //题目类型为填空题
                blankquestion.QuestionType = 3;

                blankquestion.PPTSlideId = Globals.ThisAddIn.pptslideid;

                blankquestion.SlideIndex = Globals.ThisAddIn.pptslideindex;

                //答题限时验证
                if ((bool)AnswerLimitCheckBox.IsChecked)
                {
                    try
                    {
                        // Convert.ToInt16 throws for non-numeric text or values outside
                        // −32768..32767, and the catch below reports both as a format error; each
                        // failure puts the stored value back in the box and stops the commit.
                        if (Convert.ToInt16(AnswerTimeLimit.Text) < 0)
                        {
                            MessageWindow alert = new MessageWindow(2, "答题限时不能小于0！");
                            AnswerTimeLimit.Text = blankquestion.AnswerTimeLimit.ToString();
                            alert.Show();
                            return;
                        }
                        else
                        {
                            blankquestion.AnswerTimeLimit = Convert.ToInt16(AnswerTimeLimit.Text);
                        }
                    }
                    catch
                    {
                        MessageWindow alert = new MessageWindow(3, "答题限时输入格式错误！");
                        AnswerTimeLimit.Text = blankquestion.AnswerTimeLimit.ToString();
                        alert.Show();
                        return;
                    }

                }

                //分值验证
                try
                {
                    // A text that StringUtil.IsBlank accepts gets the empty-score message before
                    // conversion is attempted.
                    if (StringUtil.IsBlank(Score.Text))
                    {
                        MessageWindow alert = new MessageWindow(2, "分值不能为空！");
                        Score.Text = blankquestion.Score.ToString();
                        alert.Show();
                        return;
                    }
                    else if (Convert.ToInt16(Score.Text) > 100 || Convert.ToInt16(Score.Text) <= 0)
                    {
                        MessageWindow alert = new MessageWindow(2, "分值不能大于100小于等于0！");
                        Score.Text = blankquestion.Score.ToString();
                        alert.Show();
                        return;
                    }
                    else
                    {
                        blankquestion.Score = Convert.ToInt16(Score.Text);
                    }
                }
                catch
                {
                    MessageWindow alert = new MessageWindow(3, "分值输入格式错误！");
                    Score.Text = blankquestion.Score.ToString();
                    alert.Show();
                    return;
                }

                //最小答题时间验证
                if ((bool)MinSetCheckBox.IsChecked)
                {
                    try
                    {
                        if (Convert.ToInt16(MinAnswerTime.Text) < 0)
                        {
                            MessageWindow alert = new MessageWindow(2, "最少答题时间不能小于0！");
                            MinAnswerTime.Text = blankquestion.MinAnswerTime.ToString();
                            alert.Show();
                            return;
                        }
                        else
                        {
                            blankquestion.MinAnswerTime = Convert.ToInt16(MinAnswerTime.Text);
                        }
                    }
                    catch
                    {
                        MessageWindow alert = new MessageWindow(3, "最少答题时间输入格式错误！");
                        MinAnswerTime.Text = blankquestion.MinAnswerTime.ToString();
                        alert.Show();
                        return;

                    }

                }

                // The stem text from this box is read before the answer is taken out of it, and
                // the answer check only runs once the stem is non-empty.
                String Content = QuestionUtil.GetRichTextBoxContent(ContentBox);


                //如果题目没有内容的话就提醒用户输入
                if (StringUtil.IsBlank(Content))
                {
                    MessageWindow alert = new MessageWindow(3, "题干不能为空");
                    alert.Show();
                    return;
                }

                //正确答案验证
                String RightAnswer = QuestionUtil.GetRightAnswer(Content);

                // An empty answer shows a message, while a null answer ends the commit silently
                // here.
                if (RightAnswer == "")
                {
                    MessageWindow alert = new MessageWindow(3, "正确答案不能为空");
                    alert.Show();
                    return;
                }
                if (RightAnswer == null)
                {
                    return;
                }

                // The question text stored is GetRealContent applied to the box content, not the
                // box content itself.
                blankquestion.QuestionContent = QuestionUtil.GetRealContent(Content);

                //如果答案解析没有内容就设置解析为“无”
                String Analysis = QuestionUtil.GetRichTextBoxContent(AnalysisBox);
                if (StringUtil.IsBlank(Analysis))
                {
                    blankquestion.Analysis = "无";
                }
                else
                {
                    blankquestion.Analysis = QuestionUtil.GetRealContent(Analysis);
                }

                //如果是编辑题目的话就不用改试题的顺序标记了
                if (!isedit)
                {
                    // A new question goes after the slide's existing ones, for example a slide
                    // with 2 questions gives Ranking 3.
                    blankquestion.Ranking = XmlQuestion.GetSlideQuestionCount(Globals.ThisAddIn.pptslideid) + 1;
                }

                // Empty and null answers have already returned above, so this branch is reached
                // only with a non-empty answer.
                if (RightAnswer != "")
                {
                    blankquestion.RightAnswer = RightAnswer;

                    //保存问题
                    XmlQuestion.saveQuestion(blankquestion);
                    parentwindow.Close();
                    Globals.ThisAddIn.refreshQuestionArea();
                }
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "BlankQuestionCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }

        //关闭当前窗口
        private void CloseClick(object sender, RoutedEventArgs e)
        {
            parentwindow.Close();
        }

        //当前窗口最小化
        private void MinClick(object sender, RoutedEventArgs e)
        {
            parentwindow.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }

        //答题时间限制复选框的状态变化
        private void AnswerNotLimitCheck(object sender, RoutedEventArgs e)
        {
            // The "no limit" and "limit" checkboxes act as a pair with opposite states: unchecking
            // one checks the other, and checking one clears the other.
            if (isinited)
            {
                if ((bool)AnswerNotLimitCheckBox.IsChecked == false)
                {
                    AnswerLimitCheckBox.IsChecked = true;
                }
                else
                {
                    // Choosing "no limit" sets the stored limit to 0, the value
                    // InitializeWithQuestion reads as unlimited, and hides the field and label3.
                    blankquestion.AnswerTimeLimit = 0;
                    AnswerTimeLimit.Visibility = Visibility.Hidden;
                    AnswerLimitCheckBox.IsChecked = false;
                    label3.Visibility = Visibility.Hidden;
                }
            }

        }

        private void AnswerLimitCheck(object sender, RoutedEventArgs e)
        {
            if (isinited)
            {
                if ((bool)AnswerLimitCheckBox.IsChecked == false)
                {
                    AnswerNotLimitCheckBox.IsChecked = true;
                }
                else
                {
                    // Turning on a limit starts from 0, so the field shows "0" until the user
                    // types a value, which commit then validates.
                    blankquestion.AnswerTimeLimit = 0;
                    AnswerTimeLimit.Visibility = Visibility.Visible;
                    AnswerTimeLimit.Text = blankquestion.AnswerTimeLimit.ToString();
                    label3.Visibility = Visibility.Visible;
                    AnswerNotLimitCheckBox.IsChecked = false;
                }

            }
        }

        private void MinNotSet(object sender, RoutedEventArgs e)
        {
            if (isinited)
            {
                if ((bool)MinNotSetCheckBox.IsChecked == false)
                {
                    MinSetCheckBox.IsChecked = true;
                }
                else
                {
                    // Same pairing as the time-limit boxes; "not set" stores 0 and hides the field
                    // and label4.
                    blankquestion.MinAnswerTime = 0;
                    MinAnswerTime.Visibility = Visibility.Hidden;
                    MinSetCheckBox.IsChecked = false;
                    label4.Visibility = Visibility.Hidden;
                }
            }
        }

        private void MinSet(object sender, RoutedEventArgs e)
        {
            if (isinited)
            {
                if ((bool)MinSetCheckBox.IsChecked == false)
                {
                    MinNotSetCheckBox.IsChecked = true;
                }
                else
                {
                    // Turning the minimum time on starts the field and the stored value at 0.
                    blankquestion.MinAnswerTime = 0;
                    MinAnswerTime.Visibility = Visibility.Visible;
                    MinAnswerTime.Text = "0";
                    MinNotSetCheckBox.IsChecked = false;
                    label4.Visibility = Visibility.Visible;
                }
            }
        }

        //内容富文本框的验证控件，检测富文本框是否有内容，内容为空时显示控件
        private void ContentBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {
                // The range covers the whole document; Trim is needed because an empty
                // FlowDocument's text can still hold line-break characters.
                TextRange text = new TextRange(ContentBox.Document.ContentStart, ContentBox.Document.ContentEnd);
                string content = text.Text;
                if (content.Trim().Length == 0)
                {
                    // label6 is the empty-stem warning and is shown only while the box has no
                    // visible text; an inserted image alone is not text, so showDialog hides the
                    // label directly.
                    label6.Visibility = Visibility.Visible;
                }
                else
                {
                    label6.Visibility = Visibility.Hidden;
                }
            }
        }

        //解析富文本框的验证控件，检测富文本框是否有内容，内容为空时显示控件
        private void AnalysisBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {
                TextRange text = new TextRange(AnalysisBox.Document.ContentStart, AnalysisBox.Document.ContentEnd);
                string content = text.Text;
                if (content.Trim().Length == 0)
                {
                    // label5 is the empty-analysis warning; a blank analysis is still allowed and
                    // is saved as "无".
                    label5.Visibility = Visibility.Visible;
                }
                else
                {
                    label5.Visibility = Visibility.Hidden;
                }
            }
        }


        //分数文本框有变化时
        private void Score_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {

            }
        }

        //允许答题限时文本框有变化时
        private void AnswerTimeLimit_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {

            }
        }

        //最小答题时间文本框有变化时
        private void MinAnswerTime_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isinited)
            {

            }
        }

        //取消当前编辑的题目，关闭当前窗口
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes without saving; values already written into blankquestion by an earlier,
            // failed commit are not reset here.
            parentwindow.Close();
        }
    }
}
