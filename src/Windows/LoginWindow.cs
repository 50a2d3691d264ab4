/*
 * Login dialog. The from value is set on LoginCtrl before Host measures the control and sizes the
 * form.
 */
using AlroNex.Controls;

namespace AlroNex.Windows
{
    /// <summary>
    /// 登录窗口
    /// </summary>
    public class LoginWindow : HostForm
    {
        public LoginWindow(int from)
        {
            Host(new LoginCtrl(this) { from = from });
        }
    }
}
