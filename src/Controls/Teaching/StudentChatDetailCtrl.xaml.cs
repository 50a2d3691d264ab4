/*
 * Shows one chat message as a student-side row: the ChatList constructor stores the message, then
 * fills the time label, the text block and the avatar. The avatar URL is the user id appended to a
 * local or a remote base, chosen by the add-in's islocal flag. Any failure while filling is logged
 * rather than thrown.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Net.Http;
using System.Diagnostics;

using Microsoft.Office.Core;

using System.Windows.Forms.Integration;
using Microsoft.Office.Tools;
using Microsoft.Office.Interop.PowerPoint;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AlroNex.Entity;
using AlroNex.Adapter;
using AlroNex.Constant;
using Globals = AlroNex.Globals;

namespace AlroNex.Controls.Teaching
{
    /// <summary>
    /// StudentChatDetailCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class StudentChatDetailCtrl : UserControl
    {
        public ChatList chat;

        /// <summary>
        /// Leaves chat null and the controls empty, since initData is not called here.
        /// </summary>
        public StudentChatDetailCtrl()
        {
            InitializeComponent();
        }

        //初始化数据
        public StudentChatDetailCtrl(ChatList chat)
        {
            InitializeComponent();
            // chat must be set before initData, which reads every value from it.
            this.chat = chat;
            initData();
        }

        private void initData() {
            try
            {
                TimeLabel.Content = chat.createtime;
                textBlock.Text = chat.chatcontent;
                headerimage.Background = new ImageBrush(new BitmapImage(new Uri(Globals.ThisAddIn.islocal?ApiConstant.AVATAR_API_LOCAL+chat.userid:ApiConstant.AVATAR_API + chat.userid)));

            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "StudentChatDetailCtrl.xaml.cs", e.Message, e.StackTrace);
            }
        }


    }
}
