/*
 * Loads the ribbon button images that are embedded in the assembly as
 * AlroNex.Resources.<name>.png. Each property read decodes a fresh Bitmap, so every caller gets
 * its own object.
 */
using System.Drawing;
using System.Reflection;

namespace AlroNex
{
    /// <summary>
    /// 功能区按钮图片（嵌入资源 Resources/*.png）
    /// </summary>
    internal class Resource
    {
        internal static Bitmap notloginheader_new { get { return GetImage("notloginheader_new"); } }
        internal static Bitmap header { get { return GetImage("header"); } }
        internal static Bitmap startteaching { get { return GetImage("startteaching"); } }
        internal static Bitmap simplequestion { get { return GetImage("simplequestion"); } }
        internal static Bitmap blankquestion { get { return GetImage("blankquestion"); } }
        internal static Bitmap selectquestion { get { return GetImage("selectquestion"); } }
        internal static Bitmap mselectquestion { get { return GetImage("mselectquestion"); } }
        internal static Bitmap test { get { return GetImage("test"); } }
        internal static Bitmap closeteaching { get { return GetImage("closeteaching"); } }
        internal static Bitmap about { get { return GetImage("about"); } }
        internal static Bitmap hhh { get { return GetImage("hhh"); } }

        private static Bitmap GetImage(string name)
        {
            // GetManifestResourceStream returns null for a name that is not embedded, and the
            // Bitmap constructor then throws. The stream is not closed here, because a Bitmap
            // built from a stream needs that stream for its whole lifetime.
            return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("AlroNex.Resources." + name + ".png"));
        }
    }
}
