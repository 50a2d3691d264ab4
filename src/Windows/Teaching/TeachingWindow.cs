/*
 * Small topmost tool window with three stacked buttons that open a new TeachingQuestionWindow,
 * TeachingStudentWindow or TeachingChatWindow.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlroNex.Windows.Teaching
{
    /// <summary>
    /// 授课窗体：放映时打开小题、签到、消息窗口
    /// </summary>
    public class TeachingWindow : Form
    {
        public TeachingWindow()
        {
            this.Text = "授课";
            this.TopMost = true;
            this.ShowInTaskbar = false;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.Manual;
            // Placed 100 px left of the right edge of the primary screen's working area and 100 px
            // below its top.
            this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Right - 100, Screen.PrimaryScreen.WorkingArea.Top + 100);
            // An 80 by 120 client area holds exactly three 80 by 40 buttons.
            this.ClientSize = new Size(80, 120);
            AddButton("小题", 0, QuestionClick);
            AddButton("签到", 1, StudentClick);
            AddButton("消息", 2, ChatClick);
        }

        private void AddButton(string text, int index, EventHandler click)
        {
            // Multiplying the index by 40 stacks the buttons: index 2 sits at y 80.
            Button button = new Button { Text = text, Bounds = new Rectangle(0, index * 40, 80, 40) };
            button.Click += click;
            this.Controls.Add(button);
        }

        private void QuestionClick(object sender, EventArgs e)
        {
            // Each click opens another window, and earlier ones stay open.
            new TeachingQuestionWindow().Show();
        }

        private void StudentClick(object sender, EventArgs e)
        {
            new TeachingStudentWindow().Show();
        }

        private void ChatClick(object sender, EventArgs e)
        {
            new TeachingChatWindow().Show();
        }
    }
}
