// Stand-in for the DevComponents DotNetBar library, written from what the project's callers use.
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>A plain button; the colour table and image size are stored and not used.</summary>
    public class ButtonX : Button
    {
        private readonly ToolTip toolTip = new ToolTip();
        private string tooltipText;

        public eButtonColor ColorTable { get; set; }

        public Size ImageFixedSize { get; set; }

        public string Tooltip
        {
            get
            {
                return tooltipText;
            }
            set
            {
                tooltipText = value;
                toolTip.SetToolTip(this, value);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
