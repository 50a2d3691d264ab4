/*
 * Shows the current class code, class name and teaching time from Globals.ThisAddIn in its parent
 * window. The values are copied into the labels once, in the constructor that takes the window, so
 * later changes to the add-in are not shown. The parameterless constructor leaves parentwindow
 * null.
 */
using System.Windows;
using System.Windows.Controls;
using AlroNex.Adapter;

namespace AlroNex.Controls.Teaching
{
    /// <summary>
    /// ClassMessageCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class ClassMessageCtrl : UserControl
    {
        public AlroNex.Windows.Teaching.ClassMessageWindow parentwindow;
        public ClassMessageCtrl()
        {
            InitializeComponent();
        }
        public ClassMessageCtrl(AlroNex.Windows.Teaching.ClassMessageWindow parent)
        {
            InitializeComponent();
            this.parentwindow = parent;
            //加载数据
            classcode.Content = Globals.ThisAddIn.classcode;
            classnamelabel.Content = Globals.ThisAddIn.classname;
            teachingdate.Content = Globals.ThisAddIn.teachingtime;
        }

        /// <summary>
        /// Importing does nothing here beyond closing the parent window, like the close button.
        /// </summary>
        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            this.parentwindow.Close();
        }
        #region 按钮事件

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.parentwindow.Close();
        }

        private void MinClick(object sender, RoutedEventArgs e)
        {
            this.parentwindow.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }
        #endregion
    }
}
