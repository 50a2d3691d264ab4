/*
 * Shows the results of one teaching question inside its parent answer window. The two-argument
 * constructor stores the window and the question before InitData runs, and InitData reads both;
 * the parameterless constructor leaves them null and loads nothing. InitData fills the header and
 * time limits, shows the right answer and analysis only when the question's id is in the add-in's
 * sent-answer set, and then asks TeachingAdapter for answer statistics to fill the score rate and,
 * for type 3, a column chart. The button handlers close or minimize the parent window.
 */
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;
using AlroNex.Adapter;
using AlroNex.Util;
using System.Net.Http;
using Newtonsoft.Json;

namespace AlroNex.Controls.Teaching
{
    /// <summary>
    /// BlankQuestionAnswerCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class BlankQuestionAnswerCtrl : UserControl
    {
        public AlroNex.Windows.Teaching.BlankAnswerInfoWindow parentwindow;
        public AlroNex.Data.XmlQuestion.TeachingQuestion inquestion;
        public BlankQuestionAnswerCtrl()
        {
            InitializeComponent();
        }
        public BlankQuestionAnswerCtrl(AlroNex.Windows.Teaching.BlankAnswerInfoWindow parent, AlroNex.Data.XmlQuestion.TeachingQuestion question)
        {
            InitializeComponent();
            this.parentwindow = parent;
            this.inquestion = question;
            InitData();
        }
        // 数据初始化
        private void InitData()
        {
            try
            {
                //主要属性，类型分数
                string qtitle = this.inquestion.Ranking + "." + QuestionUtil.GetQuestionType(inquestion.QuestionType) + "（" + inquestion.Score + "分）";
                // Builds the heading from ranking, type name and score, e.g. ranking 2 and score 5
                // give "2.<type name>（5分）".
                this.questiontypelabel.Content = qtitle;

                //显示描述
                if (inquestion.AnswerTimeLimit == 0)
                {
                    // A limit of 0 means the answer time is unlimited.
                    this.answertimelimitlabel.Content = "答题限时：不限时";
                }
                else
                {
                    this.answertimelimitlabel.Content = "答题限时：" + inquestion.AnswerTimeLimit;
                }
                // A minimum of 0 is shown as not set rather than as zero.
                if (inquestion.MinAnswerTime != 0)
                {
                    this.minanswertimelabel.Content = "最少答题时间：" + inquestion.MinAnswerTime;
                }
                else
                {
                    this.minanswertimelabel.Content = "最少答题时间：未设置";
                }
                // The null check keeps ContainsKey from running on a missing set; when the id is
                // absent, the answer and analysis controls keep whatever the XAML gave them.
                if (Globals.ThisAddIn.SendAnswerSet != null)
                {
                    if (Globals.ThisAddIn.SendAnswerSet.ContainsKey(this.inquestion.AddInQuestionId))
                    {
                        string righttext = "";
                        //显示正确答案
                        //判断一下类型，如果是多选这种有序号字符串，已经做好标识了
                        if (inquestion.QuestionType == 3)
                        {
                            // Type 3 answers are split into a list and joined back with commas and
                            // no trailing comma, so ["A","C"] becomes "A,C".
                            List<string> righttextlist = AlroNex.Util.StringUtil.stringToArray(inquestion.RightAnswer);
                            for (var i = 0; i < righttextlist.Count; i++)
                            {
                                string item = righttextlist[i];
                                if (i != righttextlist.Count - 1)
                                {
                                    righttext = righttext + item + ",";
                                }
                                else
                                {
                                    righttext = righttext + item;
                                }
                            }
                            this.RightAnswer.Text = righttext;
                        }
                        else
                        {
                            // The text is cleared first so GetContentImage fills an empty control;
                            // the third argument differs by target (1 content, 2 answer, 3
                            // analysis).
                            this.RightAnswer.Text = "";
                            AlroNex.Util.QuestionUtil.GetContentImage(this.RightAnswer, inquestion.RightAnswer, 2, this.inquestion.AddInQuestionId);
                        }
                        AlroNex.Util.QuestionUtil.GetContentImage(this.QuestionAnalysis, inquestion.Analysis, 3, this.inquestion.AddInQuestionId);
                    }
                }
                // The question content is loaded whether or not the answer is shown.
                AlroNex.Util.QuestionUtil.GetContentImage(this.QuestionContent, inquestion.QuestionContent, 1, this.inquestion.AddInQuestionId);
                //加载图表
                TeachingAdapter.GetQuestionAnswerDataList(inquestion.AddInQuestionId, Globals.ThisAddIn.teachingid, inquestion.QuestionType, delegate (bool result, AlroNex.Entity.AnswerInfo answerinfo, string error)
                {
                    // On success the score rate is shown as a percentage, e.g. scorerate 0.75
                    // gives "得分率75%"; on failure the adapter's error text is shown in a message
                    // window.
                    if (result)
                    {
                        if (inquestion.QuestionType == 3)
                        {
                            ChartUtil chart = new ChartUtil();
                            // Only the first series and its first data set are charted, so both
                            // must exist in the returned AnswerInfo.
                            chart.CreateChartColumn(this.Chart, "答题人数", answerinfo.series[0].xAxis, answerinfo.series[0].datas[0].yData, answerinfo.series[0].datas[0].datashow);
                        }
                        //得分分数展示
                        this.ratelabel.Content = "得分率" + (answerinfo.scorerate * 100) + "%";
                    }
                    else
                    {
                        new AlroNex.Windows.Alert.MessageWindow(3, error).Show();
                    }
                });
            }
            catch (System.Exception e)
            {
                // Exceptions thrown in InitData are logged with message and stack trace instead of
                // being rethrown, leaving the control partly filled.
                AlroNex.Adapter.ErrorAdapter.saveerror("error", "BlankQuestionAnswerCtrl.xaml.cs", e.Message, e.StackTrace);
            }

        }
        #region 按钮事件
        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.parentwindow.Close();
        }

        private void MinClick(object sender, RoutedEventArgs e)
        {
            this.parentwindow.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }
        #endregion

        /// <summary>
        /// The back button does the same as the close button and closes the whole parent window.
        /// </summary>
        private void backbutton_Click(object sender, RoutedEventArgs e)
        {
            this.parentwindow.Close();
        }
    }
}
