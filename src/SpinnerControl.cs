using System;
using System.Drawing;
using System.Windows.Forms;
using OpenTK;
using Fendavio;

/// <summary>
/// Numeric field drawn with OpenGL. The value lives in a WinForms MouseWheelNumericUpDown kept off
/// screen (the owner puts it in its ContentPanel), which takes the keyboard while the field is
/// entered; every change of its value is passed on to the owner's handler.
/// </summary>
public sealed class SpinnerControl : UiElement
{
    public delegate void ValueChangedHandler(SpinnerControl sender);

    public MouseWheelNumericUpDown valueBox;
    public DialogScreen Owner;
    /// <summary>
    /// Drawn right after the value, e.g. a unit.
    /// </summary>
    public string Text;
    private ValueChangedHandler valueChanged;
    private Utl.TextBuilder textBuilder = new Utl.TextBuilder();

    public SpinnerControl(string name, string text, Rectangle area, int value, bool readOnly, DialogScreen dialog, ValueChangedHandler onChanged)
        : base(name, area)
    {
        Owner = dialog;
        Text = text;
        valueChanged = onChanged;
        valueBox = new MouseWheelNumericUpDown();
        valueBox.Location = new Point(5000, 5000);
        valueBox.ReadOnly = readOnly;
        valueBox.Value = value;
        valueBox.ValueChanged += new EventHandler(ValueBoxValueChanged);

        textBuilder.SetColor(new Vector4(1f, 1f, 1f, 1f));
        textBuilder.SetAlignment(Utl.TextAlignment.Right);
    }

    void ValueBoxValueChanged(object sender, EventArgs e)
    {
        if (valueChanged != null)
            valueChanged(this);
    }

    public override void OnEnter()
    {
        valueBox.Focus();
        base.OnEnter();
    }

    /// <summary>
    /// Right-aligns the value in the field, in the owner's content space (scaleX and scaleY are
    /// its ContentNormalize values).
    /// </summary>
    public override void Draw(float scaleX, float scaleY, float alpha = 1f)
    {
        if (!visible)
            return;
        float zoom = Owner.ScaleWithViewport ? Owner.Zoom : 1f;
        textBuilder.SetFontSize((int)(9f * zoom));
        textBuilder.SetScaleX(scaleX);
        textBuilder.SetScaleY(scaleY);
        textBuilder.Position = new Vector3(-1f + (int)(bounds.Right * zoom) * scaleX, 1f - (int)(bounds.Y * zoom) * scaleY, 0f);
        Utl.DrawText(((int)valueBox.Value).ToString() + Text, textBuilder, AppContext.GetInstance().GetHost().Textures, false);
    }
}
