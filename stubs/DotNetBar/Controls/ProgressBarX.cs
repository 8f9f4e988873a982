// Stand-in for the DevComponents DotNetBar library, written from what the project's callers use.
using System.Windows.Forms;

namespace DevComponents.DotNetBar.Controls
{
    /// <summary>A plain progress bar; TextVisible is stored and the text is not drawn.</summary>
    public class ProgressBarX : ProgressBar
    {
        public ProgressBarX()
        {
            // The form gives it a transparent background, as the library allows.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        public bool TextVisible { get; set; }
    }
}
