/*
 * Shows the result of one choice question. The header labels are built from the question's own
 * fields, and the question content is rendered through QuestionUtil.GetContentImage. The analysis
 * is rendered the same way, but only when the question id is a key in SendAnswerSet. Per-option
 * answer data is then requested from TeachingAdapter, which fills the list box and the score rate.
 * Use the two-argument constructor: the parameterless one leaves both fields null and loads
 * nothing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlroNex.Adapter;
using AlroNex.Entity;
using AlroNex.Util;
using AlroNex.Windows.Teaching;
using static AlroNex.Data.XmlQuestion;
using Panuon.UI;

namespace AlroNex.Controls.Teaching
{
    /// <summary>
    /// SelectQuestionAnswerCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class SelectQuestionAnswerCtrl : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Host window that the close, minimize and back buttons act on.
        /// </summary>
        public AnswerInfoWindow parentwindow;
        /// <summary>
        /// Question being shown; InitData reads every label value from it.
        /// </summary>
        public TeachingQuestion inquestion;

        public SelectQuestionAnswerCtrl()
        {
            InitializeComponent();
        }

        public SelectQuestionAnswerCtrl(AnswerInfoWindow parent, TeachingQuestion question)
        {
            InitializeComponent();
            // Both fields must be set before InitData runs, because InitData reads inquestion and
            // the button handlers use parentwindow.
            parentwindow = parent;
            inquestion = question;
            InitData();
        }

        private void InitData()
        {
            try
            {
                //题型,限时,结束时间
                string questiontype = inquestion.Ranking + "." + QuestionUtil.GetQuestionType(inquestion.QuestionType) + "（" + inquestion.Score + "分）";
                questiontypelabel.Content = questiontype;

                // A limit of 0 is shown as no limit; any other value is shown as the bare number.
                if (inquestion.AnswerTimeLimit == 0)
                {
                    answertimelimitlabel.Content = "答题限时：不限时";
                }
                else
                {
                    answertimelimitlabel.Content = "答题限时：" + inquestion.AnswerTimeLimit;
                }

                // A minimum time of 0 counts as not set.
                if (inquestion.MinAnswerTime != 0)
                {
                    minanswertimelabel.Content = "最少答题时间：" + inquestion.MinAnswerTime;
                }
                else
                {
                    minanswertimelabel.Content = "最少答题时间：未设置";
                }

                //解析
                if (Globals.ThisAddIn.SendAnswerSet != null && Globals.ThisAddIn.SendAnswerSet.ContainsKey(inquestion.AddInQuestionId))
                {
                    // The analysis box is filled only for questions whose id is in SendAnswerSet;
                    // otherwise it is left as the XAML defines it.
                    QuestionUtil.GetContentImage(QuestionAnalysis, inquestion.Analysis, 3, inquestion.AddInQuestionId);
                }

                //题目
                QuestionUtil.GetContentImage(QuestionContent, inquestion.QuestionContent, 1,inquestion.AddInQuestionId);

                //正确答案和学生答案
                TeachingAdapter.GetQuestionAnswerDataList(inquestion.AddInQuestionId, Globals.ThisAddIn.teachingid, inquestion.QuestionType, (result, answerinfo, error) => {
                    // On failure the option list and score rate keep whatever they held, and the
                    // error is shown.
                    if (result)
                    {
                        // Per-option answer records returned for this question and teaching
                        // session.
                        List<OptionData> answerlist = answerinfo.optiondata;
                        //listview 选项
                        listBox.Items.Clear();

                        // Options is stored as a JSON array, so each option gets one row, in the
                        // stored order.
                        List<QuestionOption> list = JsonConvert.DeserializeObject<List<QuestionOption>>(inquestion.Options);
                        // The two branches differ only in the last flag passed to each option row:
                        // true here, false below.
                        if (Globals.ThisAddIn.SendAnswerSet != null && Globals.ThisAddIn.SendAnswerSet.ContainsKey(inquestion.AddInQuestionId))
                        {
                            foreach (QuestionOption qo in list)
                            {
                                listBox.Items.Add(new SelectAnswerDataDetail(answerlist, qo, inquestion.QuestionType,true));
                            }

                            foreach (OptionData od in answerlist)
                            {
                                // Only the first record whose answer text is "未答" gets an extra
                                // row, so the list holds at most one such row after the option
                                // rows.
                                if (od.answercontent == "未答")
                                {
                                    listBox.Items.Add(new SelectAnswerDataDetail(od, inquestion.QuestionType));
                                    break;
                                }
                            }
                        }
                        else
                        {
                            foreach (QuestionOption qo in list)
                            {
                                listBox.Items.Add(new SelectAnswerDataDetail(answerlist, qo, inquestion.QuestionType,false));
                            }

                            foreach (OptionData od in answerlist)
                            {
                                if (od.answercontent == "未答")
                                {
                                    listBox.Items.Add(new SelectAnswerDataDetail(od, inquestion.QuestionType));
                                    break;
                                }
                            }

                        }
                        // scorerate is a fraction scaled to a percentage: 0.75 gives "得分率75%".
                        ratelabel.Content = "得分率"+answerinfo.scorerate * 100 + "%";
                    }
                    else
                    {
                        //获取答案列表失败
                        new AlroNex.Windows.Alert.MessageWindow(3, error).Show();
                    }
                });
            }
            catch (Exception ex)
            {
                // Exceptions thrown in InitData are logged and not rethrown, so the control stays
                // open with whatever labels were already set.
                ErrorAdapter.saveerror("error", "SelectQuestionAnswerCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }

        private void CloseClick(object sender, System.Windows.RoutedEventArgs e)
        {
            parentwindow.Close();
        }

        private void MinClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // WindowState takes a Windows Forms value here, so the host window is minimized
            // through that enum.
            parentwindow.WindowState = FormWindowState.Minimized;
        }

        private void backbutton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Back does the same as close: it shuts the whole host window.
            parentwindow.Close();
        }

    }
}
