// The host's part (PowerPoint's, which can't run here): opens a deck in the Office stand-in, loads
// the add-in as the VSTO runtime would, shows the ribbon through the callbacks its XML names and
// presses the buttons named on the command line.
//   PowerPointHost DECK [--slides N] [--parts FILE] [--select N] [--wait SECONDS] [BUTTON ...]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace PowerPointHost
{
    /// <summary>
    /// Passed as the control argument to every getLabel, getVisible, getImage and onAction
    /// callback; only Id is filled in, and it comes from the button's id attribute.
    /// </summary>
    class RibbonControl : IRibbonControl
    {
        public string Id { get; set; }
    }

    /// <summary>
    /// Handed to the add-in through its onLoad callback; an invalidation is only printed, and the
    /// controls are read again by PrintControls after all presses.
    /// </summary>
    class RibbonUI : IRibbonUI
    {
        public void InvalidateControl(string ControlID)
        {
            Console.WriteLine("ribbon invalidated " + ControlID);
        }

        public void Invalidate()
        {
            Console.WriteLine("ribbon invalidated");
        }
    }

    static class Program
    {
        /// <summary>
        /// Set from addIn.Load() before any Call; Call finds callbacks by reflection on this
        /// object's runtime type.
        /// </summary>
        static object ribbon;
        /// <summary>
        /// Every element named "button" anywhere in the custom UI XML, in document order, matched
        /// by local name so any namespace counts.
        /// </summary>
        static List<XElement> buttons;

        [STAThread]
        static int Main(string[] args)
        {
            // With no arguments, prints usage and exits with code 2.
            if (args.Length == 0)
            {
                Console.WriteLine("usage: PowerPointHost DECK [--slides N] [--parts FILE] [--select N] [--wait SECONDS] [BUTTON ...]");
                return 2;
            }
            int slides = 3, select = 0;
            double wait = 2;
            string parts = null;
            List<string> pressed = new List<string>();
            // Starts at 1 because args[0] is the deck. An option takes the next argument through
            // ++i, so a missing value throws IndexOutOfRangeException and a non-number throws
            // FormatException. Any other word is taken as a button id. For example, "d.pptx
            // --slides 5 b1 --wait 0.5 b2" gives 5 slides, a 0.5 s wait and presses b1 then b2.
            for (int i = 1; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--slides": slides = int.Parse(args[++i]); break;
                    case "--parts": parts = args[++i]; break;
                    case "--select": select = int.Parse(args[++i]); break;
                    case "--wait": wait = double.Parse(args[++i]); break;
                    default: pressed.Add(args[i]); break;
                }
            }
            // Installed before the add-in loads, so that awaits in add-in code resume on this
            // thread's message loop, which Pump drains.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());

            PowerPoint.Application application = new PowerPoint.Application();
            application.ActivePresentation = new PowerPoint.Presentation(Path.GetFullPath(args[0]), slides);
            if (parts != null)
            {
                // The custom XML part is added before the add-in is loaded, so Load already sees
                // it.
                application.ActivePresentation.CustomXMLParts.Add(File.ReadAllText(parts));
            }
            Console.WriteLine("deck " + application.ActivePresentation.FullName + ", " + slides + " slides");

            AlroNex.ThisAddIn addIn = new AlroNex.ThisAddIn(application);
            ribbon = addIn.Load();
            // The cast throws unless the object returned by Load implements IRibbonExtensibility.
            XDocument ui = XDocument.Parse(((IRibbonExtensibility)ribbon).GetCustomUI("Microsoft.PowerPoint.Presentation"));
            buttons = ui.Descendants().Where(x => x.Name.LocalName == "button").ToList();
            // The root element must name an onLoad callback; the RibbonUI passed here is what the
            // add-in holds for invalidating controls.
            Call((string)ui.Root.Attribute("onLoad"), new RibbonUI());
            // Gives work started by Load or onLoad time to finish before any state is printed.
            Pump(wait);
            if (select > 0)
            {
                application.SelectSlide(select);
                Console.WriteLine("selected slide " + select);
            }
            // Lists the controls once before any press, so the first listing shows their starting
            // state.
            PrintControls();
            foreach (string id in pressed)
            {
                // Looks the id up among the button elements and takes the first match; an unknown
                // id is reported and skipped rather than ending the run.
                XElement button = buttons.FirstOrDefault(b => (string)b.Attribute("id") == id);
                if (button == null)
                {
                    Console.WriteLine("no button " + id);
                    continue;
                }
                // An exception from the callback (already unwrapped by Call) is printed, so the
                // remaining buttons are still pressed; "pressed" alone means the callback returned
                // normally.
                try
                {
                    Call((string)button.Attribute("onAction"), new RibbonControl { Id = id });
                    Console.WriteLine("pressed " + id);
                }
                catch (Exception e)
                {
                    Console.WriteLine("pressed " + id + ": " + e.GetType().Name + ": " + e.Message);
                }
                // Lets windows open and asynchronous callbacks arrive before the slide show and
                // the open windows are reported.
                Pump(wait);
                if (application.ActivePresentation.SlideShowWindow != null)
                {
                    Console.WriteLine("slide show running on slide " + application.ActivePresentation.SlideShowWindow.View.Slide.SlideIndex);
                }
                foreach (Form form in System.Windows.Forms.Application.OpenForms)
                {
                    Console.WriteLine("window open: " + form.GetType().Name + " " + string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)));
                }
            }
            if (pressed.Count > 0)
            {
                PrintControls();
            }
            return 0;
        }

        /// <summary>Calls a ribbon callback by name, as Office does; what the add-in throws is passed on.</summary>
        static object Call(string method, params object[] arguments)
        {
            try
            {
                // This GetMethod overload only finds public methods. Invoke wraps anything the
                // callback throws in a TargetInvocationException.
                return ribbon.GetType().GetMethod(method).Invoke(ribbon, arguments);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the add-in's own exception, so Main prints the add-in's exception type
                // and message rather than the reflection wrapper.
                throw e.InnerException;
            }
        }

        static void PrintControls()
        {
            foreach (XElement button in buttons)
            {
                RibbonControl control = new RibbonControl { Id = (string)button.Attribute("id") };
                // getLabel wins over the static label attribute; each button is expected to carry
                // one of the two.
                string label = button.Attribute("getLabel") != null ? (string)Call((string)button.Attribute("getLabel"), control) : null;
                // A button is visible unless it names getVisible and that callback returns false;
                // the callback must return a bool.
                bool visible = button.Attribute("getVisible") == null || (bool)Call((string)button.Attribute("getVisible"), control);
                Bitmap image = button.Attribute("getImage") != null ? (Bitmap)Call((string)button.Attribute("getImage"), control) : null;
                // Columns are id padded to 20, visibility to 8 and image size to 6, followed by
                // the label with newlines turned into spaces. For example, "ok" with a 32x32 image
                // and label "Start\nclass" prints as "ok", "visible", "32x32" and "Start class".
                Console.WriteLine("{0,-20} {1,-8} {2,-6} {3}", control.Id, visible ? "visible" : "hidden",
                    image == null ? "-" : image.Width + "x" + image.Height, (label ?? (string)button.Attribute("label")).Replace("\n", " ").Trim());
            }
        }

        /// <summary>Runs the message loop for a while, so windows show and callbacks arrive.</summary>
        static void Pump(double seconds)
        {
            // Measured against the wall clock; DoEvents runs about every 20 ms, so 2 seconds is
            // roughly 100 passes, and zero or a negative number returns at once.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }
}
