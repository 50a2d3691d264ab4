/*
 * Lesson options dialog that passes the course, class, schedule and chapter ids to the
 * TeachingOptionsCtrl it hosts.
 */
using AlroNex.Controls.Teaching;

namespace AlroNex.Windows.Teaching
{
    /// <summary>
    /// 授课选项窗口
    /// </summary>
    public class TeachingOptionsWindow : HostForm
    {
        public TeachingOptionsWindow(int courseid, int classid, int scheduleid, int chapterid)
        {
            Host(new TeachingOptionsCtrl(this, courseid, classid, scheduleid, chapterid));
        }
    }
}
