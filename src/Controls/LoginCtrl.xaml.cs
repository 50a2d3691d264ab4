/*
 * Drives a login form that pre-fills a remembered phone number and shows its cached avatar, checks
 * the phone and password fields, and passes them to UserAdapter.doLogin, whose callback handles
 * the result. On success the callback stores the user id and name in the shared Globals.ThisAddIn
 * state and downloads the avatar into one of two per-phone image files. It then refreshes the
 * ribbon and, on the dispatcher, closes the parent window and opens a follow-up view chosen by
 * from. ShowHeader and the download share currentheader, so a new avatar is written to the file
 * not on display.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AlroNex;
using AlroNex.Adapter;
using AlroNex.Constant;
using AlroNex.Data;
using AlroNex.Entity;
using AlroNex.Util;
using AlroNex.Windows;
using AlroNex.Windows.Alert;
using AlroNex.Windows.Teaching;
using User = AlroNex.Entity.User;

namespace AlroNex.Controls
{
    public partial class LoginCtrl : UserControl
    {
        /// <summary>
        /// Set only by the window constructor; the close, minimise, update and successful-login
        /// paths all dereference it.
        /// </summary>
        public LoginWindow ParentWindow;
        /// <summary>
        /// Picks what opens after a successful login: 2, 3, 4 and 5 each lead somewhere different,
        /// and any other value, including the default 0, only closes the window.
        /// </summary>
        public int from = 0;
        /// <summary>
        /// Path of the avatar file ShowHeader put on screen, or empty while the placeholder is
        /// shown; login reads it to choose which of the two files to overwrite.
        /// </summary>
        private string currentheader = "";

        public LoginCtrl()
        {
            InitializeComponent();
        }

        public LoginCtrl(LoginWindow window)
        {
            InitializeComponent();
            ParentWindow = window;
            // A blank remembered number leaves the fields and checkbox as the markup defines them
            // and shows no avatar.
            string remembertel = XmlSystem.GetRememberTel();
            if (!StringUtil.IsBlank(remembertel))
            {
                Tel.Text = remembertel;
                RememberTel.IsChecked = true;
                this.ShowHeader(remembertel);
            }
            versionlabel.Content = "V" + ApiConstant.VERSION;
        }

        private void ShowHeader(string remembertel)
        {
            // Each phone number has two candidate avatar files under the user folder, tel.png and
            // tel1.png, which the login download alternates between.
            string headerpath = Globals.ThisAddIn.baseuserpath + remembertel + ".png";
            string otherheaderpath = Globals.ThisAddIn.baseuserpath + remembertel + "1.png";
            // With both present the one written last wins; for example, if tel1.png was saved
            // after tel.png, tel1.png is displayed.
            if (File.Exists(otherheaderpath) && File.Exists(headerpath))
            {
                FileInfo headerinfo = new FileInfo(headerpath);
                FileInfo otherheaderinfo = new FileInfo(otherheaderpath);
                if (headerinfo.LastWriteTime > otherheaderinfo.LastWriteTime)
                {
                    headerimage1.Background = new ImageBrush(new BitmapImage(new Uri(headerpath)));
                    this.currentheader = headerpath;
                }
                else
                {
                    headerimage1.Background = new ImageBrush(new BitmapImage(new Uri(otherheaderpath)));
                    this.currentheader = otherheaderpath;
                }
                headerimage1.Visibility = Visibility.Visible;
                headerimage2.Visibility = Visibility.Hidden;
            }
            else if (!File.Exists(otherheaderpath) && File.Exists(headerpath))
            {
                headerimage1.Background = new ImageBrush(new BitmapImage(new Uri(headerpath)));
                this.currentheader = headerpath;
                headerimage1.Visibility = Visibility.Visible;
                headerimage2.Visibility = Visibility.Hidden;
            }
            else
            {
                // headerimage2 is the fallback shown whenever no usable avatar file exists for the
                // number.
                headerimage1.Visibility = Visibility.Hidden;
                headerimage2.Visibility = Visibility.Visible;
                this.currentheader = "";
            }
        }

        private void DoLogin(object sender, RoutedEventArgs e)
        {
            this.login();
        }

        public void login()
        {
            try
            {
                string tel = this.Tel.Text;
                if (StringUtil.IsBlank(tel))
                {
                    new MessageWindow(3, "手机号不能为空").Show();
                    return;
                }
                string password = this.Password.Password;
                if (StringUtil.IsBlank(password))
                {
                    new MessageWindow(3, "密码不能为空").Show();
                    return;
                }
                // Re-enabled only when the callback reports failure; on success the window closes
                // instead.
                this.LoginButton.IsEnabled = false;
                UserAdapter.doLogin(tel, password, new UserAdapter.UserLoginDelegate((result, user, error) =>
                {
                    if (!result)
                    {
                        // The button change goes through the dispatcher because the callback may
                        // run off the UI thread.
                        this.Dispatcher.Invoke(new Action(() => this.LoginButton.IsEnabled = true));
                        MessageBox.Show(error);
                        return;
                    }

                    Globals.ThisAddIn.userid = Convert.ToInt32(user.userid);
                    Globals.ThisAddIn.username = user.username;
                    string headerpath = Globals.ThisAddIn.baseuserpath + tel + ".png";
                    string otherheaderpath = Globals.ThisAddIn.baseuserpath + tel + "1.png";
                    if (!StringUtil.IsBlank(user.avatar))
                    {
                        System.Drawing.Image avatarimage = null;
                        System.Drawing.Bitmap avatarbitmap = null;
                        WebResponse response = null;
                        try
                        {
                            WebRequest request = WebRequest.Create(user.avatar);
                            response = request.GetResponse();
                            Stream stream = response.GetResponseStream();
                            avatarimage = System.Drawing.Image.FromStream(stream);
                            avatarbitmap = new System.Drawing.Bitmap(avatarimage);
                            // Saves to whichever file is not on screen, so the next ShowHeader,
                            // which prefers the newer file, shows this download. Example: with
                            // tel.png displayed the image goes to tel1.png; otherwise it goes to
                            // tel.png.
                            if (this.currentheader == headerpath)
                                avatarbitmap.Save(otherheaderpath);
                            else
                                avatarbitmap.Save(headerpath);
                        }
                        catch (Exception ex)
                        {
                            // A failed download or save is logged and the login carries on with
                            // the old avatar files.
                            ErrorAdapter.saveerror("error", "LoginCtrl.xaml.cs", ex.Message, ex.StackTrace);
                        }
                        finally
                        {
                            // Both images and the response are released on every path, so the
                            // saved file and the connection are not held open.
                            if (avatarimage != null)
                                avatarimage.Dispose();
                            if (avatarbitmap != null)
                                avatarbitmap.Dispose();
                            if (response != null)
                                response.Close();
                        }
                    }

                    // InvalidateControl makes the ribbon re-query the loginButton control's
                    // callbacks, so it can reflect the logged-in user.
                    Ribbon ribbon = (Ribbon)Globals.ThisAddIn.ribbonObj;
                    ribbon.ribbon.InvalidateControl("loginButton");
                    // Window creation and closing are marshalled to the UI thread.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.ParentWindow.Close();
                        // Cleared together with Close, as in CloseClick and UpdateClick.
                        Globals.ThisAddIn.ishaveloginwindow = false;
                        if (this.from == 2)
                        {
                            new StartTeachingWindow().Show();
                        }
                        else if (this.from == 3)
                        {
                            new TestWindow().Show();
                        }
                        else if (this.from == 4)
                        {
                            // Requests a token and opens the web class page in the default
                            // browser; if the token request fails nothing opens. With islocal
                            // false the address is WEB_URL followed by
                            // #/nav/myClass?userid=…&token=….
                            UserAdapter.doTestLogin(Globals.ThisAddIn.userid.ToString(), new UserAdapter.TestUserLoginDelegate((result2, token, error2) =>
                            {
                                if (!result2)
                                    return;
                                string baseurl = Globals.ThisAddIn.islocal ? ApiConstant.LOCAL_URL : ApiConstant.WEB_URL;
                                Process.Start(baseurl + "#/nav/myClass?userid=" + Globals.ThisAddIn.userid + "&token=" + token);
                            }));
                        }
                        else if (this.from == 5)
                        {
                            new StartTestWindow().Show();
                        }
                    }));
                }));
                // Runs once doLogin returns, independent of the result the callback later reports;
                // unchecking stores an empty string, which the constructor treats as no remembered
                // number.
                if (this.RememberTel.IsChecked == true)
                    XmlSystem.SaveRememberTel(tel);
                else
                    XmlSystem.SaveRememberTel("");
            }
            catch (Exception ex)
            {
                // Catches exceptions thrown while reading the fields or starting the request.
                ErrorAdapter.saveerror("error", "LoginCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }

        private void toRegister(object sender, MouseButtonEventArgs e)
        {
            // Registration and the forgotten-password link open the same web login route, always
            // on WEB_URL regardless of islocal.
            Process.Start(ApiConstant.WEB_URL + "#/login");
        }

        private void toForgot(object sender, MouseButtonEventArgs e)
        {
            Process.Start(ApiConstant.WEB_URL + "#/login");
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.ParentWindow.Close();
            Globals.ThisAddIn.ishaveloginwindow = false;
        }

        private void MinClick(object sender, RoutedEventArgs e)
        {
            // LoginWindow takes a Windows Forms state value here, not a WPF one.
            this.ParentWindow.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }

        private void UpdateClick(object sender, RoutedEventArgs e)
        {
            // The installer path is built from basefilepath, yiweiaddin and versioncode; if that
            // file is absent the click does nothing.
            string path = Globals.ThisAddIn.basefilepath + "yiweiaddin" + Globals.ThisAddIn.versioncode + ".exe";
            if (!File.Exists(path))
                return;
            this.ParentWindow.Close();
            Globals.ThisAddIn.ishaveloginwindow = false;
            // The login window is closed before the alert is shown; the installer starts only if
            // the user confirms.
            new AlertWindow(1, "升级插件结束后请重启POWERPOINT", new AlertWindow.ConfirmDelegate(ifconfirm =>
            {
                if (!ifconfirm)
                    return;
                Process.Start(path);
            })).ShowDialog();
        }

        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The counter lives in shared state, so clicks on separate login windows add up;
            // counts 1 to 4 return, and the fifth click resets it and toggles islocal.
            Globals.ThisAddIn.loginclicktime = Globals.ThisAddIn.loginclicktime + 1;
            if (Globals.ThisAddIn.loginclicktime < 5)
                return;
            Globals.ThisAddIn.loginclicktime = 0;
            // islocal decides whether the class page opened after login uses LOCAL_URL or WEB_URL.
            Globals.ThisAddIn.islocal = !Globals.ThisAddIn.islocal;
            if (Globals.ThisAddIn.islocal)
            {
                new MessageWindow(1, "切换到局域网！").Show();
            }
            else
            {
                new MessageWindow(1, "切换到互联网！").Show();
            }
        }

        private void Tel_LostFocus(object sender, RoutedEventArgs e)
        {
            // Refreshes the avatar from whatever text the phone box holds when it loses focus,
            // including partial or blank input.
            this.ShowHeader(this.Tel.Text);
        }

        private void Password_KeyUp(object sender, KeyEventArgs e)
        {
            // The watermark is shown only while the password box is empty, checked after each key
            // release.
            if (StringUtil.IsBlank(this.Password.Password))
                this.passwordwatermark.Visibility = Visibility.Visible;
            else
                this.passwordwatermark.Visibility = Visibility.Hidden;
        }
    }
}
