// Stand-in for the DevExpress suite (DevExpress.Utils), written from ProTitration's calls only.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    [System.Flags]
    public enum StyleOptions { StyleEnabled = 1, UseBackColor = 2, UseDrawFocusRect = 4, UseFont = 8, UseForeColor = 16, UseImage = 32 }
    public enum HorzAlignment { Default, Center }
    public enum VertAlignment { Center }

    /// <summary>An appearance (font, colours, alignment, image) that editors and grids paint or apply.</summary>
    public class ViewStyle
    {
        public Font Font;
        public StyleOptions Options;
        public HorzAlignment HAlignment;
        public Image Image;
        public Color BackColor, ForeColor;

        // src passes (name, parent, font, imageName, options, three flags (true,false,false), h, v, image, back, fore);
        // the names, flags and vertical alignment (always Center, as controls centre text anyway) change nothing src relies on.
        public ViewStyle(string name, string parentName, Font font, string imageName, StyleOptions options, bool b1, bool b2, bool b3,
            HorzAlignment hAlignment, VertAlignment vAlignment, Image image, Color backColor, Color foreColor)
        {
            Font = font; Options = options; HAlignment = hAlignment; Image = image; BackColor = backColor; ForeColor = foreColor;
        }
        protected ViewStyle(string name, string parentName, Font font, StyleOptions options, Color backColor, Color foreColor)
        {
            Font = font; Options = options; BackColor = backColor; ForeColor = foreColor;
        }

        /// <summary>The alignment as a ContentAlignment (Default reads as left, vertically centred).</summary>
        public ContentAlignment TextAlign => HAlignment == HorzAlignment.Center ? ContentAlignment.MiddleCenter : ContentAlignment.MiddleLeft;

        /// <summary>Puts this appearance on a control: font, colours, and text alignment where the control has one.</summary>
        public void ApplyTo(Control c)
        {
            if ((Options & StyleOptions.StyleEnabled) == 0) return;
            if (Font != null) c.Font = Font;
            if (!BackColor.IsEmpty) c.BackColor = BackColor;
            if (!ForeColor.IsEmpty) c.ForeColor = ForeColor;
            if (c is ButtonBase b) { b.TextAlign = TextAlign; if (Image != null) b.Image = Image; }
            else if (c is Label l) l.TextAlign = TextAlign;
            else if (c is TextBox t) t.TextAlign = HAlignment == HorzAlignment.Center ? HorizontalAlignment.Center : HorizontalAlignment.Left;
        }
    }

    /// <summary>A ViewStyle with a second back colour and a gradient direction, as grids paint rows.</summary>
    public class ViewStyleEx : ViewStyle
    {
        public Color BackColor2;
        public LinearGradientMode GradientMode;
        public ViewStyleEx(string name, string parentName, Font font, StyleOptions options, Color backColor, Color foreColor, Color backColor2, LinearGradientMode gradientMode)
            : base(name, parentName, font, options, backColor, foreColor)
        { BackColor2 = backColor2; GradientMode = gradientMode; }
    }
}
