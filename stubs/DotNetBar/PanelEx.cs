// Stand-in for the DevComponents DotNetBar library, written from what the project's callers use.
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>A plain panel; the style settings are stored and not drawn.</summary>
    public class PanelEx : Panel
    {
        public Color CanvasColor { get; set; }

        public eDotNetBarStyle ColorSchemeStyle { get; set; }

        public PanelStyle Style { get; } = new PanelStyle();
    }

    public class PanelStyle
    {
        public StringAlignment Alignment { get; set; }

        public SchemeColor BackColor1 { get; } = new SchemeColor();

        public SchemeColor BackColor2 { get; } = new SchemeColor();

        public SchemeColor BorderColor { get; } = new SchemeColor();

        public SchemeColor ForeColor { get; } = new SchemeColor();

        public eBorderType Border { get; set; }

        public int GradientAngle { get; set; }
    }

    /// <summary>A colour given as a part of the colour scheme.</summary>
    public class SchemeColor
    {
        public eColorSchemePart ColorSchemePart { get; set; }
    }
}
