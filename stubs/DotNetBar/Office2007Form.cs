// Stand-in for the DevComponents DotNetBar library, written from what the project's callers use.
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>A plain form; the caption settings are stored and not drawn.</summary>
    public class Office2007Form : Form
    {
        public Font CaptionFont { get; set; }

        public bool EnableGlass { get; set; }
    }
}
