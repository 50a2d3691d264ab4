/*
 * Confirmation dialog that hosts AlertCtrl with its type, message and result callback.
 */
using AlroNex.Controls.Alert;

namespace AlroNex.Windows.Alert
{
    /// <summary>
    /// 确认窗口：1 只有确定，其他 确定和取消
    /// </summary>
    public class AlertWindow : HostForm
    {
        public delegate void ConfirmDelegate(bool result);

        public AlertWindow(int type, string message, ConfirmDelegate confirm)
        {
            // The fixed 360 by 200 size is what Measure reports, so Host uses it as the client
            // size.
            Host(new AlertCtrl(this, type, message, confirm) { Width = 360, Height = 200 });
        }
    }
}
