/*
 * Confirmation panel shown inside a TestAlertForm after an import (type 1) or a published test
 * (any other type). On confirm it calls UserAdapter.doTestLogin to get a token, then opens the
 * matching page in the default browser and closes the host form; cancel only closes the form.
 */
using Panuon.UI;
using System.Windows;
using System.Windows.Controls;
using AlroNex.Adapter;
using AlroNex.Constant;
using AlroNex.Windows.Alert;

namespace AlroNex.Controls.Alert

{
    /// <summary>
    /// TestAlert.xaml 的交互逻辑
    /// </summary>
    public partial class TestAlert : UserControl
    {
        /// <summary>
        /// Set only by the two-argument constructor; the parameterless one leaves it null, so
        /// either button click would then throw.
        /// </summary>
        public TestAlertForm parentwindow;
        public int type = 1;
        public TestAlert()
        {
            InitializeComponent();
        }

        public TestAlert(TestAlertForm parentform,int type)
        {
            InitializeComponent();
            parentwindow = parentform;
            this.type = type;
            // Every type other than 1 gets the publish-test wording and page.
            if (type == 1)
            {
                confirmButton.Content = "去查看";
                label.Content = "导入成功！";
            }
            else {
                confirmButton.Content = "数据管理";
                label.Content = "发布测验成功！";
            }
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            UserAdapter.doTestLogin(Globals.ThisAddIn.userid.ToString(), delegate (bool result, string token, string error) {
                if (result)
                {
                    if (type == 1)
                    {
                        // Globals.ThisAddIn.islocal picks the base URL; the user id and the new
                        // token go into the hash route's query.
                        System.Diagnostics.Process.Start(Globals.ThisAddIn.islocal ? ApiConstant.LOCAL_URL + "#/nav/myMaterial?userid=" + Globals.ThisAddIn.userid + "&token=" + token : ApiConstant.WEB_URL + "#/nav/myMaterial?userid=" + Globals.ThisAddIn.userid + "&token=" + token);
                    }
                    else
                    {
                        // Opens the data page for Globals.ThisAddIn.testid within testcourseid.
                        System.Diagnostics.Process.Start(Globals.ThisAddIn.islocal ? ApiConstant.LOCAL_URL + "#/courseNav/teachingTest/data/dataDetail?testid=" + Globals.ThisAddIn.testid + "&token=" + token + "&userid=" + Globals.ThisAddIn.userid + "&courseid=" + Globals.ThisAddIn.testcourseid : ApiConstant.WEB_URL + "#/courseNav/teachingTest/data/dataDetail?testid=" + Globals.ThisAddIn.testid + "&token=" + token + "&userid=" + Globals.ThisAddIn.userid + "&courseid=" + Globals.ThisAddIn.testcourseid);
                    }
                    // The host form closes only after a successful login; on failure it stays open
                    // and a message window shows the error.
                    parentwindow.Close();
                }
                else
                {
                    new MessageWindow(3, error).Show();
                }
            });
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            parentwindow.Close();
        }
    }
}
