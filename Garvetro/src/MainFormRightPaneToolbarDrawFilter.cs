/*
 * Customizes how the Infragistics toolbar in the main form's right pane is drawn.
 * GetPhasesToFilter picks which elements get a draw phase: the "ShowPreview" button only while the
 * preview tab is active, plus popup tools, toolbars and the dock area. DrawElement then draws for
 * that element's type in the chosen phase. The active tab is read from MainForm on each call, so
 * nothing is cached between paints.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using System;
using System.Drawing;
using ZenlaNia.Drawing;
using System.Windows.Forms;
namespace ZenlaNia.Garvetro.Shell
{
  /// <summary>
  /// Klasse <see cref="MainFormRightPaneToolbarDrawFilter"/> : IUIElementDrawFilter.
  /// </summary>
  internal class MainFormRightPaneToolbarDrawFilter : IUIElementDrawFilter
  {
    #region Constructor 
    public MainFormRightPaneToolbarDrawFilter(MainForm mainForm)
    {
      this.MainForm = mainForm;
    }
    #endregion

    #region Properties 
    public MainForm MainForm { get; private set; }
    #endregion

    #region DrawElement filters

    /// <summary>
    /// Zeichnet einen nach unten zeigenden Pfeil am rechten Rand des Elements.
    /// </summary>
    private bool DrawArrow(ref UIElementDrawParams drawParams)
    {
      Rectangle rect;

      Rectangle r = drawParams.Element.Rect;
      // The arrow box is 10 wide and sits 15 from the right edge over the full height; with Right
      // = 100 it spans x 85 to 95.
      rect = new Rectangle(r.Right - 15, drawParams.Element.Rect.Top, 10, drawParams.Element.Rect.Height);

      drawParams.DrawArrowIndicator(ScrollButton.Down, rect, UIElementButtonState.Normal);

      // Returning false lets the default drawing for this phase continue after the arrow.
      return false;
    }

    #endregion

    #region IUIElementDrawFilter

    bool IUIElementDrawFilter.DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
    {
      if (drawParams.Element is ButtonToolUIElement)
      {
        return this.DrawArrow(ref drawParams);
      }

      else if (drawParams.Element is PopupToolUIElement)
      {
        Rectangle r = drawParams.Element.RectInsideBorders;

        // With Right = 50 and Bottom = 20, p is (45,17), so the triangle (45,17), (50,17), (47,20)
        // points down at the bottom-right corner.
        Point p = new Point(r.Right - 5, r.Bottom - 3);

        Point[] points =
          {
          p,
          new Point(p.X + 5, p.Y),
          new Point(p.X + 2, p.Y + 3)
        };

        drawParams.Graphics.FillPolygon(Brushes.Black, points);
      }

      else if (drawParams.Element is ToolbarUIElement)
      {
        // Returning true suppresses the toolbar's default background.
        return true;
      }

      else if (drawParams.Element is UltraToolbarsDockAreaUIElement)
      {
        // Only the left, top and right sides get an etched border; the bottom stays open.
        drawParams.DrawBorders(
          UIElementBorderStyle.Etched,
          Border3DSide.Left | Border3DSide.Top | Border3DSide.Right,
          KnownColors.LightLineGray,
          drawParams.Element.Rect,
          drawParams.Element.Rect
        );
      }

      return false;
    }

    DrawPhase IUIElementDrawFilter.GetPhasesToFilter(ref UIElementDrawParams drawParams)
    {
      if (drawParams.Element is ButtonToolUIElement)
      {
        ButtonTool tool = drawParams.Element.GetContext(typeof(ButtonTool)) as ButtonTool;

        if (tool == null)
        {
          return DrawPhase.None;
        }

        // The key match is ordinal and case-sensitive.
        if ((tool.Key.Equals("ShowPreview", StringComparison.Ordinal) && this.MainForm.ActiveRightPaneTab == RightPaneTab.Preview))
        {
          return DrawPhase.BeforeDrawBorders;
        }
      }

      else if (
        drawParams.Element is PopupToolUIElement
        )
      {
        return DrawPhase.BeforeDrawBorders;
      }

      else if (drawParams.Element is ToolbarUIElement)
      {
        return DrawPhase.BeforeDrawBackground;
      }

      else if (drawParams.Element is UltraToolbarsDockAreaUIElement)
      {
        if (drawParams.Element is ToolbarUIElement)
          return DrawPhase.BeforeDrawBackground;
        else if (drawParams.Element is UltraToolbarsDockAreaUIElement)
          return DrawPhase.BeforeDrawBorders;
        else return DrawPhase.None;
      }

      // This also covers a ButtonTool that is not the active preview button.
      return DrawPhase.None;
    }
    #endregion
  }
}
