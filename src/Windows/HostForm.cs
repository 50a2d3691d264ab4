using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace AlroNex.Windows
{
    /// <summary>
    /// 承载WPF控件的无边框窗体基类，窗体大小取控件大小
    /// </summary>
    public abstract class HostForm : Form
    {
        // Called from each window's constructor, as the control takes the window first. The
        // control draws its own title bar, hence no border.
        protected void Host(FrameworkElement ctrl)
        {
            SuspendLayout();
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            // Sizes are in WPF units (96 per inch); Dpi scaling turns them into pixels.
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            // Controls sized on an inner grid have no Width of their own, so the size is measured.
            ctrl.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            ClientSize = new System.Drawing.Size((int)Math.Ceiling(ctrl.DesiredSize.Width), (int)Math.Ceiling(ctrl.DesiredSize.Height));
            Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = ctrl });
            ResumeLayout(false);
        }
    }
}
