/*
 * Shows one user's sign-in record by copying the user's name, student number, sign date and
 * address into text boxes. It also shows exactly one of two status images, chosen by the user's
 * status value.
 */
using System;
using System.Windows.Forms;
using AlroNex.Adapter;
using AlroNex.Entity;
using AlroNex.Util;
using AlroNex.Windows.Teaching;

namespace AlroNex.Controls.Teaching
{
    /// <summary>
    /// SignUserDetailCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class SignUserDetailCtrl : System.Windows.Controls.UserControl
    {
        public User user;

        public SignUserDetailCtrl()
        {
            InitializeComponent();
        }

        public SignUserDetailCtrl(User user)
        {
            try
            {
                InitializeComponent();
                usernamebox.Text = user.username;
                studentnobox.Text = user.studentno;
                // A status of 1 shows the wrong image; every other value, including 0, shows the
                // right image.
                if (user.status == 1)
                {
                    rightstatusimage.Visibility = System.Windows.Visibility.Hidden;
                    wrongstatusimage.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    rightstatusimage.Visibility = System.Windows.Visibility.Visible;
                    wrongstatusimage.Visibility = System.Windows.Visibility.Hidden;
                }

                signdatebox.Text = user.signdate;
                addressbox.Text = user.address;
            }
            catch (Exception ex)
            {
                // Any exception is logged and not rethrown, so fields set before the failure stay
                // filled.
                ErrorAdapter.saveerror("error", "SignUserDetailCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }

    }
}
