// Stand-in for the VSTO runtime (Microsoft.Office.Tools): the add-in base class, its custom task
// panes, and the call by which the host loads an add-in and obtains its ribbon.
using System;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools
{
    public abstract class AddInBase
    {
        private readonly object hostApplication;

        protected AddInBase(object hostApplication)
        {
            this.hostApplication = hostApplication;
            CustomTaskPanes = new CustomTaskPaneCollection();
        }

        public event EventHandler Startup;

        public CustomTaskPaneCollection CustomTaskPanes { get; private set; }

        protected T GetHostItem<T>()
        {
            return (T)hostApplication;
        }

        protected virtual void Initialize()
        {
        }

        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return null;
        }

        /// <summary>
        /// What the runtime does when the host loads the add-in: initialise it, ask for its ribbon
        /// object, then raise Startup. Returns the ribbon object for the host.
        /// </summary>
        public IRibbonExtensibility Load()
        {
            Initialize();
            IRibbonExtensibility ribbon = CreateRibbonExtensibilityObject();
            Startup?.Invoke(this, EventArgs.Empty);
            return ribbon;
        }
    }

    public class CustomTaskPaneCollection
    {
        public CustomTaskPane Add(UserControl control, string title)
        {
            return new CustomTaskPane();
        }
    }

    /// <summary>A pane beside the slides, holding a Windows Forms control (nothing is drawn here).</summary>
    public class CustomTaskPane
    {
        public bool Visible { get; set; }
    }
}
