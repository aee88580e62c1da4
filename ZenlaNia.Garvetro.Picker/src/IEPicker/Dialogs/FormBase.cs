/*
 * Base form for the picker dialogs. On load it switches to font-based scaling once, applies the
 * engine's default font to the form and to its direct child controls, and then calls Localize so
 * that subclasses set their texts last.
 */
namespace ZenlaNia.Garvetro.IEPicker.Dialogs
{
  using System;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Windows.Forms;
  using System.Runtime.InteropServices;

  [ComVisible(false)]
  internal partial class FormBase : Form
  {
    #region Private Members

    /// <summary>
    /// Set by ApplyScaling so the scaling values are assigned at most once per form.
    /// </summary>
    private bool _isScalingDone;

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of <see cref="FormBase"/>.
    /// </summary>
    public FormBase()
    {
      InitializeComponent();
    }
    #endregion

    #region Override

    /// <summary>
    /// Raises the <see cref="Form.Load"/> event.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnLoad(EventArgs e)
    {
      // Runs before base.OnLoad so that Load handlers already see font-based scaling.
      ApplyScaling();
      base.OnLoad(e);
      Font = PickerEngine.DefaultFont;
      // Only direct children are visited, and each keeps its own size: a 12-point label stays
      // 12-point in the default font family.
      foreach (Control ctrl in this.Controls)
      {
        var fontSize = ctrl.Font.Size;
        ctrl.Font = new Font(PickerEngine.DefaultFont.Name, fontSize);
      }
      Localize();
    }
    #endregion

    #region Methods

    #region DPI

    /// <summary>
    /// Applies the scaling
    /// </summary>
    protected void ApplyScaling()
    {
      if (_isScalingDone)
        return;
      _isScalingDone = true;

      this.AutoScaleDimensions = new SizeF(7F, 15F);
      this.AutoScaleMode = AutoScaleMode.Font;
    }

    #endregion;

    internal virtual void Localize()
    {

    }
    #endregion
  }
}
