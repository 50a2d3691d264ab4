/*
 * Shows the sign-in user list for the current teaching session inside a hosting
 * TeachingStudentWindow, filtered by search text, two sign-state checkboxes and an address
 * checkbox. The constructor that takes a parent loads the list at once, and the search button and
 * checkbox handlers reload it by calling InitData again. InitData asks TeachingAdapter for the
 * users and rebuilds the list box from the callback. InitData and CheckBoxCheck share the isinited
 * flag: the first load asks for both sign states, and checkbox events start no load before that.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using AlroNex.Adapter;
using AlroNex.Entity;
using AlroNex.Windows.Teaching;
using ComboBox = System.Windows.Controls.ComboBox;
using Control = System.Windows.Controls.Control;
using MessageBox = System.Windows.Forms.MessageBox;
using UserControl = System.Windows.Controls.UserControl;

namespace AlroNex.Controls.Teaching
{
    /// <summary>
    /// TeachingStudentCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class TeachingStudentCtrl : UserControl
    {
        /// <summary>
        /// Set only by the constructor that takes a parent; the close, back and minimize handlers
        /// use it, so a control built with the parameterless constructor has none.
        /// </summary>
        public TeachingStudentWindow parentwindow = null;
        /// <summary>
        /// Holds the list from the latest successful load and is replaced on each success.
        /// </summary>
        List<User> userlist;
        bool isinited = false;
        /// <summary>
        /// Builds the UI only; it loads no data and sets no parentwindow.
        /// </summary>
        public TeachingStudentCtrl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="parent"></param>
        public TeachingStudentCtrl(TeachingStudentWindow parent)
        {
            this.parentwindow = parent;

            InitializeComponent();
            // Runs after InitializeComponent because it reads SearchBox and the checkboxes and
            // writes codelabel.
            InitData();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            try
            {
                string userinfo = SearchBox.Text;
                string signtype = "";

                codelabel.Content = "加课码："+Globals.ThisAddIn.classcode;

                // Signed-in (SignedBox) adds 2 and not-signed-in (NotSignedBox) adds 1, in that
                // order. With both checked this builds "2,1,", which the trim below turns into
                // "2,1". With neither checked, an empty string is sent.
                if (SignedBox.IsChecked == true)
                {
                    signtype +=2+",";
                }
                if (NotSignedBox.IsChecked == true)
                {
                    signtype += 1 + ",";
                }
                int address = 0;
                // Sends 2 only when AddressBox is explicitly unchecked; checked or null sends 0.
                if(AddressBox.IsChecked==false)
                    address = 2;
                
                // The first load ignores the checkbox states and always requests "2,1".
                if (!isinited)
                {
                    signtype = "2,1";
                }
                else
                {
                    // Guards the trim, since Substring(0, -1) on an empty string would throw.
                    if (signtype != "")
                    {
                        signtype = signtype.Substring(0, signtype.Length - 1);
                    }
                }

                TeachingAdapter.GetSignUserList(Globals.ThisAddIn.teachingid, Globals.ThisAddIn.classid, userinfo, signtype,address, (bool result, List<User> userlist, string error) =>
                {
                    if (result)//加载成功
                    {
                        // Results are applied through Dispatcher.Invoke so listBox is changed on
                        // the control's own thread.
                        Dispatcher.Invoke(() =>
                        {
                            this.userlist = userlist;
                            // Clearing first makes a reload replace the rows, giving one
                            // SignUserDetailCtrl per returned user.
                            listBox.Items.Clear();
                            foreach (User t in userlist)
                            {
                                SignUserDetailCtrl ctrl = new SignUserDetailCtrl(t);
                                listBox.Items.Add(ctrl);
                            }
                        });

                    }
                    else//加载失败
                    {
                        new AlroNex.Windows.Alert.MessageWindow(3, error).Show();
                    }
                });

                // Set once the request has been issued, not when its results arrive.
                isinited = true;
            }
            catch (Exception err)
            {
                // Failures are logged, not shown, and the list box keeps its earlier rows.
                ErrorAdapter.saveerror("error", "TeachingStudentCtrl.xaml.cs", err.Message, err.StackTrace);
            }
        }


        /// <summary>
        /// 关闭按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseClick(object sender, RoutedEventArgs e)
        {
            parentwindow.Close();
        }
        /// <summary>
        /// 最小化按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MinClick(object sender, RoutedEventArgs e)
        {
            // The parent's WindowState takes a Windows Forms FormWindowState.
            parentwindow.WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// 搜索框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            InitData();
        }

        /// <summary>
        /// 点击复选框，刷新数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxCheck(object sender, RoutedEventArgs e)
        {
            // Checkbox events before the first load start no request of their own.
            if (isinited)
            {
                InitData();
            }
        }

        private void backbutton_Click(object sender, RoutedEventArgs e)
        {
            // Does the same as CloseClick.
            parentwindow.Close();
        }
    }
}
