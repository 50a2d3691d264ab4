/*
 * Test options dialog that passes the course, class and schedule ids to a TestOptionsCtrl fixed at
 * 500 by 400.
 */
using AlroNex.Controls.Teaching;

namespace AlroNex.Windows.Teaching
{
    /// <summary>
    /// 测验选项窗口
    /// </summary>
    public class TestOptionsWindow : HostForm
    {
        public TestOptionsWindow(int courseid, int classid, int scheduleid)
        {
            Host(new TestOptionsCtrl(this, courseid, classid, scheduleid) { Width = 500, Height = 400 });
        }
    }
}
