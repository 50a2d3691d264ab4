/*
 * Shows the current add-in version in an About panel, asks the server for the latest version, and
 * if it differs, starts downloading the installer and enables the update button. The download step
 * stores the new version code in the add-in globals. The button handler later rebuilds the
 * installer path from that code, so updating depends on the check having run. Closing and updating
 * both close the host window and clear the shared window flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using AlroNex.Adapter;
using AlroNex.Constant;
using AlroNex.Util;
using AlroNex.Windows.Alert;
using AlroNex.Windows.Teaching;

namespace AlroNex.Controls.Prepare
{
    /// <summary>
    /// AboutCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class AboutCtrl : System.Windows.Controls.UserControl
    {
        public AboutWindow parentwindow= null;
        public AboutCtrl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Only this constructor sets parentwindow and starts the version check, and the close,
        /// minimize and update handlers use parentwindow.
        /// </summary>
        public AboutCtrl(AboutWindow parent)
        {
            InitializeComponent();
            this.parentwindow = parent;
            this.InitData();
        }
       private void InitData()
        {
            label3.Content = "当前版本：" + ApiConstant.VERSION;
            // If the check reports failure, the button keeps this text and stays disabled, because
            // the callback changes it only when result is true.
            ImportButton.Content = "正在验证版本";
            ImportButton.IsEnabled = false;
            TeachingAdapter.CheckVersion((result, versioncode, error) => {
                if (result)
                {
                    if (versioncode != ApiConstant.VERSION)
                    {
                        // Download errors are only logged and the button is still enabled, so the
                        // click handler's file check is what catches a failed download.
                        try
                        {
                            new WebUtils().DoLoadFile(((Globals.ThisAddIn.islocal == true) ? (ApiConstant.DOLOAD_URL_LOCAL + "?fileid=" + versioncode) : (ApiConstant.DOLOAD_URL + "?fileid=" + versioncode)), versioncode);
                            Globals.ThisAddIn.versioncode = versioncode;
                        }
                        catch (Exception e)
                        {
                            ErrorAdapter.saveerror("error", "AboutCtrl.xaml.cs", e.Message, e.StackTrace);
                        }
                        ImportButton.Content = "更新到最新版本";
                        ImportButton.IsEnabled = true;
                    }
                    else
                    {
                        ImportButton.Content = "已是最新版本";
                        ImportButton.IsEnabled = false;
                    }
                }
            });
        }
        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            // For example, versioncode 5 gives basefilepath followed by yiweiaddin5.exe.
            string tempfile = Globals.ThisAddIn.basefilepath + "yiweiaddin"+ Globals.ThisAddIn.versioncode + ".exe";
            if (System.IO.File.Exists(tempfile))
            {
               parentwindow.Close();
                Globals.ThisAddIn.ishaveloginwindow = false;
                // The installer starts only if the user confirms this modal alert.
                AlertWindow alertwindow = new AlertWindow(1, "升级插件结束后请重启POWERPOINT", (ifconfirm) => {
                    if (ifconfirm)
                    {
                        System.Diagnostics.Process.Start(tempfile);
                    }
                });
                alertwindow.ShowDialog();
            }
            else
            {
                new MessageWindow(2, "安装包下载未完成或失败，请稍后再试").Show();
            }
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.parentwindow.Close();
            Globals.ThisAddIn.ishaveloginwindow = false;
        }

        private void MinClick(object sender, RoutedEventArgs e)
        {
            this.parentwindow.WindowState = FormWindowState.Minimized;
        }
    }
}
