/*
 * Shows students' chat threads for the current slide of a running slide show, and lets the teacher
 * reply to them and mark them handled through TeachingAdapter. InitData fetches the thread list,
 * filtered by a handled/unhandled check box, and rebuilds the user list, restoring the previously
 * selected row through selectindex. Selecting a row rebuilds the message pane from that user's
 * chat details. The parent-window constructor starts a 3-second timer whose ticks post InitData
 * back to the captured synchronization context, so the view refreshes itself and the effect of
 * each button appears on the next refresh. Closing or going back stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading;
using AlroNex.Adapter;
using AlroNex.Data;
using AlroNex.Entity;
using AlroNex.Util;
using AlroNex.Windows.Alert;
using AlroNex.Windows.Teaching;
namespace AlroNex.Controls.Teaching
{
    /// <summary>
    /// TeachingChatCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class TeachingChatCtrl : UserControl
    {
        /// <summary>
        /// Host window closed by the close and back buttons; only the one-argument constructor sets
        /// it.
        /// </summary>
        public TeachingChatWindow parentwindow;
        /// <summary>
        /// Auto-resetting 3000 ms timer that drives the periodic refresh; its Elapsed handler runs
        /// off the UI thread.
        /// </summary>
        public System.Timers.Timer t = new System.Timers.Timer(3000);
        /// <summary>
        /// Context of the thread that built the control, kept so refreshes can be posted back to
        /// it. It stays null with the parameterless constructor, which also never starts the timer.
        /// </summary>
        private System.Threading.SynchronizationContext m_SyncContext = null;
        /// <summary>
        /// Holds only the thread started by the most recent tick.
        /// </summary>
        private Thread answerThread = null;
        /// <summary>
        /// Index of the selected user row, kept across refreshes; it is -1 until a row is first
        /// selected.
        /// </summary>
        int selectindex = -1;

        public TeachingChatCtrl()
        {
            InitializeComponent();
        }

        public TeachingChatCtrl(TeachingChatWindow parent)
        {
            InitializeComponent();
            parentwindow = parent;
            t.Elapsed += new System.Timers.ElapsedEventHandler(Timer_TimesUp);
            t.AutoReset = true;
            // Captured here, on the constructing thread, before the timer starts, because every
            // tick posts to it.
            m_SyncContext = SynchronizationContext.Current;
            t.Enabled = true;
            t.Start();
            InitData();
        }

        private void InitData()
        {
            try
            {
                // Chats are fetched per slide, using the slide currently showing in the active
                // presentation's slide show.
                int slideid = Globals.ThisAddIn.Application.ActivePresentation.SlideShowWindow.View.Slide.SlideID;
                // A checked box requests status 1 and an unchecked one status 2; each user's
                // status below uses the same codes.
                int status = DealStatusCheck.IsChecked == true ? 1 : 2;
                TeachingAdapter.GetStudentChatList(slideid, status, Globals.ThisAddIn.teachingid, (result, userlist, error) =>
                {
                    if (result)
                    {
                        // Clearing the list raises SelectionChanged with no selected item, which
                        // the handler ignores, so selectindex survives the rebuild.
                        listBox.Items.Clear();
                        talkListBox.Items.Clear();
                        bool flag = false;
                        foreach (User item in userlist)
                        {
                            TeachingChatUserDetail tcud = new TeachingChatUserDetail(item);
                            listBox.Items.Add(tcud);
                            if (item.status == 1)
                            {
                                flag = true;
                            }
                        }

                        // Bulk handling is enabled only when at least one listed user has status
                        // 1; an empty list ends up disabled as well.
                        if (userlist.Count == 0)
                        {
                            AllDealButton.IsEnabled = false;
                        }
                        else if (!flag)
                        {
                            AllDealButton.IsEnabled = false;
                        }
                        else {
                            AllDealButton.IsEnabled = true;
                        }

                        // On the first load selectindex is -1, so setting SelectedIndex to 0 fires
                        // listBox_SelectionChanged, which stores 0 in selectindex; the next line
                        // then assigns 0 again. Later refreshes skip this branch and reselect the
                        // remembered row, so row 2, for example, stays selected.
                        if (selectindex == -1)
                        {
                            listBox.SelectedIndex = 0;
                        }
                        listBox.SelectedIndex = selectindex;
                    }
                    else
                    {

                    }
                });
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "TeachingChatCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                TeachingChatUserDetail selectitem = listBox.SelectedItem as TeachingChatUserDetail;
                if (selectitem != null)
                {
                    // Every row is visually unselected first so that only the chosen one shows as
                    // selected.
                    for (int i = 0; i < listBox.Items.Count; i++)
                    {
                        TeachingChatUserDetail tcud = listBox.Items[i] as TeachingChatUserDetail;
                        tcud.UnSelected();
                    }

                    selectitem.Selected();

                    // Status 2 disables handling of a single thread; any other status enables it.
                    if (selectitem.chatUser.status == 2)
                    {
                        DealButton.IsEnabled = false;
                    }
                    else
                    {
                        DealButton.IsEnabled = true;
                    }

                    // Remembered so that InitData can reselect this row after the next refresh.
                    selectindex = listBox.SelectedIndex;
                    List<ChatList> chatdetails = selectitem.chatUser.chatdetails;
                    talkListBox.Items.Clear();
                    foreach (ChatList item in chatdetails)
                    {
                        // Messages from anyone other than the signed-in user use the student
                        // layout; the user's own messages use the teacher layout.
                        if (item.userid != Globals.ThisAddIn.userid)
                        {
                            talkListBox.Items.Add(new StudentChatDetailCtrl(item));
                        }
                        else
                        {
                            talkListBox.Items.Add(new TeachingChatDetail(item));
                        }
                    }
                    // Selects and scrolls to the last message so the newest one is visible.
                    talkListBox.SelectedIndex = chatdetails.Count - 1;
                    talkListBox.ScrollIntoView(talkListBox.SelectedItem);
                }
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "TeachingChatCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Re-fetches at once with the new status filter instead of waiting for the next timer
        /// tick.
        /// </summary>
        private void DealStatusChecked_Checked(object sender, RoutedEventArgs e)
        {
            InitData();
        }

        /// <summary>
        /// Sends the file id and teaching id to mark all threads handled. The result is not shown,
        /// so any change appears only when InitData next runs.
        /// </summary>
        private void AllDealButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TeachingAdapter.AllDealChat(XmlSystem.GetFileId(), Globals.ThisAddIn.teachingid, (result, error) =>
                {
                    if (result)
                    {

                    }
                    else
                    {

                    }
                });
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "TeachingChatCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Marks only the selected user's chat id as handled; as with bulk handling, the list
        /// changes only on the next refresh.
        /// </summary>
        private void DealButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TeachingChatUserDetail selectitem = listBox.SelectedItem as TeachingChatUserDetail;
                int chatid = selectitem.chatUser.chatid;
                TeachingAdapter.DealChat(chatid, (result, error) =>
                {
                    if (result)
                    {

                    }
                    else
                    {

                    }
                });
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "TeachingChatCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TeachingChatUserDetail selectitem = listBox.SelectedItem as TeachingChatUserDetail;
                int chatid = selectitem.chatUser.chatid;
                String chatcontent = ChatContentBox.Text;
                // Blank content is rejected locally with a message, and nothing is sent.
                if (StringUtil.IsBlank(chatcontent))
                {
                    MessageWindow messageWindow = new MessageWindow(1, "发送内容不能为空！");
                    messageWindow.Show();
                }
                else
                {
                    TeachingAdapter.ReplyChat(chatid, Globals.ThisAddIn.teachingid, Globals.ThisAddIn.userid, chatcontent, (result, error) =>
                    {
                        if (result)
                        {
                            // The box is cleared through the dispatcher because the callback may
                            // run off the UI thread. The reply itself appears in the pane when the
                            // next refresh rebuilds it.
                            this.Dispatcher.Invoke(() =>
                            {
                                ChatContentBox.Text = "";
                            });
                        }
                        else
                        {
                            new MessageWindow(3, error).Show();
                        }
                    });
                }

            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "TeachingChatCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }



        private void CloseClick(object sender, RoutedEventArgs e)
        {
            // The timer is stopped first so that no tick posts a refresh to a control whose window
            // is closing.
            t.Enabled = false;
            t.Stop();
            parentwindow.Close();
        }

        private void MinClick(object sender, RoutedEventArgs e)
        {
            parentwindow.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }

        private void backbutton_Click(object sender, RoutedEventArgs e)
        {
            // Same shutdown as CloseClick: the timer stops before the window closes.
            t.Enabled = false;
            t.Stop();
            parentwindow.Close();
        }

        /// <summary>
        /// Each tick starts a new thread whose only job is to post back to the captured context.
        /// </summary>
        private void Timer_TimesUp(object sender, System.Timers.ElapsedEventArgs e)
        {
            answerThread = new Thread(new ThreadStart(ThreadProcSafePost));
            answerThread.Start();
        }

        private void ThreadProcSafePost()
        {
            // The string argument reaches SetTextSafePost and is ignored there; only its InitData
            // call matters.
            m_SyncContext.Post(SetTextSafePost, "This text was set safely by SynchronizationContext-Post.");
        }

        private void SetTextSafePost(Object text)
        {
            InitData();
        }

        /// <summary>
        /// label6 acts as a placeholder and is visible only while the box is empty.
        /// </summary>
        private void ChatContentBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ChatContentBox.Text != "")
            {
                label6.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                label6.Visibility = System.Windows.Visibility.Visible;
            }
        }
    }
}
