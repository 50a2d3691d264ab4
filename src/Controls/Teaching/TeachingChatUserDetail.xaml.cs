/*
 * Shows one chat contact as a summary row built from an Entity.User: the slide page, the chat
 * time, the sender name with the last message, and one of two status buttons. The owner calls
 * Selected or UnSelected to switch the row's background between grey and white.
 */
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AlroNex.Adapter;
using AlroNex.Windows.Teaching;
using Forms = System.Windows.Forms;

namespace AlroNex.Controls.Teaching
{
    /// <summary>
    /// TeachingChatUserDetail.xaml 的交互逻辑
    /// </summary>
    public partial class TeachingChatUserDetail : UserControl
    {
        public Entity.User chatUser;//聊天对象
        private Color color2 = Color.FromRgb(136, 143, 142);
        private Color color3 = Color.FromRgb(255, 255, 255);
        public TeachingChatUserDetail()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Sets chatUser before InitView, because InitView reads every label value from it; the
        /// parameterless constructor leaves the row blank.
        /// </summary>
        public TeachingChatUserDetail(Entity.User u) {
            InitializeComponent();
            this.chatUser = u;
            InitView();
        }

        private void InitView() {
            try
            {
                SlideIndexLabel.Content = "第" + chatUser.slideindex + "页";
                TimeLabel.Content = chatUser.chatdate;
                LastContentBlock.Text = chatUser.username + "：" + chatUser.lastchatcontent;
                // Status 1 shows NotDealButton, and any other status shows DealedButton. Hidden
                // keeps the space of the unseen button in the layout.
                if (chatUser.status == 1)
                {
                    NotDealButton.Visibility = Visibility.Visible;
                    DealedButton.Visibility = Visibility.Hidden;
                }
                else
                {
                    NotDealButton.Visibility = Visibility.Hidden;
                    DealedButton.Visibility = Visibility.Visible;
                }
            }
            catch (Exception e)
            {
                // A failure here is logged only, so labels filled before the error keep their
                // values.
                ErrorAdapter.saveerror("error", "TeachingChatUserDetail.xaml.cs", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Each call assigns a new brush, so any earlier Background is replaced.
        /// </summary>
        internal  void Selected() {
            this.Background = new SolidColorBrush(color2);
        }
        internal void UnSelected() {
            this.Background = new SolidColorBrush(color3);
        }


    }
}
