/*
 * Builds a closed System.Drawing path that traces a rectangle with four rounded corners.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Forms;

namespace AlroNex.Util
{
    public class RoundedRectUtil
    {
        public static GraphicsPath GetRoundedRectPath(System.Drawing.Rectangle rect, int radius)
        {
            // The argument sets the size of each arc's bounding square, so the visible corner
            // radius is half of it. For rect 0,0,100,50 with 20, the corner squares sit at (0,0),
            // (80,0), (80,30) and (0,30).
            int diameter = radius;
            System.Drawing.Rectangle arcRect = new System.Drawing.Rectangle(rect.Location, new System.Drawing.Size(diameter, diameter));
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            //左上角
            path.AddArc(arcRect, 180, 90);
            //右上角
            arcRect.X = rect.Right - diameter;
            path.AddArc(arcRect, 270, 90);
            //右下角
            arcRect.Y = rect.Bottom - diameter;
            path.AddArc(arcRect, 0, 90);
            //左下角
            arcRect.X = rect.Left;
            path.AddArc(arcRect, 90, 90);
            // Each AddArc joins the previous arc with a straight edge, and CloseFigure adds the
            // last, left edge.
            path.CloseFigure();
            return path;
        }
    }
}
