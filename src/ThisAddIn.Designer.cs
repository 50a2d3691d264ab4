namespace AlroNex
{
    /// <summary>
    /// 加载项入口：宿主创建本类并启动（VSTO 设计器部分）
    /// </summary>
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        internal Microsoft.Office.Interop.PowerPoint.Application Application;

        public ThisAddIn(object application) : base(application)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            this.Application = this.GetHostItem<Microsoft.Office.Interop.PowerPoint.Application>();
            Globals.ThisAddIn = this;
            this.InternalStartup();
        }
    }

    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn { get; set; }
    }
}
