/*
 * Borderless, topmost toast that closes itself about two seconds after it appears, or when it is
 * clicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlroNex.Windows.Alert
{
    /// <summary>
    /// 消息提示窗口：1 提示，2 警告，3 错误；约2秒后或点击时自行关闭
    /// </summary>
    internal class MessageWindow : Form
    {
        private Timer timer = new Timer { Interval = 2000 };

        public MessageWindow(int type, string message)
        {
            // Plain Windows Forms on purpose: no WPF, so it also shows where WPF is missing.
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            ShowInTaskbar = false;
            // Type 3 is red, 2 is orange, and any other value is blue.
            BackColor = type == 3 ? Color.FromArgb(237, 64, 20) : type == 2 ? Color.FromArgb(255, 153, 0) : Color.FromArgb(45, 140, 240);
            Label label = new Label { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.White, Font = new Font("Microsoft YaHei", 10.5F) };
            // Text wraps at 360 px. The client area is at least 240 wide (the 200 minimum plus 40
            // padding) and 30 taller than the text, so a one-line message 100 px wide gives a
            // window 240 wide.
            Size text = TextRenderer.MeasureText(label.Text, label.Font, new Size(360, 0), TextFormatFlags.WordBreak);
            ClientSize = new Size(Math.Max(text.Width, 200) + 40, text.Height + 30);
            Controls.Add(label);
            // The label fills the form, so a click anywhere on it closes the window.
            label.Click += (sender, e) => Close();
            timer.Tick += (sender, e) => Close();
            // Starting the timer on Shown counts the two seconds from display rather than from
            // construction. The WinForms timer ticks on the UI thread, so Close runs there.
            Shown += (sender, e) => timer.Start();
            // Disposing the timer on close stops any further ticks.
            FormClosed += (sender, e) => timer.Dispose();
        }
    }
}
