// Stand-in for DevComponents.DotNetBar, a commercial control library that no registry serves: plain WinForms
// controls with only the members that the plug-in sets.
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public enum eBorderType { SingleLine }
    public enum eColorSchemePart { PanelText }
    public enum eButtonColor { BlueWithBackground }
    public enum eCornerType { Square }

    public class ElementStyleColor
    {
        public eColorSchemePart ColorSchemePart { get; set; }
    }

    public class ElementStyle
    {
        public eBorderType Border { get; set; }
        public int BorderWidth { get; set; }
        public ElementStyleColor ForeColor { get; } = new ElementStyleColor();
        public int GradientAngle { get; set; }
        public StringAlignment LineAlignment { get; set; }
        public bool WordWrap { get; set; }
        public string Class { get; set; }
        public eCornerType CornerType { get; set; }
    }

    /// <summary>A panel that shows its Text.</summary>
    public class PanelEx : Label
    {
        public bool AntiAlias { get; set; }
        public Color CanvasColor { get; set; }
        public ElementStyle Style { get; } = new ElementStyle();
    }

    public class ButtonX : Button
    {
        public eButtonColor ColorTable { get; set; }
    }
}
