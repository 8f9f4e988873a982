// Stand-in for the DevComponents DotNetBar library, written from what the project's callers use.
namespace DevComponents.DotNetBar
{
    public enum eColorSchemePart
    {
        BarBackground,
        BarBackground2,
        BarDockedBorder,
        ItemText,
        PanelBackground,
        PanelBackground2,
        PanelBorder,
        PanelText
    }

    /// <summary>
    /// The library's eDotNetBarStyle has many more styles; this stub offers only Office2007.
    /// </summary>
    public enum eDotNetBarStyle
    {
        Office2007
    }

    public enum eBorderType
    {
        SingleLine
    }

    public enum eButtonColor
    {
        Office2007WithBackground,
        OrangeWithBackground,
        MagentaWithBackground
    }

    public enum eCheckBoxStyle
    {
        CheckBox,
        RadioButton
    }

    public enum eCornerType
    {
        Rounded
    }

    public enum eStyleBorderType
    {
        Solid
    }

    public enum eStyleTextAlignment
    {
        Near,
        Center
    }
}
