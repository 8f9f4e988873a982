// Stand-in for the DevComponents DotNetBar library, written from what the project's callers use.
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar.Controls
{
    /// <summary>A plain text box; border, highlight and watermark settings are stored and not drawn.</summary>
    public class TextBoxX : TextBox
    {
        public TextBoxBorder Border { get; } = new TextBoxBorder();

        public Color FocusHighlightColor { get; set; }

        public string WatermarkText { get; set; }
    }

    public class TextBoxBorder
    {
        public string Class { get; set; }
    }
}
