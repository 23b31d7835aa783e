/*
 * Base panel class. It keeps a panel's size in view pixels, and on each resize recomputes where
 * the panel sits in the window and the factors that turn its pixel coordinates into clip space. It
 * forwards mouse events to the UiElement list in Items, but only while the enabled flag is set,
 * and that flag starts false. TextureEditorScreen, for example, calls the base OnResize first and
 * then uses the fresh factors to build its own rectangles.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using static Fendavio.Utl;

public class ViewportScreen
{
    /// <summary>
    /// Defaults to false, so the mouse handlers below do nothing until SetEnabled(true) is called.
    /// </summary>
    private bool enabled;
    public System.Windows.Forms.Panel ContentPanel;
    public PanelId Id;
    public DockMode Dock;
    public Rectangle ViewBounds;
    public Rectangle ContentBounds;
    public Rectangle ViewportBounds;
    public bool isInteractive;
    public AnchorMode Anchoring;
    public Point Offset;
    public bool ScaleWithViewport;
    /// <summary>
    /// Factors of 2 / size that convert view pixels to clip units. ContentNormalize uses the
    /// on-screen ContentBounds size instead, and ViewportNormalize uses the viewport size.
    /// </summary>
    internal float NormalizeX;
    internal float NormalizeY;
    internal float ContentNormalizeX;
    internal float ContentNormalizeY;
    public float ViewScaleX;
    public float ViewScaleY;
    internal float ViewportNormalizeX;
    internal float ViewportNormalizeY;
    /// <summary>
    /// Zoom is the window height over 600; EffectiveZoom equals Zoom when ScaleWithViewport is set
    /// and 1 otherwise.
    /// </summary>
    internal float Zoom;
    internal float EffectiveZoom;
    public List<UiElement> Items = new List<UiElement>();
    /// <summary>
    /// Fraction of the viewport where the content centre goes when ScaleWithViewport is set and
    /// Anchoring is not Relative; the default 0.5, 0.5 centres it.
    /// </summary>
    public PointF AnchorPoint = new PointF(0.5f, 0.5f);
    public bool IsVisible = true;
    public System.Windows.Forms.AnchorStyles Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
    public TextBuilder TextBuilder = new TextBuilder();
    public int Margin = 5;

    public ViewportScreen(PanelId id, System.Drawing.Size size, DockMode dock)
    {
        Id = id;
        ViewBounds.Size = size;
        Dock = dock;
        // Set here so the factors are usable before the first OnResize; a 400-pixel-wide panel
        // gives 0.005.
        NormalizeX = 1.0f / size.Width * 2;
        NormalizeY = 1.0f / size.Height * 2;
    }

    public virtual bool IsEnabled()
    {
        return enabled;
    }

    public virtual void SetEnabled(bool value)
    {
        enabled = value;
    }

    public virtual void HandleMouseDown(MouseButtons buttons, Point pos)
    {
        if (IsEnabled())
        {
            // Every visible item is checked, not just the first one hit, so overlapping items all
            // receive the click. Coordinates are made item-local by subtracting the item's bounds
            // origin. An item the pointer is not over gets OnLeave if it was hovered.
            foreach (UiElement item in this.Items)
            {
                if (item.visible)
                {
                    if (item.bounds.Contains(pos))
                    {
                        item.OnMouseDown(buttons, new Point(pos.X - (int)item.bounds.X, pos.Y - (int)item.bounds.Y));

                        if (!item.IsHovered())
                            item.OnEnter();
                    }
                    else
                    {
                        if (item.IsHovered())
                            item.OnLeave();
                    }
                }
            }
        }
    }
    public virtual void HandleMouseMove(MouseButtons buttons, Point pos, int dx, int dy)
    {
        if (IsEnabled())
        {
            foreach (UiElement item in this.Items)
            {
                if (item.visible)
                {
                    // Only ButtonControl items get enter and leave calls here, each gated on
                    // IsEnabledState. Every visible item then gets the move in item-local
                    // coordinates, which are negative when the pointer is left of or above the
                    // item.
                    ButtonControl button = item as ButtonControl;
                    if (button != null)
                    {
                        if (button.bounds.Contains(pos))
                        {
                            if (button.IsEnabledState())
                            {
                                button.OnMouseEnter();
                            }
                        }
                        else
                        {
                            if (!button.IsEnabledState())
                                button.OnMouseLeave();
                        }
                    }
                    item.OnMouseMove(buttons, new Point(pos.X - (int)item.bounds.X, pos.Y - (int)item.bounds.Y));
                }
            }
        }
    }
    public virtual void HandleMouseUp(MouseButtons buttons)
    {
        if (IsEnabled())
        {
            // Mouse-up carries no position, so every visible item receives it wherever the pointer
            // is.
            foreach (UiElement item in this.Items)
            {
                if (item.visible)
                {
                    item.OnMouseUp(buttons);
                }
            }
        }
    }
    public virtual bool ContainsPoint(Point pos)
    {
        return this.ContentBounds.Contains(pos);
    }
    public virtual void OnLeave()
    {

    }

    public virtual void OnEnter()
    {

    }

    public virtual void OnInitialize()
    {

    }

    /// <summary>
    /// Called by Localization.ApplyTranslation() after the language is applied; panels that show localized
    /// texts override it to take them again.
    /// </summary>
    public virtual void OnTranslationApplied()
    {

    }

    public virtual void OnResize(int width, int height)
    {
        NormalizeX = 1.0f / ViewBounds.Width * 2;
        NormalizeY = 1.0f / ViewBounds.Height * 2;
        // A window 1080 pixels high gives Zoom 1.8.
        Zoom = (float)height / 600;
        EffectiveZoom = ScaleWithViewport ? Zoom : 1f;

        int left = 0;

        float ratio = (float)width / height;
        // 1.77778 is the 16:9 ratio, and wider windows are pillarboxed. For a 2560 by 1080 window
        // the viewport is (int)(1080 * 1.77778) = 1920 wide, with left = (2560 - 1920) / 2 = 320.
        // Narrower windows use the full window.
        if (ratio > 1.77778f)
        {
            left = (int)((width - (int)(height * 1.77778f)) / 2.0f);
            ViewportBounds = new Rectangle(left, 0, (int)(height * 1.77778f), height);
        }
        else
        {
            ViewportBounds = new Rectangle(0, 0, width, height);
        }

        ViewportNormalizeX = 1.0f / ViewportBounds.Width * 2;
        ViewportNormalizeY = 1.0f / ViewportBounds.Height * 2;

        // Offset is measured from the chosen edges in Zoom-scaled pixels. Left wins over Right,
        // and Bottom over Top, when both are set. With neither horizontal flag set, anchorX stays
        // 0. anchorY counts up from the window bottom, matching the origin GL.Viewport uses.
        if (this.Anchoring == AnchorMode.Relative)
        {
            int anchorX = 0;
            int anchorY = 0;
            if ((Anchor & System.Windows.Forms.AnchorStyles.Left) == System.Windows.Forms.AnchorStyles.Left)
            {
                anchorX = (int)(left + Offset.X * Zoom);
                ViewBounds.X = Offset.X;
            }
            else if ((Anchor & System.Windows.Forms.AnchorStyles.Right) == System.Windows.Forms.AnchorStyles.Right)
            {
                // Subtracting left keeps right-anchored content inside the pillarbox margin.
                anchorX = (int)(width - left - Offset.X * Zoom);
                ViewBounds.X = (int)(ViewportBounds.Width / Zoom - Offset.X);
            }

            if ((Anchor & System.Windows.Forms.AnchorStyles.Bottom) == System.Windows.Forms.AnchorStyles.Bottom)
            {
                anchorY = (int)(Offset.Y * Zoom);
                ViewBounds.Y = Offset.Y;
            }
            else if ((Anchor & System.Windows.Forms.AnchorStyles.Top) == System.Windows.Forms.AnchorStyles.Top)
            {
                anchorY = (int)(height - Offset.Y * Zoom);
                // A 600-pixel-high window gives 500 - Offset.Y here.
                ViewBounds.Y = (int)(height / 1.2 - Offset.Y);
            }

            // The content size is multiplied by Zoom only when ScaleWithViewport is set.
            ContentBounds = new Rectangle(anchorX, anchorY, (int)(ViewBounds.Width * (ScaleWithViewport ? Zoom : 1.0f)), (int)(ViewBounds.Height * (ScaleWithViewport ? Zoom : 1.0f)));
        }
        else if (ScaleWithViewport)
        {
            ContentBounds.Width = (int)(ViewBounds.Width * Zoom);
            ContentBounds.Height = (int)(ViewBounds.Height * Zoom);

            // For example, a 1920-wide viewport at X 320 with anchor 0.5 and 800-wide content
            // gives X = 320 + 960 - 400 = 880.
            ContentBounds.X = (int)(ViewportBounds.X + ViewportBounds.Width * AnchorPoint.X - ContentBounds.Width / 2);
            ContentBounds.Y = (int)(ViewportBounds.Y + ViewportBounds.Height * AnchorPoint.Y - ContentBounds.Height / 2);
        }
        else
        {
            // The content keeps its native size, centred in the whole window rather than in the
            // viewport.
            ContentBounds = new Rectangle((int)((width - ViewBounds.Width) / 2.0f), (int)((height - ViewBounds.Height) / 2.0f), ViewBounds.Width, ViewBounds.Height);
        }

        // These factors depend on the final ContentBounds, so they come after all three branches.
        ContentNormalizeX = 1.0f / ContentBounds.Width * 2;
        ContentNormalizeY = 1.0f / ContentBounds.Height * 2;
        ViewScaleX = 2.0f / ViewBounds.Width;
        ViewScaleY = 2.0f / ViewBounds.Height;

        // Items update last, so they read the newly computed factors.
        foreach (UiElement item in this.Items)
        {
            item.OnUpdate();
        }

    }
    public virtual void OnRender(ViewerState state, float iScaleChange)
    {

    }
}
