// Stand-in for Infragistics.Win (the commercial suite's shared layer: appearances, enums,
// conditions, UI elements and draw filters), written from the calls that part 001 makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Infragistics.Shared
{
    /// <summary>Namespace that part 001 imports; nothing of it is called.</summary>
    internal static class NamespaceMarker { }
}

namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default, True, False }
    public enum HAlign { Default, Left, Center, Right }
    public enum UIElementBorderStyle { Default, None, Solid, Etched, Rounded1, Rounded4 }
    public enum GradientStyle { Default, None, Vertical, Horizontal }
    public enum GradientAlignment { Default, Element }
    public enum TextTrimming { Default, None, EllipsisCharacter }
    public enum UIElementButtonState { Normal, MouseOver, Pressed }
    public enum ScaleImage { Never, Always }

    [Flags]
    public enum DrawPhase { None = 0, BeforeDrawBackground = 1, BeforeDrawBorders = 2 }

    /// <summary>The list behind the stand-ins' collections of keyed items: count, item by position or key, enumeration.</summary>
    public abstract class KeyedList<T> : IEnumerable<T> where T : class
    {
        internal KeyedList(Func<T, string> key) { _key = key; }
        private readonly Func<T, string> _key;
        internal readonly List<T> List = new List<T>();
        public int Count { get { return List.Count; } }
        public T this[int index] { get { return List[index]; } }
        public T this[string key] { get { return List.FirstOrDefault(i => _key(i) == key) ?? throw new KeyNotFoundException(key); } }
        public IEnumerator<T> GetEnumerator() { return List.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return List.GetEnumerator(); }
    }

    /// <summary>Visual settings of an element; the stand-in controls read them when they paint.</summary>
    public class Appearance
    {
        public Appearance() { }
        public object Image { get; set; }
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color ForeColor { get; set; }
        public Color BorderColor { get; set; }
        public int BorderSize { get; set; }
        public GradientStyle BackGradientStyle { get; set; }
        public GradientAlignment BackGradientAlignment { get; set; }
        public HAlign ImageHAlign { get; set; }
        public HAlign TextHAlign { get; set; }
        public TextTrimming TextTrimming { get; set; }

        /// <summary>The designer's string form of <see cref="TextHAlign"/>.</summary>
        public string TextHAlignAsString
        {
            get { return TextHAlign.ToString(); }
            set { TextHAlign = string.IsNullOrEmpty(value) ? HAlign.Default : (HAlign)Enum.Parse(typeof(HAlign), value, true); }
        }

        /// <summary>The image as a bitmap, when one was set.</summary>
        internal Image GetImage() { return Image as Image; }

        internal static ContentAlignment ToAlignment(HAlign a)
        {
            return a == HAlign.Center ? ContentAlignment.MiddleCenter : a == HAlign.Right ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
        }
    }

    /// <summary>Gives a condition the object it is evaluated for (a grid cell, for example).</summary>
    public interface IConditionContextProvider
    {
        object Context { get; }
    }

    /// <summary>A rule that decides whether a value (in its context) matches.</summary>
    public interface ICondition
    {
        bool Matches(object value, IConditionContextProvider contextProvider);
        event EventHandler PropertyChanged;
    }

    /// <summary>A painted part of a control: its bounds and the object it stands for.</summary>
    public class UIElement
    {
        protected UIElement(object context, Rectangle rect)
        {
            _context = context;
            Rect = rect;
        }
        private readonly object _context;
        public Rectangle Rect { get; internal set; }
        public Rectangle RectInsideBorders { get { var r = Rect; r.Inflate(-1, -1); return r; } }

        /// <summary>The context object when it is of the given type (or derives from it), else null.</summary>
        public object GetContext(Type type)
        {
            return _context != null && (type == null || type.IsInstanceOfType(_context)) ? _context : null;
        }

        /// <summary>The innermost element under the point; the stand-in's elements have no children.</summary>
        public virtual UIElement ElementFromPoint(Point point) { return Rect.Contains(point) ? this : null; }
    }

    /// <summary>Lets a caller paint in place of, or beside, the default drawing of elements.</summary>
    public interface IUIElementDrawFilter
    {
        DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams);
        bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams);
    }

    /// <summary>What a draw filter gets: the element and the graphics it is painted on.</summary>
    public struct UIElementDrawParams
    {
        internal UIElementDrawParams(UIElement element, Graphics graphics)
        {
            Element = element;
            Graphics = graphics;
        }
        public UIElement Element { get; }
        public Graphics Graphics { get; }

        public void DrawArrowIndicator(System.Windows.Forms.ScrollButton direction, Rectangle rect, UIElementButtonState state)
        {
            int cx = rect.Left + rect.Width / 2, cy = rect.Top + rect.Height / 2;
            Point[] points;
            switch (direction)
            {
                case System.Windows.Forms.ScrollButton.Up: points = new[] { new Point(cx - 3, cy + 2), new Point(cx + 4, cy + 2), new Point(cx, cy - 2) }; break;
                case System.Windows.Forms.ScrollButton.Left: points = new[] { new Point(cx + 2, cy - 3), new Point(cx + 2, cy + 4), new Point(cx - 2, cy) }; break;
                case System.Windows.Forms.ScrollButton.Right: points = new[] { new Point(cx - 2, cy - 3), new Point(cx - 2, cy + 4), new Point(cx + 2, cy) }; break;
                default: points = new[] { new Point(cx - 3, cy - 1), new Point(cx + 4, cy - 1), new Point(cx, cy + 3) }; break;
            }
            Graphics.FillPolygon(state == UIElementButtonState.Pressed ? Brushes.DimGray : Brushes.Black, points);
        }

        public void DrawBorders(UIElementBorderStyle borderStyle, Border3DSide sides, Color color, Rectangle rect, Rectangle clipRect)
        {
            if (borderStyle == UIElementBorderStyle.None) return;
            var state = Graphics.Save();
            Graphics.SetClip(clipRect);
            using (var pen = new Pen(color))
            {
                if ((sides & Border3DSide.Left) != 0) Graphics.DrawLine(pen, rect.Left, rect.Top, rect.Left, rect.Bottom - 1);
                if ((sides & Border3DSide.Top) != 0) Graphics.DrawLine(pen, rect.Left, rect.Top, rect.Right - 1, rect.Top);
                if ((sides & Border3DSide.Right) != 0) Graphics.DrawLine(pen, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 1);
                if ((sides & Border3DSide.Bottom) != 0) Graphics.DrawLine(pen, rect.Left, rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);
            }
            if (borderStyle == UIElementBorderStyle.Etched)
            {
                var inner = Rectangle.FromLTRB(rect.Left + 1, rect.Top + 1, rect.Right - 1, rect.Bottom);
                using (var pen = new Pen(SystemColors.ControlLightLight))
                {
                    if ((sides & Border3DSide.Left) != 0) Graphics.DrawLine(pen, inner.Left, inner.Top, inner.Left, inner.Bottom - 1);
                    if ((sides & Border3DSide.Top) != 0) Graphics.DrawLine(pen, inner.Left, inner.Top, inner.Right - 1, inner.Top);
                }
            }
            Graphics.Restore(state);
        }
    }

    /// <summary>Helpers of the stand-in for turning appearances into Windows Forms settings.</summary>
    internal static class Util
    {
        internal static void FillBackground(Graphics g, Rectangle r, Appearance a)
        {
            if (a == null || a.BackColor == Color.Empty || r.Width <= 0 || r.Height <= 0) return;
            if (a.BackColor2 != Color.Empty && (a.BackGradientStyle == GradientStyle.Vertical || a.BackGradientStyle == GradientStyle.Horizontal))
            {
                using (var b = new LinearGradientBrush(r, a.BackColor, a.BackColor2, a.BackGradientStyle == GradientStyle.Vertical ? LinearGradientMode.Vertical : LinearGradientMode.Horizontal))
                    g.FillRectangle(b, r);
            }
            else using (var b = new SolidBrush(a.BackColor)) g.FillRectangle(b, r);
        }
    }
}

namespace Infragistics.Win.HtmlPrintPreviewDialog { internal static class NamespaceMarker { } }
namespace Infragistics.Win.UltraWinDock { internal static class NamespaceMarker { } }
namespace Infragistics.Win.UltraWinEditors { internal static class NamespaceMarker { } }
namespace Infragistics.Win.UltraWinExplorerBar { internal static class NamespaceMarker { } }
namespace Infragistics.Win.UltraWinMaskedEdit { internal static class NamespaceMarker { } }
namespace Infragistics.Win.UltraWinSuperTip { internal static class NamespaceMarker { } }
namespace Infragistics.Win.UltraWinTabs
{
    /// <summary>Where the tabs of a tab control sit.</summary>
    public enum TabOrientation { Default, TopLeft, BottomLeft, LeftTop, RightTop }
}
namespace Infragistics.Win.UltraWinScrollBar
{
    /// <summary>Look of a control's scroll bars; the stand-in keeps the system look.</summary>
    public class ScrollBarLook { public Infragistics.Win.DefaultableBoolean ShowMinMaxButtons { get; set; } }
}
