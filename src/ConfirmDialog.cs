/*
 * Asks the player to confirm applying a dragged piece to a target piece, then resolves it.
 * StartAction stores the source and target, hides the target, decides from the target's id whether
 * this is a hit or an effect, and switches the host context to this panel. OnRender draws one of
 * four messages, chosen from the operation and the source unit's state, and then the two buttons.
 * Confirming rolls the outcome, finishes the main panel's mouse selection and shows the target
 * again. Cancelling only shows the target again. Both disable the dialog and reset the host
 * context to None.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Fendavio;
using OpenTK;
using OpenTK.Graphics.OpenGL;

public sealed class ConfirmDialog : DialogScreen
{
    #region Fields

    /// <summary>
    /// The type of the operation.
    /// </summary>
    Operation type;

    /// <summary>
    /// The button used to confirm the operation.
    /// </summary>
    ButtonControl confirm;
    /// <summary>
    /// The button used to cancel the operation.
    /// </summary>
    ButtonControl cancel;

    /// <summary>
    /// The piece that is going to be applied.
    /// </summary>
    public CursorState SourceUnit;

    /// <summary>
    /// The target unit.
    /// </summary>
    CursorState target;

    #endregion

    public ConfirmDialog(PanelId id, Size scaledResolution,
        MessageBoxButtons msgbuttons, DockMode dockMode)
        : base(id, scaledResolution, msgbuttons, dockMode)
    {
        // Both buttons are 64 by 23 on one row at y 116, confirm at x 43 and cancel at x 132;
        // their captions come from the localization table.
        confirm = new ButtonControl(StringDecoder.LookupString(-1118858534), AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118858579)].GetText(),
            new Rectangle(43, 116, 64, 23),
            this, new ButtonControl.ClickHandler(OnConfirm), null);
        cancel = new ButtonControl(StringDecoder.LookupString(-1118859182), AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118858574)].GetText(),
            new Rectangle(132, 116, 64, 23),
            this, new ButtonControl.ClickHandler(OnCancel), null);

        Items.Add(confirm);
        Items.Add(cancel);

        // The text builder is set up once here for white, centred text; OnRender only changes its
        // size, scale and position each frame.
        TextBuilder = new Utl.TextBuilder();
        TextBuilder.SetColor(new Vector4(1f, 1f, 1f, 1f));
        TextBuilder.SetAlignment(Utl.TextAlignment.Center);
        TextBuilder.SetStyle(2);
    }

    public override void OnInitialize()
    {
        // Normal and hover backgrounds are two 64 by 23 cells side by side in a 256 by 256 sheet;
        // the hover cell starts one pixel past the normal cell's width, at x 65.
        confirm.AddSpriteRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Normal, 62400, new Rectangle(0, 96, 64, 23), 256, 256);
        confirm.AddSpriteRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Hover, 62400, new Rectangle(64 + 1, 96, 64, 23), 256, 256);
        cancel.AddSpriteRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Normal, 62400, new Rectangle(0, 96, 64, 23), 256, 256);
        cancel.AddSpriteRegion(ButtonControl.RegionLayer.Background, ButtonControl.ButtonState.Hover, 62400, new Rectangle(64 + 1, 96, 64, 23), 256, 256);
    }

    /// <summary>
    /// Called on confirming the operation.
    /// </summary>
    void OnConfirm(ButtonControl sender)
    {
        // A hit rolls an outcome against the target's hit flag. Only a Consumed result removes the
        // source piece, from the panel that GetOwnerForKind maps its kind to.
        if (type == Operation.Hit)
        {
            HitResolver.PieceFlagResult result = HitResolver.RollOutcome(SourceUnit.Unit, HitResolver.FlagFromCode(target.Unit.Source.Id));
            if (result == HitResolver.PieceFlagResult.Consumed)
            {
                (AppContext.Panels[MouseSelectionHandler.GetOwnerForKind(SourceUnit)] as ActionTarget).RemovePiece(SourceUnit);
            }
        }
        else
        {
            // The effect case applies the roll without checking a result.
            CombatRules.RollEffect(SourceUnit.Unit, CombatRules.ToFlag(target.Unit.Source.Id));
        }

        // ConfirmSelection removes the selected piece from its source panel and clears the
        // selection; this runs for both operations, after the roll.
        AppContext.MainPanel.Mouse.ConfirmSelection();
        target.isVisible = true;
        SetEnabled(false);
        // Resetting the context to None undoes the Confirm context set in StartAction.
        AppContext.GetInstance().GetHost().Context = PanelId.None;
    }

    /// <summary>
    /// Called when user pressed Cancel button, hides this window.
    /// </summary>
    /// <param name="sender">Sender.</param>
    void OnCancel(ButtonControl sender)
    {
        // Unlike OnConfirm, this does not touch the main panel's mouse selection.
        target.isVisible = true;
        SetEnabled(false);
        AppContext.GetInstance().GetHost().Context = PanelId.None;
    }

    public void StartAction(CursorState source, CursorState targetPiece)
    {
        SetEnabled(true);
        SourceUnit = source;
        target = targetPiece;
        target.isVisible = false;
        // The hit flag is checked first, so an id that carries both flags is treated as a hit.
        // SetEnabled and the hidden target are applied before this check, so they have already
        // taken effect if the exception below is thrown.
        if (HitResolver.FlagFromCode(targetPiece.Unit.Source.Id) != 0)
        {
            type = Operation.Hit;
        }
        else if (CombatRules.ToFlag(targetPiece.Unit.Source.Id) != 0)
        {
            type = Operation.Effect;
        }
        else
        {
            // An id with neither flag cannot be confirmed and throws.
            throw new Exception();
        }
        AppContext.GetInstance().GetHost().Context = PanelId.Confirm;
    }

    public override void OnRender(ViewerState state, float delta)
    {
        // The viewport is narrowed to the dialog's content bounds before anything is drawn, so the
        // coordinates below are relative to the dialog.
        GL.Viewport(ContentBounds);
        GL.MatrixMode(MatrixMode.Modelview);
        GL.LoadIdentity();
        DrawBackdrop(state, delta);

        TextBuilder.SetFontSize((int)(9f * Zoom));
        TextBuilder.SetScaleX(ContentNormalizeX);
        TextBuilder.SetScaleY(ContentNormalizeY);
        // X is centred as -1 plus half the content width times the x scale; with a scale of 2 /
        // Width, a width of 240 gives -1 + 120 * (2 / 240) = 0. Y sits 25 zoomed pixels below the
        // top edge.
        TextBuilder.Position = new Vector3(-1f + ContentBounds.Width / 2 * TextBuilder.GetScaleX(),
            1f - (int)(25f * Zoom) * TextBuilder.GetScaleY(), 0f);

        // There are four messages. A hit gets one. An effect gets one when the source has no
        // stacks, one when the source's element matches the class of the target's effect flag, and
        // one otherwise.
        if (type == Operation.Hit)
        {
            Utl.DrawText(AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118844993)].GetText(), TextBuilder, state.Textures, false);
        }
        else if (SourceUnit.Unit.StackCount == 0)
        {
            Utl.DrawText(AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118858617)].GetText(), TextBuilder, state.Textures, false);
        }
        else if (SourceUnit.Unit.Element == CombatRules.ClassOf(CombatRules.ToFlag(target.Unit.Source.Id)))
        {
            Utl.DrawText(AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118858612)].GetText(), TextBuilder, state.Textures, false);
        }
        else
        {
            Utl.DrawText(AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118858607)].GetText(), TextBuilder, state.Textures, false);
        }

        confirm.Draw(ViewScaleX, ViewScaleY, 1f);
        cancel.Draw(ViewScaleX, ViewScaleY, 1f);
    }

    enum Operation
    {
        Hit, Effect
    }
}
