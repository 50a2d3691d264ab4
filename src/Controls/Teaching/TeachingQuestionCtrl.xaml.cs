/*
 * Shows the questions attached to the slide currently being shown in the slideshow and lets the
 * presenter push them to the server one at a time or all at once, recall the last push, release
 * answers and open answer details. Each list row is a TeachingQuestionDetailCtrl that wraps a
 * TeachingQuestion. The row's IfSendQuestion and IfSendAnswer flags are kept in step with the
 * add-in's shared SendQuestionSet and SendAnswerSet, which map a question ID to the time it was
 * pushed or released. SendQuestionList keeps the push order for each slide, and recall works from
 * it. Button handlers call TeachingAdapter and update the shared records, row flags and selection
 * inside its callback. A one-second timer posts back through the captured SynchronizationContext
 * to refresh the elapsed-time label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using AlroNex.Windows.Teaching;
using AlroNex.Data;
using static AlroNex.Data.XmlQuestion;
using AlroNex.Util;
using AlroNex.Windows.Alert;
using AlroNex.Adapter;

using Newtonsoft.Json.Linq;


namespace AlroNex.Controls.Teaching
{
    /// <summary>
    /// TeachingQuestionCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class TeachingQuestionCtrl : UserControl
    {
        /// <summary>
        /// Owning window: the close and back buttons close it, the min button minimizes it, and it
        /// is passed on to the answer-detail windows.
        /// </summary>
        public TeachingQuestionWindow parentwindow;
        /// <summary>
        /// Drives the elapsed-time label once per second; only the constructor that takes a parent
        /// starts it, and both close paths stop it.
        /// </summary>
        public System.Timers.Timer t = new System.Timers.Timer(1000);//实例化Timer类，设置间隔时间为1S；   
        /// <summary>
        /// UI context captured in the constructor; timer ticks post through it so the label is
        /// written on the thread that owns the control.
        /// </summary>
        private SynchronizationContext m_SyncContext = null;
        /// <summary>
        /// Holds the thread started by the latest tick; each tick replaces it with a new one.
        /// </summary>
        private Thread answerThread = null;

        public TeachingQuestionCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the rows for the current slide before the timer starts, so the first tick already
        /// has rows to read.
        /// </summary>
        public TeachingQuestionCtrl(TeachingQuestionWindow parent)
        {
            InitializeComponent();
            parentwindow = parent;
            initListBox();
           
            t.Elapsed += new System.Timers.ElapsedEventHandler(Timer_TimesUp);//到达时间的时候执行事件；   
            t.AutoReset = true;//设置是执行一次（false）还是一直执行(true)；   

            // Current is read here, so this constructor must run on the UI thread for the later
            // Post calls to reach the controls.
            m_SyncContext = SynchronizationContext.Current;  
            
            t.Enabled = true;
            t.Start();
        }
        /// <summary>
        /// Rebuilds the rows from the active slideshow slide's questions and restores each
        /// question's sent flags from the shared records; setting SelectedIndex to 0 then lets
        /// listBox_SelectionChanged fill the detail panel. Any exception is logged and the list
        /// stays as far as it got.
        /// </summary>
        public void initListBox()
        {
            try
            {
                int slideid = Globals.ThisAddIn.Application.ActivePresentation.SlideShowWindow.View.Slide.SlideID;

                List<TeachingQuestion> questions = XmlQuestion.GetSlideQuestions(slideid);

                // The push and recall handlers repeat this sort, so they walk the questions in the
                // same order the list shows.
                questions.Sort();

                listBox.Items.Clear();
                foreach (TeachingQuestion question in questions)
                {
                    if (Globals.ThisAddIn.SendQuestionSet != null && Globals.ThisAddIn.SendQuestionSet.ContainsKey(question.AddInQuestionId))
                    {
                        question.IfSendQuestion = true;
                    }
                    // An answer can only be released for a pushed question, so a released answer
                    // also marks the question as pushed.
                    if (Globals.ThisAddIn.SendAnswerSet != null && Globals.ThisAddIn.SendAnswerSet.ContainsKey(question.AddInQuestionId))
                    {
                        question.IfSendAnswer = true;
                        question.IfSendQuestion = true;
                    }
                    TeachingQuestionDetailCtrl questionctrl = new TeachingQuestionDetailCtrl(question);
                    listBox.Items.Add(questionctrl);
                }
                listBox.SelectedIndex = 0;
            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "TeachingQuestionCtrl.xaml.cs", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Stops the timer before closing, so no further ticks post label updates to a closed
        /// window.
        /// </summary>
        private void CloseClick(object sender, RoutedEventArgs e)
        {
            t.Enabled = false;
            t.Stop();
            parentwindow.Close();
        }
        private void MinClick(object sender, RoutedEventArgs e)
        {
            // The parent takes Windows Forms window states.
            parentwindow.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }

        private void backbutton_Click(object sender, RoutedEventArgs e)
        {
            t.Enabled = false;
            t.Stop();
            parentwindow.Close();
        }

        /// <summary>
        /// Highlights only the selected row, fills the detail panel from its question, and enables
        /// the buttons according to the shared push and release records.
        /// </summary>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                // The items are the row controls themselves, so each one can be reset directly.
                foreach (TeachingQuestionDetailCtrl ctrl in listBox.Items)
                {
                    ctrl.UnSelected();
                }

                // When nothing is selected the cast yields null, and the next call throws into the
                // catch below, which logs it.
                TeachingQuestionDetailCtrl questionctrl = listBox.SelectedItem as TeachingQuestionDetailCtrl;
                questionctrl.Selected();

                TeachingQuestion question = questionctrl.inquestion;

                QuestionTypeBlock.Text = question.Ranking + "：" + QuestionUtil.GetQuestionType(question.QuestionType);

                QuestionContentBlock.Text = "";
                QuestionUtil.GetContentImage(QuestionContentBlock, question.QuestionContent, 1, question.AddInQuestionId);

                string scoretext = question.Score + "分";

                // Zero means no time limit; a limit of 30 adds a note of 30 seconds after the
                // score.
                if (question.AnswerTimeLimit != 0)
                {
                    scoretext += "    答题限时" + question.AnswerTimeLimit + "秒";
                }
                else
                {
                    scoretext += "   不限时";
                }

                // Zero means no minimum answer time has been set.
                if (question.MinAnswerTime != 0)
                {
                    scoretext += "    最少答题时间" + question.MinAnswerTime + "秒";
                }
                else
                {
                    scoretext += "    最少答题时间未设置";
                }

                ScoreBlock.Text = scoretext;

                OptionsBlock.Text = "";
                

                // Types 1 and 2 carry option lists, shown one option per entry; for other types
                // OptionsBlock stays empty.
                if (question.QuestionType == 1 || question.QuestionType == 2)
                {
                    List<QuestionOption> options = QuestionUtil.StringToOptions(question.Options);
                    string optiontext = "";
                    foreach(QuestionOption option in options)
                    {
                        optiontext += option.optionindex + "：" + option.optioncontent + "\n\n";
                    }
                    OptionsBlock.Text = optiontext;
                }



                //Key-value：key就是（强化版）小题ID
                if (Globals.ThisAddIn.SendAnswerSet.ContainsKey(questionctrl.inquestion.AddInQuestionId) || !Globals.ThisAddIn.SendQuestionSet.ContainsKey(questionctrl.inquestion.AddInQuestionId))
                {
                    // Answer release is enabled only for a question that has been pushed and whose
                    // answer has not yet been released.
                    SendAnswerQuestionButton.IsEnabled = false;
                }
                else
                {
                    SendAnswerQuestionButton.IsEnabled = true;
                }

                if (Globals.ThisAddIn.SendQuestionSet.ContainsKey(questionctrl.inquestion.AddInQuestionId))
                {
                    // Answer details become available once the question has been pushed.
                    AnswerDetailButton.IsEnabled = true;
                }
                else
                {
                    AnswerDetailButton.IsEnabled = false;
                }
            }
            catch (Exception ev)
            {
                Adapter.ErrorAdapter.saveerror("error", "TeachingQuestionCtrl.xaml.cs", ev.Message, ev.StackTrace);
            }
        }

        //推送下一题
        private void SendNextQuestionButton_Click(object sender, RoutedEventArgs e)
        {
            // Pushes the first question of the current slide, in sorted order, that is not yet in
            // SendQuestionSet. With questions A, B and C where A is already pushed, B is sent.
            try
            {
                int slideid = Globals.ThisAddIn.Application.ActivePresentation.SlideShowWindow.View.Slide.SlideID;

                List<TeachingQuestion> questions = XmlQuestion.GetSlideQuestions(slideid);

                questions.Sort();
                string tosendid = "";
                // With no push record at all, the first question is chosen; on a slide with no
                // questions, questions[0] throws and the catch logs it.
                if (Globals.ThisAddIn.SendQuestionSet == null)
                {
                    tosendid = questions[0].AddInQuestionId;
                }
                else
                {                 
                    foreach (TeachingQuestion question in questions)
                    {                      
                        if (!Globals.ThisAddIn.SendQuestionSet.ContainsKey(question.AddInQuestionId))
                        {
                            //发送小题
                            tosendid = question.AddInQuestionId;
                            break;
                        }
                    }
                }
                //没有小题需要推送
                if(tosendid=="")
                {
                    // An empty ID means every question on the slide has already been pushed.
                    MessageWindow window = new MessageWindow(3, "没有需要推送的小题！");
                    window.Show();
                    return;
                }

                // The callback records the push time, which SetTextSafePost uses for elapsed
                // seconds, and appends the ID to this slide's push order, which recall reads from.
                Adapter.TeachingAdapter.SendQuestion(tosendid, (bool result, string error) =>
                {
                    if (result)
                    {
                        Globals.ThisAddIn.SendQuestionSet.Add(tosendid, DateTime.Now);

                        // The slide's list keeps IDs in push order, and the recall handler removes
                        // its last entry.
                        if (!Globals.ThisAddIn.SendQuestionList.ContainsKey(slideid))
                        {
                            List<string> list = new List<string>();
                            list.Add(tosendid);
                            Globals.ThisAddIn.SendQuestionList.Add(slideid, list);
                        }
                        else
                        {
                            List<string> list = Globals.ThisAddIn.SendQuestionList[slideid];
                            list.Add(tosendid);
                        }

                        // Finds the pushed row, redraws it with the new flag and moves the
                        // selection to it.
                        for (int i = 0; i < listBox.Items.Count; i++)
                        {
                            TeachingQuestionDetailCtrl ctrl = listBox.Items[i] as TeachingQuestionDetailCtrl;
                            if (ctrl.inquestion.AddInQuestionId == tosendid)
                            {
                                ctrl.inquestion.IfSendQuestion = true;
                                ctrl.InitWithQuestion();
                                // Changing SelectedIndex to an index already selected raises no
                                // SelectionChanged, so an already selected row gets its highlight
                                // and buttons set by hand.
                                if (listBox.SelectedIndex == i)
                                {
                                    ctrl.Selected();
                                    SendAnswerQuestionButton.IsEnabled = true;
                                    AnswerDetailButton.IsEnabled = true;
                                }
                                if (listBox.SelectedIndex != i)
                                {
                                    // Changing the index raises SelectionChanged, which refreshes
                                    // the detail panel and buttons; Selected is then applied to
                                    // the row again.
                                    listBox.SelectedIndex = i;
                                    ctrl.Selected();
                                }
                            }
                        }

                    }
                    else
                    {
                        new MessageWindow(3, error).Show();
                    }
                });
            }
            catch (Exception ev)
            {
                Adapter.ErrorAdapter.saveerror("error", "TeachingQuestionCtrl.xaml.cs", ev.Message, ev.StackTrace);
            }
        }

        //撤回上题
        private void ReCallPrevQuestionButton_Click(object sender, RoutedEventArgs e)
        {
            // Recalls the most recently pushed question of the current slide: it takes the last ID
            // in SendQuestionList, asks the server to withdraw it and, on success, clears its push
            // and release records and row flags.
            try
            {
                int slideid = Globals.ThisAddIn.Application.ActivePresentation.SlideShowWindow.View.Slide.SlideID;

                List<TeachingQuestion> questions = XmlQuestion.GetSlideQuestions(slideid);

                questions.Sort();
                string tobackid = "";
                if (Globals.ThisAddIn.SendQuestionSet == null)
                {
                    MessageWindow window = new MessageWindow(3, "没有推送过小题！");
                    window.Show();
                }
                else
                {
                    if (!Globals.ThisAddIn.SendQuestionList.ContainsKey(slideid))
                    {
                        MessageWindow window = new MessageWindow(3, "没有推送过小题！");
                        window.Show();
                    }
                    else
                    {
                        // This is the list held in the shared record itself, so the RemoveAt below
                        // changes the shared push order.
                        var questionidlist = Globals.ThisAddIn.SendQuestionList[slideid];
                        if (questionidlist.Count == 0)
                        {
                            MessageWindow window = new MessageWindow(3, "没有推送过小题！");
                            window.Show();
                        }
                        else
                        {
                            tobackid = questionidlist.Last();
                            Adapter.TeachingAdapter.BackQuestion(tobackid, (bool result, string error) =>
                            {
                                if (result)
                                {
                                    Globals.ThisAddIn.SendQuestionSet.Remove(tobackid);
                                    // A recalled question also loses its answer release, so both
                                    // records are cleared.
                                    Globals.ThisAddIn.SendAnswerSet.Remove(tobackid);

                                    foreach (TeachingQuestionDetailCtrl ctrl in listBox.Items)
                                    {
                                        if (ctrl.inquestion.AddInQuestionId == tobackid)
                                        {
                                            ctrl.inquestion.IfSendQuestion = false;
                                            ctrl.inquestion.IfSendAnswer = false;
                                            ctrl.InitWithQuestion();
                                        }
                                    }

                                    // The ID is dropped only after the server confirms, so after a
                                    // failed recall the same question is tried again.
                                    questionidlist.RemoveAt(questionidlist.Count - 1);//移除推送过的ID记录
                                    if (questionidlist.Count > 0)
                                    {
                                        // Selects position Count−1. After recalling the third of
                                        // three pushed questions, two remain and index 1 is
                                        // selected; this matches the last pushed row when
                                        // questions were pushed in list order.
                                        listBox.SelectedIndex = questionidlist.Count - 1;
                                    }
                                    else //没有需要撤回的小题
                                    {
                                        // With nothing pushed on this slide any more, the first
                                        // row is highlighted and both buttons are disabled.
                                        TeachingQuestionDetailCtrl ctrl = listBox.Items[0] as TeachingQuestionDetailCtrl;
                                        ctrl.Selected();
                                        SendAnswerQuestionButton.IsEnabled = false;
                                        AnswerDetailButton.IsEnabled = false;
                                    }

                                }
                                else
                                {
                                    new MessageWindow(3, error).Show();
                                }
                            });
                        }
                    }
                }
            }
            catch (Exception ev)
            {
                Adapter.ErrorAdapter.saveerror("error", "TeachingQuestionCtrl.xaml.cs", ev.Message, ev.StackTrace);
            }
        }

        /// <summary>
        /// Pushes all questions of the slide in one request. It then marks every row as pushed,
        /// adds missing push times and IDs without duplicating existing ones, and selects the last
        /// row.
        /// </summary>
        private void SendAllQuestionButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int slideid = Globals.ThisAddIn.Application.ActivePresentation.SlideShowWindow.View.Slide.SlideID;
                int teachingid = Globals.ThisAddIn.teachingid;
                string fileid = XmlSystem.GetFileId();
                //检查是否有小题
                var count = XmlQuestion.GetSlideNoSendQuestionCountById(Globals.ThisAddIn.Application.ActivePresentation.SlideShowWindow.View.Slide.SlideID);
                // Counts the slide's questions not yet pushed; zero means there is nothing to
                // send.
                if( count == 0)
                {
                    MessageWindow window = new MessageWindow(3, "没有要推的小题！");
                    window.Show();
                    return;
                }

                Adapter.TeachingAdapter.BatchSendQuestion(slideid, teachingid, fileid, (bool result, string error) =>
                {
                    if (result)
                    {
                        foreach (TeachingQuestionDetailCtrl ctrl in listBox.Items)
                        {
                            ctrl.inquestion.IfSendQuestion = true;
                            ctrl.InitWithQuestion();
                            // Already pushed questions keep their earlier push time, so their
                            // elapsed time is not reset.
                            if (!Globals.ThisAddIn.SendQuestionSet.ContainsKey(ctrl.inquestion.AddInQuestionId))
                            {
                                Globals.ThisAddIn.SendQuestionSet.Add(ctrl.inquestion.AddInQuestionId, DateTime.Now);
                            }

                            if (Globals.ThisAddIn.SendQuestionList.ContainsKey(slideid))
                            {
                                List<string> list = Globals.ThisAddIn.SendQuestionList[slideid];
                                if (!list.Contains(ctrl.inquestion.AddInQuestionId))
                                {
                                    list.Add(ctrl.inquestion.AddInQuestionId);
                                }
                            }
                            else
                            {
                                List<string> list = new List<string>();
                                list.Add(ctrl.inquestion.AddInQuestionId);
                                Globals.ThisAddIn.SendQuestionList.Add(slideid, list);
                            }
                        }
                        //推送完毕，跳转到最后一道小题。
                        int count1 = XmlQuestion.GetSlideQuestionCount(slideid);
                        // Setting the index that is already selected raises no SelectionChanged,
                        // so the highlight is set by hand; with 4 questions and index 3 selected,
                        // row 3 is highlighted directly.
                        if(listBox.SelectedIndex == count1 - 1)
                        {
                            TeachingQuestionDetailCtrl ctrllast = listBox.Items[count1 - 1] as TeachingQuestionDetailCtrl;
                            ctrllast.Selected();                          
                        }
                        listBox.SelectedIndex = count1 - 1;
                        //更新按钮
                        SendAnswerQuestionButton.IsEnabled = true;
                        // Every question is now pushed and the last row is selected, so both the
                        // answer release and the details buttons apply.
                        AnswerDetailButton.IsEnabled = true;
                    }
                    else
                    {
                        new MessageWindow(3, error).Show();
                    }
                });
            }
            catch (Exception ev)
            {
                Adapter.ErrorAdapter.saveerror("error", "TeachingQuestionCtrl.xaml.cs", ev.Message, ev.StackTrace);
            }
        }

        /// <summary>
        /// Releases the answer for the selected question. The button is disabled first so a second
        /// click cannot send twice while waiting; on success it is not re-enabled, as the answer is
        /// now released; on failure it is enabled again while that row is still selected.
        /// </summary>
        private void SendAnswerQuestionButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SendAnswerQuestionButton.IsEnabled = false;
                int selectindex = listBox.SelectedIndex;
                TeachingQuestionDetailCtrl ctrl = listBox.SelectedItem as TeachingQuestionDetailCtrl;
                string addinquestionid = ctrl.inquestion.AddInQuestionId;
                // When the question has not been pushed, the button stays disabled until the next
                // selection change.
                if (Globals.ThisAddIn.SendQuestionSet == null || (!Globals.ThisAddIn.SendQuestionSet.ContainsKey(addinquestionid)))
                {
                    MessageWindow window = new MessageWindow(3, "还未推送小题！");
                    window.Show();
                }
                else
                {
                    Adapter.TeachingAdapter.SendAnswer(addinquestionid, (bool result, string error) =>
                    {
                        if (result)
                        {
                            ctrl.inquestion.IfSendAnswer = true;
                            ctrl.InitWithQuestion();
                            // The release time freezes the elapsed counter: SetTextSafePost then
                            // shows release time minus push time.
                            Globals.ThisAddIn.SendAnswerSet.Add(addinquestionid, DateTime.Now);
                            // Restores the selection by the index captured before the request,
                            // then reapplies the highlight that InitWithQuestion cleared.
                            listBox.SelectedIndex = selectindex;
                            ctrl.Selected();
                        }
                        else
                        {
                            // If the user moved to another row meanwhile, that row's state was
                            // already set by SelectionChanged, so the button is left alone.
                            SendAnswerQuestionButton.IsEnabled = listBox.SelectedItem == ctrl;
                            new MessageWindow(3, error).Show();
                        }
                    });
                }
            }
            catch(Exception ev)
            {
                Adapter.ErrorAdapter.saveerror("error", "TeachingQuestionCtrl.xaml.cs", ev.Message, ev.StackTrace);
            }
        }

        /// <summary>
        /// Runs on the tick's own thread; Post queues SetTextSafePost onto the captured UI context
        /// and returns at once. The receiver ignores the string argument.
        /// </summary>
        private void ThreadProcSafePost()
        {
            // 在异步线程Post执行结果更新
            m_SyncContext.Post(SetTextSafePost, "This text was set safely by SynchronizationContext-Post.");
        }

        /// <summary>
        /// Runs on the UI thread. Shows whole seconds since the selected question was pushed, or
        /// "not pushed". Pushed 7.6 s ago gives 7; once the answer is released, a release 5.2 s
        /// after the push shows 5 from then on.
        /// </summary>
        private void SetTextSafePost(object text)
        {
            TeachingQuestionDetailCtrl ctrl = listBox.SelectedItem as TeachingQuestionDetailCtrl;
            // No selection, or a selected question that is not pushed, falls through to the "not
            // pushed" text.
            if (ctrl != null && Globals.ThisAddIn.SendQuestionSet.ContainsKey(ctrl.inquestion.AddInQuestionId))
            {
                TimeSpan tempuse = new TimeSpan();
                
                if (Globals.ThisAddIn.SendAnswerSet.ContainsKey(ctrl.inquestion.AddInQuestionId))
                {
                    tempuse = Globals.ThisAddIn.SendAnswerSet[ctrl.inquestion.AddInQuestionId] - Globals.ThisAddIn.SendQuestionSet[ctrl.inquestion.AddInQuestionId];
                }
                else
                {
                    tempuse = DateTime.Now - Globals.ThisAddIn.SendQuestionSet[ctrl.inquestion.AddInQuestionId];
                    
                }

                // Math.Floor drops the fraction of a second before the value is cast to int.
                TimeButton.Content = "已进行" + (int)Math.Floor(tempuse.TotalSeconds) + "秒";                        
            }
            else
            {
                TimeButton.Content = "未推送";
            }
        }

        /// <summary>
        /// 时间到了，但是触发的是本线程事件，要让异步线程执行更新主线程代码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_TimesUp(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Each tick starts a new thread whose only work is the Post in ThreadProcSafePost.
            answerThread = new Thread(new ThreadStart(ThreadProcSafePost));
            answerThread.Start();
        }

        /// <summary>
        /// Opens a modal answer window and stores it in a shared field on the add-in. Types 1 and 2
        /// get AnswerInfoWindow with mode 1; all other types get BlankAnswerInfoWindow with mode 2.
        /// ShowDialog blocks until the window closes.
        /// </summary>
        private void AnswerDetailButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TeachingQuestionDetailCtrl ctrl = listBox.SelectedItem as TeachingQuestionDetailCtrl;
                if (ctrl.inquestion.QuestionType == 1 || ctrl.inquestion.QuestionType == 2)
                {
                    Globals.ThisAddIn.answerinfowindow = new AnswerInfoWindow(1, ctrl.inquestion, this.parentwindow);
                    Globals.ThisAddIn.answerinfowindow.ShowDialog();
                }
                else
                {
                    Globals.ThisAddIn.blankanswerinfowindow = new BlankAnswerInfoWindow(2, ctrl.inquestion, this.parentwindow);
                    Globals.ThisAddIn.blankanswerinfowindow.ShowDialog();
                }
            }
            catch(Exception ev)
            {
                Adapter.ErrorAdapter.saveerror("error", "TeachingQuestionCtrl.xaml.cs", ev.Message, ev.StackTrace);
            }
        }
    }
}
