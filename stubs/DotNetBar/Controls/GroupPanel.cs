// Stand-in for the DevComponents DotNetBar library, written from what the project's callers use.
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar.Controls
{
    /// <summary>A plain panel; the style settings are stored and not drawn.</summary>
    public class GroupPanel : Panel
    {
        public Color CanvasColor { get; set; }

        public eDotNetBarStyle ColorSchemeStyle { get; set; }

        public GroupPanelStyle Style { get; } = new GroupPanelStyle();
    }

    public class GroupPanelStyle
    {
        public eColorSchemePart BackColorSchemePart { get; set; }

        public eColorSchemePart BackColor2SchemePart { get; set; }

        public int BackColorGradientAngle { get; set; }

        public eColorSchemePart BorderColorSchemePart { get; set; }

        public eStyleBorderType BorderTop { get; set; }

        public eStyleBorderType BorderBottom { get; set; }

        public eStyleBorderType BorderLeft { get; set; }

        public eStyleBorderType BorderRight { get; set; }

        public int BorderTopWidth { get; set; }

        public int BorderBottomWidth { get; set; }

        public int BorderLeftWidth { get; set; }

        public int BorderRightWidth { get; set; }

        /// <summary>
        /// Corners stay square in this stub, unlike the library's GroupPanel, which rounds them by
        /// CornerType and CornerDiameter.
        /// </summary>
        public int CornerDiameter { get; set; }

        public eCornerType CornerType { get; set; }

        public eStyleTextAlignment TextAlignment { get; set; }

        public eStyleTextAlignment TextLineAlignment { get; set; }

        public eColorSchemePart TextColorSchemePart { get; set; }
    }
}
