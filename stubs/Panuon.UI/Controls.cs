// Stand-in for the Panuon.UI WPF control library: plain WPF controls with the members AlroNex uses.
using System.Windows.Controls;

namespace Panuon.UI
{
    public class PUButton : Button
    {
        public enum ButtonStyles { Hollow, Outline }

        public ButtonStyles ButtonStyle { get; set; }
    }

    public class PUCheckBox : CheckBox
    {
    }

    public class PUTextBox : TextBox
    {
        public string WaterMark { get; set; }
    }
}
