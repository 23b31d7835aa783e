/*
 * Draws the viewer's 2D overlays on top of the map with immediate-mode OpenGL: labels over active
 * actors, a top-left info panel, centred timed notices, a minimap with a heading arrow, a bottom
 * chat strip and a cursor icon. Each method reads ViewerState and static AppContext members and
 * mostly converts pixel positions to normalized device coordinates as -1 + pixels * (2 / size).
 * Text goes through a Utl.TextBuilder passed to Utl.DrawText or Utl.DrawDisplayListText. Every
 * method except DrawRouteMarkers sets its own GL viewport and brackets its work with balanced
 * PushMatrix/PopMatrix calls after LoadIdentity. The viewport a method sets stays in effect after
 * it returns, so later drawing depends on call order. DrawRouteMarkers draws into whatever
 * viewport and matrix are current.
 */
using System;
using System.Drawing;
using Fendavio;

/// <summary>
/// Holds only static methods and keeps no state of its own, so every input comes from the arguments
/// and from AppContext.
/// </summary>
public sealed class OverlayRenderer
{
    /// <summary>
    /// Draws each active actor's scene name over its projected screen point in the current
    /// viewport. The font size is 9 * map.Offset truncated to a whole number, so an Offset of 1.5
    /// gives 13.5 and then 13.
    /// </summary>
    public static void DrawRouteMarkers(AppContext.WorldMap map, ViewerState state)
    {
        Utl.TextBuilder text = new Utl.TextBuilder();
        // PixelSizeX and PixelSizeY are used below as the size of one pixel in normalized device
        // coordinates, so a pixel count p becomes -1 + p * PixelSize.
        text.SetScaleX(map.PixelSizeX);
        text.SetScaleY(map.PixelSizeY);
        text.SetFontSize((float)(int)(9f * map.Offset));
        text.SetOutlineColor(new OpenTK.Vector4(0f, 0f, 0f, 1f));
        text.SetAlignment(Utl.TextAlignment.Center);
        text.SetTextColor(Utl.TextColor.Marker);
        // A single builder serves every actor and only its Position changes inside the loop, so
        // the style set above applies to all labels. Inactive entries are skipped without drawing.
        for (int i = 0; i < map.Registry.Entries.Count; i++)
        {
            WanderingActor actor = map.Registry.Entries[i];
            if (actor.IsActive)
            {
                double[] screen;
                // Index 0 and index 1 of the filled array are read as the pixel x and y of the
                // actor's position.
                map.Project(ref actor.Placement.Position, out screen);
                // The label is lifted (100 + mesh origin Y) * Tint.X pixels above the projected
                // point, and both sums are truncated to whole pixels before conversion. Example:
                // screen y 200, origin Y 20 and Tint.X 0.5 give 200 + 60 = 260 pixels.
                text.Position = new OpenTK.Vector3(-1f + (int)screen[0] * map.PixelSizeX, -1f + ((int)(screen[1] + (100f + actor.Scene.Mesh.Origin.Y) * state.Tint.X) * map.PixelSizeY), 0f);
                Utl.DrawText(actor.Scene.GetName(), text, state.Textures);
            }
        }
    }
    /// <summary>
    /// Has two parts. The first is a small panel at the top left, shown while dragging, while
    /// blending, or for 15 seconds after the first Primitives entry's Time. The second is centred
    /// save and title notices that fade out within 5 seconds. lineY is the starting pixel row for
    /// the notices, counted up from the bottom, and changes to it stay inside this call.
    /// </summary>
    public static void DrawStatusOverlay(int[] viewport, float lineY, ViewerState state)
    {
        // The viewport array is read as x, y, width and height. Index 1 is never used.
        int viewWidth = viewport[2], viewHeight = viewport[3];
        float scale = viewHeight / 600f;
        // scale is zero only when the height is 0. Returning here skips both parts, including the
        // viewport reset further down.
        if (scale == 0f) return;
        // Any one of the three conditions opens the panel. Each line inside checks its own
        // condition again, so the panel shows one to three lines.
        if (state.GetDragging() || state.GetUseBlending() ||
            (state.Primitives.Count > 0 && state.Primitives[0].Time.AddSeconds(15) > DateTime.Now))
        {
            OpenTK.Graphics.OpenGL.GL.PushMatrix();
            OpenTK.Graphics.OpenGL.GL.LoadIdentity();
            // The panel is a 400x100-pixel viewport 20 pixels right of the viewport x. Its top
            // edge sits 116 pixels below the top, which is where the 96-pixel minimap frame from
            // DrawMinimap ends.
            OpenTK.Graphics.OpenGL.GL.Viewport(viewport[0] + 20, viewHeight - 216, 400, 100);

            // x and y are one pixel of this viewport in NDC: 2/400 = 0.005 and 2/100 = 0.02. The
            // lines therefore sit 60, 40 and 20 pixels above the panel bottom.
            float x = 0.005f, y = 0.02f;
            Utl.TextBuilder info = new Utl.TextBuilder();
            info.Position = new OpenTK.Vector3(-1, -1 + 60 * y, 0);
            info.SetFontSize(12f);
            info.SetScaleX(x);
            info.SetScaleY(y);
            info.SetColor(new OpenTK.Vector4(1, 0.5f, 0, 1));
            info.SetOutlineColor(new OpenTK.Vector4(0f, 0f, 0f, 1f));
            // The drag line is a lookup string followed by ActiveIndex.
            if (state.GetDragging()) Utl.DrawText(StringDecoder.LookupString(-1118859040) + state.ActiveIndex.ToString(), info, state.Textures);
            if (state.GetUseBlending())
            {
                info.Position = new OpenTK.Vector3(-1, -1 + 40 * y, 0);
                // Each coordinate is written as a sign prefix (chosen by whether the value is
                // negative), then the whole part of its absolute value, a separator and the
                // fractional digits. Example: X = -12.375 gives the negative prefix, 12, and
                // digits taken from 0.375. Position.Z fills the second value.
                string x_str = (AppContext.Map.Position.X < 0 ? StringDecoder.LookupString(-1118832188) : StringDecoder.LookupString(-1118832163)) +
                        ((int)Math.Abs(AppContext.Map.Position.X)).ToString(StringDecoder.LookupString(-1118859021));
                // Math.Abs(X % 1) always lies in [0, 1) because the sign was already written.
                // Substring(2) drops the first two characters of the formatted fraction and throws
                // if that string is shorter than two characters.
                x_str += StringDecoder.LookupString(-1118859014) + Math.Abs(AppContext.Map.Position.X % 1).ToString(StringDecoder.LookupString(-1118859070)).Substring(2);
                string y_str = (AppContext.Map.Position.Z < 0 ? StringDecoder.LookupString(-1118832188) : StringDecoder.LookupString(-1118832163)) +
                        ((int)Math.Abs(AppContext.Map.Position.Z)).ToString(StringDecoder.LookupString(-1118859021));
                y_str += StringDecoder.LookupString(-1118859014) + Math.Abs(AppContext.Map.Position.Z % 1).ToString(StringDecoder.LookupString(-1118859070)).Substring(2);
                // The third value is ZoomLevel, formatted with the same format string as the
                // fractions.
                string z_str = StringDecoder.LookupString(-1118859050) + state.ZoomLevel.ToString(StringDecoder.LookupString(-1118859070));
                // The map id comes first, followed by the three values joined by separator
                // strings.
                Utl.DrawText(AppContext.Map.GetMapId().ToString() + StringDecoder.LookupString(-1118859098) + x_str + StringDecoder.LookupString(-1118859090) + y_str + StringDecoder.LookupString(-1118832311) + z_str, info, state.Textures);
            }
            // Shows the first Primitives entry for 15 seconds after its Time, on the lowest panel
            // line, in a 10-point font and a redder colour.
            if (state.Primitives.Count > 0 && state.Primitives[0].Time.AddSeconds(15) > DateTime.Now)
            {
                info.Position = new OpenTK.Vector3(-1, -1 + 20 * y, 0);
                ChatMessage item = state.Primitives[0];
                System.TimeSpan span = item.Time.AddSeconds(15) - DateTime.Now;
                info.SetColor(new OpenTK.Vector4(1f, 0.3f, 0f, 1f));
                // span.Seconds is the whole-second component, which equals the whole seconds left
                // inside this 15-second window. The text stays opaque until less than one second
                // remains, then fades with the milliseconds: 400 ms left gives alpha 0.4.
                info.SetAlpha(span.Seconds >= 1 ? 1 : span.Milliseconds / 1000f);
                info.SetFontSize(10f);
                Utl.DrawText(item.Text, info, state.Textures);
            }
            // This restores the matrix pushed for the panel. The 400x100 viewport stays set until
            // the full-size viewport below replaces it.
            OpenTK.Graphics.OpenGL.GL.PopMatrix();
        }

        DateTime now = DateTime.Now;
        // now is read once, so both checks and both fades use the same instant. Each notice lasts
        // 5 seconds from its timestamp, and the title also needs a non-empty TitleText.
        bool showTitle = state.TitleText != string.Empty && state.GetLastUpdateTime().AddSeconds(5) > now,
            showSaved = state.GetLastSaveTime().AddSeconds(5) > now;
        OpenTK.Graphics.OpenGL.GL.PushMatrix();
        OpenTK.Graphics.OpenGL.GL.LoadIdentity();
        // Runs whether or not a notice is shown. Unless the method returned early, it leaves a
        // viewport covering the full height at the viewport x, with width viewWidth.
        OpenTK.Graphics.OpenGL.GL.Viewport(viewport[0], 0, viewWidth, viewHeight);

        if (showTitle || showSaved)
        {
            // pw and ph are one window pixel in NDC. For example, a width of 800 gives 2/800 =
            // 0.0025.
            float pw = 1f / viewWidth * 2, ph = 1f / viewHeight * 2;
            Utl.TextBuilder text = new Utl.TextBuilder();
            text.SetScaleX(pw);
            text.SetScaleY(ph);
            // The font size follows window height as 9 * height/600, truncated. A 900-high window
            // gives 13.5 and then 13.
            text.SetFontSize((float)(int)(9 * scale));
            text.SetOutlineColor(new OpenTK.Vector4(0f, 0f, 0f, 1f));
            text.SetAlignment(Utl.TextAlignment.Center);

            if (showSaved)
            {
                System.TimeSpan span = state.GetLastSaveTime().AddSeconds(5) - now;
                text.SetAlpha(span.Seconds >= 1 ? 1 : span.Milliseconds / 1000f);
                text.SetTextColor(Utl.TextColor.Info);
                // The x position is the window centre, where viewWidth / 2 is integer division and
                // rounds odd widths down. lineY is truncated to a whole pixel.
                text.Position = new OpenTK.Vector3(-1f + (viewWidth / 2) * pw, -1 + (int)lineY * ph, 0);
                Utl.DrawText(AppContext.GetInstance().GetSession().PlayerName, text, state.Textures);
                // Each line drawn raises lineY by 16 * Map.Offset pixels, so the next line stacks
                // above it. The title therefore lands zero, one or two lines up, depending on what
                // the saved notice drew.
                lineY += 16 * AppContext.Map.Offset;
                if (AppContext.GetInstance().GetSession().ShortName != string.Empty)
                {
                    text.SetTextColor(Utl.TextColor.Default);
                    text.Position = new OpenTK.Vector3(-1f + (viewWidth / 2) * pw, -1 + (int)lineY * ph, 0);
                    // ShortName is cut to its first 10 characters. The width DrawText returns is
                    // used to place the icon against the left edge of the centred text.
                    float width = Utl.DrawText(AppContext.GetInstance().GetSession().ShortName.Length > 10 ? AppContext.GetInstance().GetSession().ShortName.Substring(0, 10)
                        : AppContext.GetInstance().GetSession().ShortName, text, state.Textures);
                    // Modulate multiplies the icon texture by the colour below, so it takes the
                    // text's current alpha. The TexEnv call after the quad restores Replace so
                    // later text draws unaffected.
                    OpenTK.Graphics.OpenGL.GL.TexEnv(OpenTK.Graphics.OpenGL.TextureEnvTarget.TextureEnv, OpenTK.Graphics.OpenGL.TextureEnvParameter.TextureEnvMode, (int)OpenTK.Graphics.OpenGL.TextureEnvMode.Modulate);
                    OpenTK.Graphics.OpenGL.GL.Color4(1f, 1f, 1f, text.GetColor().W);
                    RenderState.BindTexture(TextureAtlas.TextureSlot.TagIcon);
                    // The icon quad runs from 18*Offset to 2*Offset pixels left of the text's left
                    // edge (centre minus half the width). Vertically it runs from 14*Offset below
                    // to 2*Offset above the text position, making a 16*Offset-pixel square.
                    OpenTK.Graphics.OpenGL.GL.Begin(OpenTK.Graphics.OpenGL.PrimitiveType.Quads);
                    OpenTK.Graphics.OpenGL.GL.TexCoord2(0f, 1f);
                    OpenTK.Graphics.OpenGL.GL.Vertex2(text.Position.X - (18 * AppContext.Map.Offset + width / 2) * pw,
                        text.Position.Y - ((14 * AppContext.Map.Offset)) * ph);
                    OpenTK.Graphics.OpenGL.GL.TexCoord2(1f, 1f);
                    OpenTK.Graphics.OpenGL.GL.Vertex2(text.Position.X - (2 * AppContext.Map.Offset + width / 2) * pw,
                        text.Position.Y - ((14 * AppContext.Map.Offset)) * ph);
                    OpenTK.Graphics.OpenGL.GL.TexCoord2(1f, 0f);
                    OpenTK.Graphics.OpenGL.GL.Vertex2(text.Position.X - (2 * AppContext.Map.Offset + width / 2) * pw,
                        text.Position.Y + (2 * AppContext.Map.Offset) * ph);
                    OpenTK.Graphics.OpenGL.GL.TexCoord2(0, 0);
                    OpenTK.Graphics.OpenGL.GL.Vertex2(text.Position.X - (18 * AppContext.Map.Offset + width / 2) * pw,
                        text.Position.Y + (2 * AppContext.Map.Offset) * ph);
                    OpenTK.Graphics.OpenGL.GL.End();
                    OpenTK.Graphics.OpenGL.GL.TexEnv(OpenTK.Graphics.OpenGL.TextureEnvTarget.TextureEnv, OpenTK.Graphics.OpenGL.TextureEnvParameter.TextureEnvMode, (int)OpenTK.Graphics.OpenGL.TextureEnvMode.Replace);
                    // Resets the current colour so later draws don't inherit the icon's alpha.
                    OpenTK.Graphics.OpenGL.GL.Color4(1f, 1f, 1f, 1f);
                    lineY += 16 * AppContext.Map.Offset;
                }
            }
            // The title uses the Highlight colour and its own 5-second fade. It is drawn at
            // whatever lineY the saved notice left.
            if (showTitle)
            {
                System.TimeSpan span = state.GetLastUpdateTime().AddSeconds(5) - now;
                text.SetAlpha(span.Seconds >= 1 ? 1 : span.Milliseconds / 1000f);
                text.SetTextColor(Utl.TextColor.Highlight);
                text.Position = new OpenTK.Vector3(-1f + (viewWidth / 2) * pw, -1 + (int)lineY * ph, 0);
                Utl.DrawText(state.TitleText, text, state.Textures);
            }
        }
        // Balances the push made before the notices, whether or not any notice was drawn.
        OpenTK.Graphics.OpenGL.GL.PopMatrix();
    }

    /// <summary>
    /// Runs only when the lighting flag is set. It draws a 96x96 frame at the top left, an 80x80
    /// area map chosen by Tool and scrolled by the current cell, an arrow at the centre, and the
    /// area name underneath. Texture coordinates are counted in texels of a 256-texel texture
    /// through pw.
    /// </summary>
    public static void DrawMinimap(int[] viewport, ViewerState state)
    {
        if (state.GetUseLighting())
        {
            AppContext.WorldMap map = AppContext.Map;
            OpenTK.Graphics.OpenGL.GL.PushMatrix();
            OpenTK.Graphics.OpenGL.GL.LoadIdentity();
            RenderState.BindTexture(62001, false, true, false);

            // pw = 256/65536 = 1/256, which is one texel. ph = 152/7296 = 1/48 = 2/96, which is
            // one pixel of the 96-pixel viewport in NDC.
            float pw = 0x100 / 65536f, ph = 152 / 7296f;

            int width = viewport[2], height = viewport[3];

            // Translating the texture matrix shifts which part of the texture is sampled, so the
            // quads can keep texture coordinates that start at 0.
            OpenTK.Graphics.OpenGL.GL.MatrixMode(OpenTK.Graphics.OpenGL.MatrixMode.Texture);
            OpenTK.Graphics.OpenGL.GL.PushMatrix();
            // The frame samples texels 157 to 253 horizontally and 128 to 224 vertically.
            OpenTK.Graphics.OpenGL.GL.Translate(157 * pw, 128 * pw, 0);
            // The viewport is 96x96, placed 20 pixels in from the viewport x and spanning from
            // height - 116 to height - 20.
            OpenTK.Graphics.OpenGL.GL.Viewport(viewport[0] + 20, height - 116, 96, 96);
            OpenTK.Graphics.OpenGL.GL.Begin(OpenTK.Graphics.OpenGL.PrimitiveType.Quads);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(0f, 96 * pw);
            OpenTK.Graphics.OpenGL.GL.Vertex2(-1, -1);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(96 * pw, 96 * pw);
            OpenTK.Graphics.OpenGL.GL.Vertex2(1, -1);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(96 * pw, 0f);
            OpenTK.Graphics.OpenGL.GL.Vertex2(1, 1);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(0, 0);
            OpenTK.Graphics.OpenGL.GL.Vertex2(-1, 1);
            OpenTK.Graphics.OpenGL.GL.End();
            OpenTK.Graphics.OpenGL.GL.PopMatrix();
            // This second push is still in texture mode and holds the zone offset. It is popped
            // after the map quad, so the arrow samples through an unshifted texture matrix.
            OpenTK.Graphics.OpenGL.GL.PushMatrix();

            // Each zone case binds its map texture and offsets by that zone's origin.
            // Zone46/Zone47, Zone51/Zone52 and Zone61/Zone62 share a case. A Tool with no case
            // binds nothing here, so the map quad samples texture 62001 with no offset.
            switch (state.Tool)
            {
                case EditTool.Zone1:
                    RenderState.BindTexture(61002, false, true, false);
                    // GetCell() components 0 and 2 are shifted by a per-area origin and divided by
                    // 4, so one texel covers 4 cells. In Zone1, x = 680 gives (680 - 640)/4 = 10
                    // texels.
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 640) / 4f * pw, (map.GetCell()[2] - 35) / 4f * pw, 0);
                    break;
                case EditTool.Zone2:
                    RenderState.BindTexture(61006, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 1002) / 4f * pw, (map.GetCell()[2] - 270) / 4f * pw, 0);
                    break;
                case EditTool.Zone3:
                    RenderState.BindTexture(61019, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 660) / 4f * pw, (map.GetCell()[2] - 150) / 4f * pw, 0);
                    break;
                case EditTool.Zone6:
                    RenderState.BindTexture(61001, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 155) / 4f * pw, (map.GetCell()[2] - 155) / 4f * pw, 0);
                    break;
                case EditTool.Zone7:
                    RenderState.BindTexture(61003, false, true, false);
                    // Zone7 and Zone11 add to component 2 instead of subtracting. For Zone7, z =
                    // -12 gives (-12 + 32)/4 = 5 texels.
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 1180) / 4f * pw, (map.GetCell()[2] + 32) / 4f * pw, 0);
                    break;
                case EditTool.Zone11:
                    RenderState.BindTexture(61004, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 598) / 4f * pw, (map.GetCell()[2] + 260) / 4f * pw, 0);
                    break;
                case EditTool.Zone12:
                    RenderState.BindTexture(61005, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 988) / 4f * pw, (map.GetCell()[2] - 270) / 4f * pw, 0);
                    break;
                case EditTool.Zone13:
                    RenderState.BindTexture(61008, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 1168) / 4f * pw, (map.GetCell()[2] - 160) / 4f * pw, 0);
                    break;
                case EditTool.Zone14:
                    RenderState.BindTexture(61007, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 245) / 4f * pw, (map.GetCell()[2] - 350) / 4f * pw, 0);
                    break;
                case EditTool.Zone16:
                    RenderState.BindTexture(61015, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 146) / 4f * pw, (map.GetCell()[2] - 155) / 4f * pw, 0);
                    break;
                case EditTool.Zone17:
                    RenderState.BindTexture(61014, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 1680) / 4f * pw, (map.GetCell()[2] - 155) / 4f * pw, 0);
                    break;
                case EditTool.Zone21:
                    RenderState.BindTexture(61020, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 150) / 4f * pw, (map.GetCell()[2] - 155) / 4f * pw, 0);
                    break;
                case EditTool.Zone22:
                    RenderState.BindTexture(61021, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 146) / 4f * pw, (map.GetCell()[2] - 155) / 4f * pw, 0);
                    break;
                case EditTool.Zone24:
                    RenderState.BindTexture(61023, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 152) / 4f * pw, (map.GetCell()[2] - 12) / 4f * pw, 0);
                    break;
                case EditTool.Zone23:
                    RenderState.BindTexture(61022, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 54) / 4f * pw, (map.GetCell()[2] - 12) / 4f * pw, 0);
                    break;
                case EditTool.Zone31:
                    RenderState.BindTexture(61011, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 158) / 4f * pw, (map.GetCell()[2] - 160) / 4f * pw, 0);
                    break;
                case EditTool.Zone36:
                    RenderState.BindTexture(61009, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 154) / 4f * pw, (map.GetCell()[2] - 160) / 4f * pw, 0);
                    break;
                case EditTool.Zone37:
                    RenderState.BindTexture(61010, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 162) / 4f * pw, (map.GetCell()[2] - 152) / 4f * pw, 0);
                    break;
                case EditTool.Zone38:
                    RenderState.BindTexture(61016, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 150) / 4f * pw, (map.GetCell()[2] - 170) / 4f * pw, 0);
                    break;
                case EditTool.Zone41:
                    RenderState.BindTexture(61017, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 150) / 4f * pw, (map.GetCell()[2] - 162) / 4f * pw, 0);
                    break;
                case EditTool.Zone46:
                case EditTool.Zone47:
                    RenderState.BindTexture(61012, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 170) / 4f * pw, (map.GetCell()[2] - 170) / 4f * pw, 0);
                    break;
                case EditTool.Zone48:
                    RenderState.BindTexture(61028, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 154) / 4f * pw, (map.GetCell()[2] - 158) / 4f * pw, 0);
                    break;
                case EditTool.Zone51:
                case EditTool.Zone52:
                    RenderState.BindTexture(61013, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 150) / 4f * pw, (map.GetCell()[2] - 162) / 4f * pw, 0);
                    break;
                case EditTool.Zone53:
                    RenderState.BindTexture(61027, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 154) / 4f * pw, (map.GetCell()[2] - 150) / 4f * pw, 0);
                    break;
                case EditTool.Zone56:
                    RenderState.BindTexture(61018, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 150) / 4f * pw, (map.GetCell()[2] - 162) / 4f * pw, 0);
                    break;
                case EditTool.Zone61:
                case EditTool.Zone62:
                    RenderState.BindTexture(61026, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 154) / 4f * pw, (map.GetCell()[2] - 158) / 4f * pw, 0);
                    break;
                case EditTool.Zone63:
                    RenderState.BindTexture(61029, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 154) / 4f * pw, (map.GetCell()[2] - 146) / 4f * pw, 0);
                    break;
                case EditTool.Zone64:
                    RenderState.BindTexture(61032, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 154) / 4f * pw, (map.GetCell()[2] - 158) / 4f * pw, 0);
                    break;
                case EditTool.Zone66:
                    RenderState.BindTexture(61024, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 154) / 4f * pw, (map.GetCell()[2] - 162) / 4f * pw, 0);
                    break;
                case EditTool.Zone67:
                    RenderState.BindTexture(61025, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 154) / 4f * pw, (map.GetCell()[2] - 154) / 4f * pw, 0);
                    break;
                case EditTool.Zone68:
                    RenderState.BindTexture(61033, false, true, false);
                    OpenTK.Graphics.OpenGL.GL.Translate((map.GetCell()[0] - 154) / 4f * pw, (map.GetCell()[2] - 154) / 4f * pw, 0);
                    break;
            }

            OpenTK.Graphics.OpenGL.GL.MatrixMode(OpenTK.Graphics.OpenGL.MatrixMode.Modelview);
            OpenTK.Graphics.OpenGL.GL.PushMatrix();

            // Shifts the map 8 pixels right and 8 down, so the 80-pixel map sits centred in the
            // 96-pixel frame with 8 pixels on each side.
            OpenTK.Graphics.OpenGL.GL.Translate(8 * ph, -8 * ph, 0);
            OpenTK.Graphics.OpenGL.GL.Color4(0f, 0f, 0f, 1f);
            OpenTK.Graphics.OpenGL.GL.Begin(OpenTK.Graphics.OpenGL.PrimitiveType.Quads);
            // The quad covers 80x80 pixels from the top-left corner and samples 80x80 texels from
            // the zone offset onward. One texel maps to one pixel, so moving 4 cells scrolls the
            // map by one pixel.
            OpenTK.Graphics.OpenGL.GL.TexCoord2(0f, 80 * pw);
            OpenTK.Graphics.OpenGL.GL.Vertex2(-1f, 1f - 80 * ph);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(80 * pw, 80 * pw);
            OpenTK.Graphics.OpenGL.GL.Vertex2(-1 + 80 * ph, 1 - 80 * ph);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(80 * pw, 0);
            OpenTK.Graphics.OpenGL.GL.Vertex2(-1 + 80 * ph, 1);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(0, 0);
            OpenTK.Graphics.OpenGL.GL.Vertex2(-1, 1);
            OpenTK.Graphics.OpenGL.GL.End();

            OpenTK.Graphics.OpenGL.GL.PopMatrix();

            // Popping the texture matrix removes the zone offset before the arrow is drawn.
            OpenTK.Graphics.OpenGL.GL.MatrixMode(OpenTK.Graphics.OpenGL.MatrixMode.Texture);
            OpenTK.Graphics.OpenGL.GL.PopMatrix();

            OpenTK.Graphics.OpenGL.GL.MatrixMode(OpenTK.Graphics.OpenGL.MatrixMode.Modelview);

            // The arrow turns by ZoomLevel - 180 degrees about the screen axis. For example, a
            // ZoomLevel of 90 turns it by -90.
            OpenTK.Graphics.OpenGL.GL.PushMatrix();
            OpenTK.Graphics.OpenGL.GL.Rotate((state.ZoomLevel - 180), new OpenTK.Vector3d(0, 0, 1));    //Rotating it
            float len = 4.5f;  //Size of the Arrow
            RenderState.BindTexture(61499, false, true, false);
            // The arrow is a 9x9-pixel quad (plus or minus 4.5) around the viewport centre, which
            // is also the centre of the 80-pixel map. It samples the 14x14 texels at the origin of
            // texture 61499.
            OpenTK.Graphics.OpenGL.GL.Begin(OpenTK.Graphics.OpenGL.PrimitiveType.Quads);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(0f, 14 * pw);
            OpenTK.Graphics.OpenGL.GL.Vertex2(-len * ph, -len * ph);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(14 * pw, 14 * pw);
            OpenTK.Graphics.OpenGL.GL.Vertex2(len * ph, -len * ph);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(14 * pw, 0f);
            OpenTK.Graphics.OpenGL.GL.Vertex2(len * ph, len * ph);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(0, 0);
            OpenTK.Graphics.OpenGL.GL.Vertex2(-len * ph, len * ph);
            OpenTK.Graphics.OpenGL.GL.End();
            OpenTK.Graphics.OpenGL.GL.PopMatrix();

            // The area name is looked up in ToolNames with a key built by formatting the Tool's
            // integer value.
            string areaName = AppContext.GetInstance().Localization.ToolNames[((int)state.Tool).ToString(StringDecoder.LookupString(-1118840505))].GetText();
            // This 136x136 viewport spans from viewport x to x + 136, while the frame spans x + 20
            // to x + 116, so both are centred on x + 68. ph becomes 2/136 to match it.
            OpenTK.Graphics.OpenGL.GL.Viewport(viewport[0], height - 136, 136, 136);
            ph = 0.014705882f;
            Utl.TextBuilder label = new Utl.TextBuilder();
            label.SetFontSize(9f);
            label.SetColor(new OpenTK.Vector4(1f, 1f, 1f, 1f));
            label.SetOutlineColor(new OpenTK.Vector4(0f, 0f, 0f, 1f));
            label.SetStyle(1);
            label.SetShadow(true);
            // The label sits 118 pixels below this viewport's top, which is 2 pixels under the
            // frame's bottom edge, and is centred horizontally.
            label.Position = new OpenTK.Vector3(0, 1 - ph * 118, 0);
            label.SetAlignment(Utl.TextAlignment.Center);
            label.SetScaleX(ph);
            label.SetScaleY(ph);
            Utl.DrawText(areaName, label, state.Textures);
            // Matches the modelview push at the start of the method; every inner push has already
            // been popped.
            OpenTK.Graphics.OpenGL.GL.PopMatrix();
        }
    }

    /// <summary>
    /// Runs only when the shadows flag is set. It draws a strip along the bottom of the window
    /// containing a badge chosen by display mode and session flags, a phase marker with four slot
    /// labels, a clock, a blinking status line while selecting, and up to five recent overlay
    /// messages.
    /// </summary>
    public static void DrawChatBar(Rectangle bounds, ViewerState state)
    {
        if (state.GetUseShadows())
        {
            int x_width = bounds.Width;
            // scale fits layout to a 600-pixel reference height. ph is one pixel of the
            // 128*scale-high strip, so a 600-high window gives a 128-pixel strip and ph = 1/64.
            float scale = bounds.Height / 600f, pw = 1f / x_width * 2, ph = 1f / (int)(128 * scale) * 2;
            // A zero height returns here before any GL call. The ph computed above is then float
            // division by zero, which gives infinity rather than an exception.
            if (scale == 0) return;

            OpenTK.Graphics.OpenGL.GL.PushMatrix();
            RenderState.BindTexture(62000, false, true, false);
            OpenTK.Graphics.OpenGL.GL.LoadIdentity();
            // The strip starts 2 pixels below the window bottom and is 128*scale pixels tall.
            OpenTK.Graphics.OpenGL.GL.Viewport(bounds.X, -2, x_width, (int)(128.0f * scale));
            RenderState.BindTexture(62001, false, true, false);

            // Moves the origin so the right-hand 256*scale pixels of the strip hold the badge.
            OpenTK.Graphics.OpenGL.GL.Translate((x_width - 256 * scale) * pw, 0, 0);
            System.Drawing.PointF[] badgeCoords = new System.Drawing.PointF[4];
            MovementController session = AppContext.GetInstance().GetSession();
            bool hasBadge = true;
            // Display mode 0 picks the badge from the session flags, checking Primary, then
            // Secondary, then Tertiary. Modes 1 and 2 use fixed cells, and any other mode draws no
            // badge. In mode 0 with none of the three flags set, the points keep their default
            // (0,0) values and hasBadge stays true.
            switch (state.GetDisplayMode())
            {
                case 0:
                    if ((session.GetFlags() & ActorFlags.Primary) == ActorFlags.Primary)
                    {
                        // Each badge is a cell half the texture's width and an eighth of its
                        // height. The points are listed in the same order as the vertices below:
                        // bottom-left, bottom-right, top-right, top-left.
                        badgeCoords[0].X = 0f;
                        badgeCoords[0].Y = 0.875f;
                        badgeCoords[1].X = 0.5f;
                        badgeCoords[1].Y = 0.875f;
                        badgeCoords[2].X = 0.5f;
                        badgeCoords[2].Y = 1f;
                        badgeCoords[3].X = 0f;
                        badgeCoords[3].Y = 1f;
                    }
                    else if ((session.GetFlags() & ActorFlags.Secondary) == ActorFlags.Secondary)
                    {
                        badgeCoords[0].X = 0.25f;
                        badgeCoords[0].Y = 0.75f;
                        badgeCoords[1].X = 0.75f;
                        badgeCoords[1].Y = 0.75f;
                        badgeCoords[2].X = 0.75f;
                        badgeCoords[2].Y = 0.875f;
                        badgeCoords[3].X = 0.25f;
                        badgeCoords[3].Y = 0.875f;
                    }
                    else if ((session.GetFlags() & ActorFlags.Tertiary) == ActorFlags.Tertiary)
                    {
                        badgeCoords[0].X = 0.5f;
                        badgeCoords[0].Y = 0.625f;
                        badgeCoords[1].X = 1f;
                        badgeCoords[1].Y = 0.625f;
                        badgeCoords[2].X = 1f;
                        badgeCoords[2].Y = 0.75f;
                        badgeCoords[3].X = 0.5f;
                        badgeCoords[3].Y = 0.75f;
                    }
                    break;
                case 1:
                    badgeCoords[0].X = 0.25f;
                    badgeCoords[0].Y = 0.125f;
                    badgeCoords[1].X = 0.75f;
                    badgeCoords[1].Y = 0.125f;
                    badgeCoords[2].X = 0.75f;
                    badgeCoords[2].Y = 0.25f;
                    badgeCoords[3].X = 0.25f;
                    badgeCoords[3].Y = 0.25f;
                    break;
                case 2:
                    badgeCoords[0].X = 0.5f;
                    badgeCoords[0].Y = 0.0f;
                    badgeCoords[1].X = 1f;
                    badgeCoords[1].Y = 0.0f;
                    badgeCoords[2].X = 1f;
                    badgeCoords[2].Y = 0.125f;
                    badgeCoords[3].X = 0.5f;
                    badgeCoords[3].Y = 0.125f;
                    break;
                default:
                    hasBadge = false;
                    break;
            }

            if (hasBadge)
            {
                RenderState.BindTexture(60200, false, true, false);
                OpenTK.Graphics.OpenGL.GL.Begin(OpenTK.Graphics.OpenGL.PrimitiveType.Quads);
                OpenTK.Graphics.OpenGL.GL.TexCoord2(badgeCoords[0].X, badgeCoords[0].Y);
                // The quad spans 123 to 251 scaled pixels from the translated origin. Vertically
                // it runs from 77*scale above the strip bottom to 19*scale below its top. At scale
                // 1 the strip is 128 pixels high, so the badge is a 128x32-pixel rectangle.
                OpenTK.Graphics.OpenGL.GL.Vertex2(-1f + 123f * pw * scale, -1f + ((77f * scale) * ph));
                OpenTK.Graphics.OpenGL.GL.TexCoord2(badgeCoords[1].X, badgeCoords[1].Y);
                OpenTK.Graphics.OpenGL.GL.Vertex2(-1f + 251f * pw * scale, -1f + ((77f * scale) * ph));
                OpenTK.Graphics.OpenGL.GL.TexCoord2(badgeCoords[2].X, badgeCoords[2].Y);
                OpenTK.Graphics.OpenGL.GL.Vertex2(-1f + 251f * pw * scale, 1f - ((19f * scale) * ph));
                OpenTK.Graphics.OpenGL.GL.TexCoord2(badgeCoords[3].X, badgeCoords[3].Y);
                OpenTK.Graphics.OpenGL.GL.Vertex2(-1f + 123f * pw * scale, 1f - ((19f * scale) * ph));
                OpenTK.Graphics.OpenGL.GL.End();
            }

            Utl.TextBuilder text = new Utl.TextBuilder();
            // Markers and labels are skipped in mode 0 when the Special flag is set, and in any
            // mode when none of the four flags is set.
            if (state.GetDisplayMode() != 0 || (session.GetFlags() & ActorFlags.Special) != ActorFlags.Special)
            {
                if ((session.GetFlags() & (ActorFlags.Primary | ActorFlags.Secondary | ActorFlags.Tertiary | ActorFlags.Special)) != 0)
                {
                    text.SetFontName(StringDecoder.LookupString(-1118834807));
                    text.SetScaleY(ph);
                    text.SetScaleX(pw);
                    text.SetFontSize((float)(int)(10 * scale));
                    text.SetDrop(Utl.DropResult.Shadow);
                    int slotIndex = AppContext.GetInstance().GetSession().Phase;
                    // Each display mode owns four consecutive phases: mode 1 covers phases 4..7.
                    // Only a phase inside that range gets the marker, in column phase % 4, 32*scale
                    // pixels apart.
                    if ((state.GetDisplayMode() * 4) <= slotIndex)
                        if (slotIndex < (state.GetDisplayMode() + 1) * 4)
                        {
                            // For example, mode 1 with phase 6 gives column 2, placed (123 +
                            // 64)*scale pixels in and 57*scale pixels below the strip top.
                            int i = slotIndex % 4;
                            text.Position = new OpenTK.Vector3(-1f + ((int)((123 + 32 * i) * scale)) * pw, 1f - ((int)(57 * scale)) * ph, 0);
                            text.SetColor(new OpenTK.Vector4(1f, 0.2f, 0.2f, 1f));
                            text.SetOutlineColor(new OpenTK.Vector4(0f, 0f, 0f, 0.7f));
                            Utl.DrawText(StringDecoder.LookupString(-1118859086), text, state.Textures);
                        }
                    // The slot labels switch to a font from Localization and a paler,
                    // semi-transparent colour.
                    text.SetFontName(AppContext.GetInstance().Localization.SlotLabelFont.GetText());
                    text.SetFontSize((float)(int)(9 * scale));
                    text.SetColor(new OpenTK.Vector4(1f, 0.9f, 0.8f, 0.7f));
                    text.SetOutlineColor(new OpenTK.Vector4(0f, 0f, 0f, 0.7f));
                    // Four slot labels are always drawn, 22*scale pixels right of each marker column.
                    for (int i = 0; i < 4; i++)
                    {
                        text.Position = new OpenTK.Vector3(-1f + ((int)((145 + 32 * i) * scale)) * pw, 1f - ((int)(51 * scale)) * ph, 0);
                        Utl.DrawText(StringDecoder.LookupString(-1118859078), text, state.Textures);
                    }
                }
            }

            //Time
            OpenTK.Graphics.OpenGL.GL.LoadIdentity();
            // LoadIdentity drops the badge translate, so the clock is placed from the strip's left
            // edge: 35*scale pixels in and 18*scale up. The new builder also clears the marker and
            // label settings.
            text = new Utl.TextBuilder();
            text.SetScaleY(ph);
            text.SetScaleX(pw);
            text.SetFontSize((float)(int)(9 * scale));
            text.Position = new OpenTK.Vector3(-1f + ((int)(35 * scale)) * pw, -1f + ((int)(18 * scale)) * ph, 0);
            text.SetShadow(false);
            text.SetDrop(Utl.DropResult.None);
            Utl.DrawText(System.DateTime.Now.ToString(StringDecoder.LookupString(-1118859134)), text, state.Textures);

            if (state.IsSelecting)
            {
                // Texturing is off while display-list text is drawn and is switched back on once
                // the line is done.
                OpenTK.Graphics.OpenGL.GL.Disable(OpenTK.Graphics.OpenGL.EnableCap.Texture2D);
                text.SetShadow(true);
                // A suffix is appended during the second half of each second, so the line blinks
                // once per second. The result is split on backquotes into colour segments.
                string[] strings = (state.StatusText + ((System.DateTime.Now.Millisecond >= 500) ? StringDecoder.LookupString(-1118832753) : string.Empty)).Split('`');
                int drawnWidth = 0;
                text.Position = new OpenTK.Vector3(-1f + ((int)(160 * scale)) * pw, -1f + ((int)(24 * scale)) * ph, 0);
                for (int i = 0; i < strings.Length; i++)
                    if (strings[i] != string.Empty)
                    {
                        // Any exception from positioning, parsing or the colour lookup is
                        // swallowed. The segment is then still drawn, with whatever colour was
                        // last set.
                        try
                        {
                            text.Position.X = -1f + ((int)((160 * scale) + drawnWidth)) * pw;
                            int j = 0;
                            // A segment after the first may start with a digit (':' is the
                            // character after '9'). That digit picks the ChatMessage.TextColors
                            // entry, with 8 and 9 falling back to 0, and is removed. Example:
                            // "ab`3cd" draws "ab" in colour 0, then "cd" in colour 3.
                            if (i != 0 && (strings[i][0] >= '0' && strings[i][0] < ':'))
                            {
                                j = int.Parse(strings[i].Substring(0, 1));
                                if (j > 7) j = 0;
                                strings[i] = strings[i].Substring(1);
                            } //Grab the color
                            text.SetColor(ChatMessage.TextColors[j]);
                        }
                        catch
                        {
                        }
                        // drawnWidth accumulates drawn widths so each segment continues where the last
                        // ended.
                        drawnWidth += Utl.DrawDisplayListText(strings[i], text, state.displayLists, false);
                    }
                OpenTK.Graphics.OpenGL.GL.Enable(OpenTK.Graphics.OpenGL.EnableCap.Texture2D);
            }
            if (state.Overlays.Count > 0)
            {
                text.SetShadow(true);
                // Messages start 160*scale pixels in, the same column as the status line.
                int x = (int)(160 * scale);
                // At most five entries are shown, newest at the bottom, each older one 12*scale
                // pixels higher.
                for (int i = 0, index = state.Overlays.Count - 1; i < 5 && index >= 0; i++, index--)
                {
                    int y = (int)((52 + 12 * i) * scale);
                    text.Position = new OpenTK.Vector3(-1f + (x) * pw, -1f + (y) * ph, 0);
                    float width;
                    // An entry with no Sender is shown under the player's name plus a suffix;
                    // otherwise a prefix goes before the sender. The width of this first part
                    // positions the message text that follows.
                    if (state.Overlays[index].Sender == null)
                        width = Utl.DrawText(AppContext.GetInstance().GetSession().PlayerName + StringDecoder.LookupString(-1118859117), text, state.Textures);
                    else width = Utl.DrawText(StringDecoder.LookupString(-1118859110) + state.Overlays[index].Sender + StringDecoder.LookupString(-1118859117), text, state.Textures);
                    text.Position = new OpenTK.Vector3(-1f + (x + width) * pw, -1f + (y) * ph, 0);
                    Utl.DrawText(state.Overlays[index].Text, text, state.Textures);
                }
            }
            // Balances the push at the start of the strip. The strip viewport stays set.
            OpenTK.Graphics.OpenGL.GL.PopMatrix();
        }
    }

    /// <summary>
    /// Runs only when interactive and the tooltip flag is set. It draws a 32x32 icon for the
    /// current Layer offset 32 pixels from the cursor, with a localized caption beside it.
    /// </summary>
    public static void DrawCursorHighlight(int[] viewport, ViewerState state)
    {
        if (state.IsInteractive && state.GetShowTooltip())
        {
            OpenTK.Graphics.OpenGL.GL.PushMatrix();
            OpenTK.Graphics.OpenGL.GL.LoadIdentity();
            // width counts the viewport x twice plus its width, so a viewport at x 20 with width
            // 760 gives 800.
            int width = viewport[0] * 2 + viewport[2], height = viewport[3];
            OpenTK.Graphics.OpenGL.GL.Viewport(0, 0, width, height);
            float pw = 1f / width * 2, ph = 1f / height * 2, tex = 0.00390625f;
            // With identity matrices the NDC origin is the window centre, so the cursor is made
            // relative to the centre. Example: width 800 and cursor x 500 give x = 100, which is
            // 0.25 in NDC.
            int x = state.CursorPosition.X - (int)(width / 2f), y = state.CursorPosition.Y - 32 - (int)(height / 2f);
            int layer = state.Layer;
            // Icons are 32x32-texel cells, with tex = 1/256. Layers 0 to 7 use the row at texel
            // 192, column 32*layer. Layer 8 uses column 0 of the row at 160, and every layer from
            // 9 up uses column 32 of that row. Example: layer 3 gives u = 96/256 = 0.375 and v =
            // 0.75.
            float u = layer < 8 ? 32 * layer * tex : 32 * (layer - 8) * tex, v = layer < 8 ? 192 * tex : 160 * tex;
            if (layer >= 9)
            {
                u = 32 * tex;
                v = 160 * tex;
            }
            RenderState.BindTexture(60002, false, true, false);
            OpenTK.Graphics.OpenGL.GL.Begin(OpenTK.Graphics.OpenGL.PrimitiveType.Quads);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(u, v);
            OpenTK.Graphics.OpenGL.GL.Vertex2(x * pw, y * ph);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(u + 32 * tex, v);
            OpenTK.Graphics.OpenGL.GL.Vertex2((x + 32) * pw, y * ph);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(u + 32 * tex, v + 32 * tex);
            OpenTK.Graphics.OpenGL.GL.Vertex2((x + 32) * pw, (y + 32) * ph);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(u, v + 32 * tex);
            OpenTK.Graphics.OpenGL.GL.Vertex2(x * pw, (y + 32) * ph);
            OpenTK.Graphics.OpenGL.GL.End();
            OpenTK.Graphics.OpenGL.GL.Disable(OpenTK.Graphics.OpenGL.EnableCap.Texture2D);
            Utl.TextBuilder caption = new Utl.TextBuilder();
            // The caption is centred on the icon's x (x + 16) and placed 36 pixels from the icon
            // corner, 4 pixels past its 32-pixel edge.
            caption.Position = new OpenTK.Vector3((x + 16) * pw, (y + 36) * ph, 0);
            caption.SetAlignment(Utl.TextAlignment.Center);
            caption.SetTextColor(Utl.TextColor.Highlight);
            caption.SetScaleX(pw);
            caption.SetScaleY(ph);
            caption.SetColor(new OpenTK.Vector4(1f, 1f, 1f, 1f));
            caption.SetOutlineColor(new OpenTK.Vector4(0f, 0f, 0f, 1f));
            // The caption comes from Localization.Entries by a lookup key and is drawn through
            // display lists with texturing off. Texturing is switched on again afterwards so later
            // textured quads draw.
            Utl.DrawDisplayListText(AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118858399)].GetText(), caption, state.displayLists, false);
            OpenTK.Graphics.OpenGL.GL.Enable(OpenTK.Graphics.OpenGL.EnableCap.Texture2D);
            // Balances the push above. The full-window viewport stays set.
            OpenTK.Graphics.OpenGL.GL.PopMatrix();
        }
    }
}
