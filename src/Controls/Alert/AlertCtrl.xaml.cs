/*
 * Shows a message inside an AlertWindow and hides the cancel button when type is 1. Each button
 * reports the user's choice through the supplied delegate and then closes the owning window.
 * Exceptions from construction or clicks are logged through ErrorAdapter and not rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AlroNex.Adapter;
using AlroNex.Windows.Alert;
using static AlroNex.Windows.Alert.AlertWindow;

namespace AlroNex.Controls.Alert
{
    /// <summary>
    /// AlertCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class AlertCtrl : UserControl
    {
        /// <summary>
        /// Only the four-argument constructor sets this; after the parameterless one it stays null,
        /// so a click throws, is logged, and nothing closes.
        /// </summary>
        public AlertWindow ParentWindow = null;
        public ConfirmDelegate confirmDelegate = null;
        public AlertCtrl()
        {
            InitializeComponent();
        }

        public AlertCtrl(AlertWindow ParentWindow,int type,string message,ConfirmDelegate confirmDelegate)
        {
            try
            {
                InitializeComponent();
                this.ParentWindow = ParentWindow;
                if (type == 1)
                {
                    // Hidden still reserves the button's layout space, unlike Collapsed; any type
                    // other than 1 shows both buttons.
                    cancelButton.Visibility = Visibility.Hidden;
                }
                else
                {
                    cancelButton.Visibility = Visibility.Visible;
                }
                label.Content = message;
                this.confirmDelegate = confirmDelegate;
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "AlertCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }

        //button 关闭
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The delegate runs before Close, so the callback sees the window still open; if
                // it throws, Close is skipped.
                confirmDelegate(false);
                ParentWindow.Close();
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "AlertCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }

        //button 确定
        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same order as cancel, but reports true.
                confirmDelegate(true);
                ParentWindow.Close();
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "AlertCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }
    }
}
