/*
 * Draws a 3D model viewer scene into an OpenTK GLControl, along with the 2D images, panels and
 * overlays on top of it, and can also capture that scene to a bitmap. RenderFrame prepares render
 * states and atlas textures and resizes every panel. RenderScene runs in one of two modes, chosen
 * by drawModels. One mode draws the models and copies the result into an "mdlPreview" texture. The
 * other redraws that cached texture as a backdrop. Both modes then draw an animated water grid, a
 * 2D image and the panels. CaptureFramebuffer wraps a model pass in an offscreen framebuffer. The
 * ViewerState passed in carries the state shared across calls: the display list cache, the texture
 * cache and the frame counter.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using OpenTK;
using System.Collections;
using OpenTK.Input;
using OpenTK.Graphics.OpenGL;
using System.Diagnostics;
using Fendavio;
using Fendavio.Data;

/// <summary>
/// The constructors pass 2 and 1 to GLControl as the major and minor context version, so each one
/// requests an OpenGL 2.1 context.
/// </summary>
public sealed class ShaderViewport : GLControl
{
// フィールド
private Stopwatch timer = new Stopwatch();
public int PassIndex = 0;
/// <summary>
/// RenderScene fills this with the map bounds as x, y, width and height, then hands it to the
/// status overlay.
/// </summary>
public int[] SavedViewport = new int[4];
public int LightCount;
public Vector3 CameraPosition = new Vector3(0f, 0f, 0f);
public Vector3 CameraTarget = new Vector3(0f, 0f, 0f);
public bool LoggingEnabled = false;
public Utl.RandomSource DebugOverlay = new Utl.RandomSource();
private IntPtr quadric;
public Hashtable ResourceTable = new Hashtable();
public int SliceCount = 6;
// コンストラクタ
public ShaderViewport(OpenTK.Graphics.GraphicsMode gmode)
: base(gmode, 2, 1, 0)
{
}

/// <summary>
/// Same as the single-argument constructor, but the given context flags are passed on instead of
/// none.
/// </summary>
public ShaderViewport(OpenTK.Graphics.GraphicsMode gmode, OpenTK.Graphics.GraphicsContextFlags flags)
: base(gmode, 2, 1, flags)
{
}
public ShaderViewport()
: base(OpenTK.Graphics.GraphicsMode.Default, 2, 1, 0)
{
}
// メソッド
public Bitmap CaptureFramebuffer(int width, int height, object D, ViewerState MDL)
{
// An offscreen framebuffer with a color texture and a 24-bit depth buffer is built at the
// requested size, the scene is drawn into it, it is read back, then deleted before return.
int colorTexture = 0;
int framebuffer = 0;
int depthBuffer = 0;
GL.GenTextures(1, out colorTexture);
GL.BindTexture(TextureTarget.Texture2D, colorTexture);
// Nearest filtering and no mipmaps keep the colour texture complete with only level 0, which
// framebuffer attachment needs.
GL.PixelStore(PixelStoreParameter.UnpackAlignment, 4);
GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Nearest);
GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
// A null data pointer allocates width by height RGBA storage without uploading pixels; the scene
// draw fills it.
GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, width, height, 0, PixelFormat.Rgba, PixelType.UnsignedByte, IntPtr.Zero);
GL.GenFramebuffers(1, out framebuffer);
GL.BindFramebuffer(FramebufferTarget.Framebuffer, framebuffer);
GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, TextureTarget.Texture2D, colorTexture, 0);
GL.GenRenderbuffers(1, out depthBuffer);
GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, depthBuffer);
GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferStorage.DepthComponent24, width, height);
GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferAttachment.DepthAttachment, RenderbufferTarget.Renderbuffer, depthBuffer);
// A model pass is required here: with drawModels false, only the cached preview texture would be
// drawn.
RenderScene(MDL, true);
Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
// Format32bppArgb stores bytes as B, G, R, A in memory, which matches Bgra with unsigned bytes.
// Four bytes per pixel with pack alignment 4 means rows have no padding, so they line up with the
// bitmap's width-times-4 stride.
GL.ReadBuffer(ReadBufferMode.ColorAttachment0);
GL.PixelStore(PixelStoreParameter.PackAlignment, 4);
GL.ReadPixels(0, 0, width, height, PixelFormat.Bgra, PixelType.UnsignedByte, bitmapData.Scan0);
bitmap.UnlockBits(bitmapData);
bitmapData = null;
// Binding framebuffer 0 before the deletes sends later drawing back to the window.
GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);
GL.DeleteTexture(colorTexture);
GL.DeleteFramebuffers(1, ref framebuffer);
GL.DeleteRenderbuffers(1, ref depthBuffer);
return bitmap;}

/// <summary>
/// Resets render state, updates two resource pages, registers atlas textures and then resizes every
/// panel to the capped view size.
/// </summary>
public void RenderFrame(ViewerState D)
{
RenderState.Reset();
StageObject stage;
// The ATACK motion effect is only replaced when page 471 is already available; otherwise the page
// is left alone.
if (ResourceCache.TryGetPage(471, out stage))
{
stage.Motions.Motions[EnumMotionType.ATACK][0].Effect = SectionReader.LoadSection(301);
}
StageObject reloaded;
ResourceCache.ReloadPage(470, out reloaded);
// Each id is registered with the atlas with its own pair of flags. All registrations must come
// before LoadAtlasTextures below, which loads them together.
Display.GetTextureAtlas().ApplyRenderState(63002, true, false);
Display.GetTextureAtlas().ApplyRenderState(61500, true, false);
Display.GetTextureAtlas().ApplyRenderState(61501, true, false);
Display.GetTextureAtlas().ApplyRenderState(61502, true, false);
Display.GetTextureAtlas().ApplyRenderState(61503, true, false);
Display.GetTextureAtlas().ApplyRenderState(61504, true, false);
Display.GetTextureAtlas().ApplyRenderState(61505, true, false);
Display.GetTextureAtlas().ApplyRenderState(61506, true, false);
Display.GetTextureAtlas().ApplyRenderState(60002, false, false);
Display.GetTextureAtlas().ApplyRenderState(62002, true, true);
Display.GetTextureAtlas().ApplyRenderState(62004, true, true);
Display.GetTextureAtlas().ApplyRenderState(62006, true, true);
Display.GetTextureAtlas().ApplyRenderState(62007, true, true);
Display.GetTextureAtlas().ApplyRenderState(62008, true, true);
Display.GetTextureAtlas().ApplyRenderState(62200, true, false);
Display.GetTextureAtlas().ApplyRenderState(62400, true, false);
Display.GetTextureAtlas().ApplyRenderState(60200, true, true);
Display.GetTextureAtlas().ApplyRenderState(62000, true, true);
Display.GetTextureAtlas().ApplyRenderState(62001, true, true);
Display.GetTextureAtlas().ApplyRenderState(61499, true, true);
Display.GetTextureAtlas().ApplyRenderState(61001, true, false);
Display.GetTextureAtlas().ApplyRenderState(61002, true, false);
Display.GetTextureAtlas().ApplyRenderState(61003, true, false);
Display.GetTextureAtlas().ApplyRenderState(61004, true, false);
Display.GetTextureAtlas().ApplyRenderState(61005, true, false);
Display.GetTextureAtlas().ApplyRenderState(61006, true, false);
Display.GetTextureAtlas().ApplyRenderState(61007, true, false);
Display.GetTextureAtlas().ApplyRenderState(61008, true, false);
Display.GetTextureAtlas().ApplyRenderState(61009, true, false);
Display.GetTextureAtlas().ApplyRenderState(61010, true, false);
Display.GetTextureAtlas().ApplyRenderState(61011, true, false);
Display.GetTextureAtlas().ApplyRenderState(61012, true, false);
Display.GetTextureAtlas().ApplyRenderState(61013, true, false);
Display.GetTextureAtlas().ApplyRenderState(61014, true, false);
Display.GetTextureAtlas().ApplyRenderState(61015, true, false);
Display.GetTextureAtlas().ApplyRenderState(61016, true, false);
Display.GetTextureAtlas().ApplyRenderState(61017, true, false);
Display.GetTextureAtlas().ApplyRenderState(61018, true, false);
Display.GetTextureAtlas().ApplyRenderState(61019, true, false);
Display.GetTextureAtlas().ApplyRenderState(61020, true, false);
Display.GetTextureAtlas().ApplyRenderState(61021, true, false);
Display.GetTextureAtlas().ApplyRenderState(61022, true, false);
Display.GetTextureAtlas().ApplyRenderState(61023, true, false);
Display.GetTextureAtlas().ApplyRenderState(61024, true, false);
Display.GetTextureAtlas().ApplyRenderState(61025, true, false);
Display.GetTextureAtlas().ApplyRenderState(61026, true, false);
Display.GetTextureAtlas().ApplyRenderState(61027, true, false);
Display.GetTextureAtlas().ApplyRenderState(61028, true, false);
Display.GetTextureAtlas().ApplyRenderState(61029, true, false);
Display.GetTextureAtlas().ApplyRenderState(61032, true, false);
Display.GetTextureAtlas().ApplyRenderState(61033, true, false);
Display.GetTextureAtlas().ApplyRenderState(61035, true, false);
// Id 59998 is the texture RenderScene later binds for the water grid.
Display.GetTextureAtlas().AddCharMappingAlt(59998);
Display.GetTextureAtlas().LoadAtlasTextures();
int width = base.Width;
int height = base.Height;
// Width is capped so the aspect ratio never exceeds 1.77778. For example, 1920 by 1000 gives 1.92,
// so width becomes (int)(1000 * 1.77778) = 1777, while the height stays 1000.
if ((float)width / height > 1.77778f)
{
width = (int)(height * 1.77778f);
}
foreach (KeyValuePair<PanelId, DialogScreen> kvp in AppContext.Panels)
{
kvp.Value.OnResize(width, height);
}
}

/// <summary>
/// Draws one frame into the currently bound framebuffer. D supplies the flags, the texture and
/// display-list caches and the frame counter, and is updated during the call.
/// </summary>
public void RenderScene(ViewerState D, bool drawModels)
{
// Utl.NextPowerOfTwo rounds the viewport width to a texture size that is then capped at 2048, so
// texture coordinates below can exceed one only when the viewport is wider than the cap.
int textureWidth = Utl.NextPowerOfTwo(AppContext.Map.Bounds.Width);
// Capping at 2048 keeps the copied preview texture within that size in each direction.
if (textureWidth > 2048)
{
textureWidth = 2048;
}
int textureHeight = Utl.NextPowerOfTwo(AppContext.Map.Bounds.Height);
if (textureHeight > 2048)
{
textureHeight = 2048;
}
GL.Viewport(AppContext.Map.Bounds);
GL.ClearColor(Color.Black);
GL.Clear(ClearBufferMask.ColorBufferBit);
// When drawModels is true the depth buffer is cleared and models are drawn; otherwise only the
// cached preview texture is redrawn as a full-screen quad, so the models are only rendered into
// that texture on the drawModels pass.
if (drawModels)
{
GL.Clear(ClearBufferMask.DepthBufferBit);
}
else
{
if (D.GetInitialized())
{
GL.Enable(EnableCap.Texture2D);
}
// Needs an earlier drawModels pass to have stored "mdlPreview". The quad fills the whole view
// because both matrices are still identity here.
TextureAtlas.BindTextureHandle((int)D.GetTextureCache()["mdlPreview"], 0);
GL.Begin(BeginMode.Quads);
GL.TexCoord2(0, 0);
GL.Vertex2(-1f, -1f);
// Texture coordinates stop at the used fraction of the texture. For example, a width of 800 in a
// 1024 texture gives 800 / 1024 = 0.78125.
GL.TexCoord2((float)AppContext.Map.Bounds.Width / textureWidth, 0f);
GL.Vertex2(1f, -1f);
GL.TexCoord2((float)AppContext.Map.Bounds.Width / textureWidth, (float)AppContext.Map.Bounds.Height / textureHeight);
GL.Vertex2(1f, 1f);
GL.TexCoord2(0f, (float)AppContext.Map.Bounds.Height / textureHeight);
GL.Vertex2(-1f, 1f);
GL.End();
if (D.GetInitialized())
{
GL.Disable(EnableCap.Texture2D);
}
}
GL.MatrixMode(MatrixMode.Projection);
GL.LoadIdentity();
// The gluPerspective and gluLookAt matrices are built with Matrix4: OpenTK.Compatibility's Glu
// cannot load its entry points when OpenTK runs on SDL2, as it does on Linux with SDL2 installed.
Matrix4 perspective = Matrix4.CreatePerspectiveFieldOfView(MathHelper.DegreesToRadians(45f), AppContext.Map.AspectRatio, 20f, 2000f);
// A 45 degree field of view with the near plane at 20 and the far plane at 2000.
GL.MultMatrix(ref perspective);
GL.MatrixMode(MatrixMode.Modelview);
GL.LoadIdentity();
// The camera is fixed, looking from (30, 113, 230) down toward (30, 15, 30) with Y up.
Matrix4 lookAt = Matrix4.LookAt(new Vector3(30f, 113f, 230f), new Vector3(30f, 15f, 30f), Vector3.UnitY);
GL.MultMatrix(ref lookAt);
GL.FrontFace(FrontFaceDirection.Cw);
GL.PolygonMode(MaterialFace.Back, PolygonMode.Fill);
// Blending and alpha testing are switched on only when IsVisible is set, and the end of the method
// turns them off under the same test.
if (D.IsVisible)
{
GL.Enable(EnableCap.Blend);
GL.Enable(EnableCap.AlphaTest);
GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
GL.AlphaFunc(AlphaFunction.Greater, 0f);
}
// When locked, back faces are drawn as outlines; the end of the method restores Fill.
if (D.IsLocked)
{
GL.PolygonMode(MaterialFace.Back, PolygonMode.Line);
}
// Linear fog blends toward the given colour between eye distances 0 and 650.
GL.Enable(EnableCap.Fog);
GL.Fog(FogParameter.FogColor, new[] { 1f, 0.6f, 0.4f, 1f });
GL.Fog(FogParameter.FogMode, (int)FogMode.Linear);
GL.Hint(HintTarget.FogHint, HintMode.Nicest);
GL.Fog(FogParameter.FogStart, 0f);
GL.Fog(FogParameter.FogEnd, 650f);
float ambient = 0.25f;
GL.Enable(EnableCap.Light0);
GL.Light(LightName.Light0, LightParameter.Position, new[] { 0f, 1f, 0f, 0f });
// With ambient at 0.25, the diffuse colour is (0.25, 0.25, 0.65). A w of 0 makes Light0
// directional, shining from +Y.
GL.Light(LightName.Light0, LightParameter.Diffuse, new[] { 0.6f * ambient + 0.1f, 0.6f * ambient + 0.1f, 0.6f * ambient + 0.5f, 1f });
GL.Light(LightName.Light0, LightParameter.Ambient, new[] { ambient, ambient, ambient, 1f });
GL.Enable(EnableCap.Light1);
GL.Light(LightName.Light1, LightParameter.Position, new[] { 0f, 0f, 1f, 0f });
GL.Light(LightName.Light1, LightParameter.Ambient, new[] { 0f, 0f, 0f, 1f });
GL.Light(LightName.Light1, LightParameter.Diffuse, new[] { 0.2f, 0.2f, 0.4f, 1f });
// A spot cutoff of 180 means no cone limit, so Light1 acts as a plain directional light along +Z.
GL.Light(LightName.Light1, LightParameter.SpotCutoff, 180);
GL.Light(LightName.Light1, LightParameter.SpotDirection, new[] { 0f, -1f, 0f });
GL.Light(LightName.Light1, LightParameter.SpotExponent, 0f);
// Disables the six capability values 16386 through 16391 while D reports mouse capture.
if (D.GetCaptureMouse())
{
for (int n = 16386; n <= 16391; n++)
{
GL.Disable((EnableCap)n);
}
}
GL.PushMatrix();
GL.Enable(EnableCap.DepthTest);
GL.Enable(EnableCap.Lighting);
if (D.GetInitialized())
{
GL.Enable(EnableCap.Texture2D);
}
var nodes = D.Nodes;
// Parts are grouped by weight so each group's texture is bound once. When D is not initialized, no
// parts are grouped and no models are drawn.
var partsByWeight = new Dictionary<int, List<ModelPart>>();
for (int n = 0; n < nodes.Count; ++n)
{
if (nodes[n] != null)
{
if (D.GetInitialized())
{
foreach (Fendavio.ModelPart part in nodes[n].Parts)
{
// The texture for each weight is fetched once and kept in CharMapSecondary for later frames.
if (!Display.GetTextureAtlas().CharMapSecondary.ContainsKey(part.GetWeight()))
{
Display.GetTextureAtlas().CharMapSecondary.Add(part.GetWeight(), RenderState.GetTexture(part.GetWeight(), true, false));
}
List<Fendavio.ModelPart> group;
if (!partsByWeight.TryGetValue(part.GetWeight(), out group))
{
group = new List<Fendavio.ModelPart>();
partsByWeight.Add(part.GetWeight(), group);
}
// The owning node is stored on the part and read back later as an ItemModel, so a node of any
// other type makes that cast throw.
part.SetTag(nodes[n]);
group.Add(part);
}
}}}
GL.Material(MaterialFace.Front, MaterialParameter.Ambient, new Vector4(0.2f, 0.2f, 0.2f, 1f));
GL.Material(MaterialFace.Front, MaterialParameter.Diffuse, new Vector4(0.8f, 0.8f, 0.8f, 1f));
GL.Material(MaterialFace.Front, MaterialParameter.Emission, new Vector4(0f, 0f, 0f, 0f));
if (drawModels)
{
foreach(var weightGroup in partsByWeight){
if (D.GetInitialized())
{
TextureAtlas.BindTextureHandle(Display.GetTextureAtlas().CharMapSecondary[weightGroup.Key], 0);
}
foreach (ModelPart part in weightGroup.Value)
{
ItemModel model = (ItemModel)part.GetTag();
// Geometry is compiled once per part label and reused on later frames. A part whose geometry
// changes under the same label keeps its old list.
if (!D.displayLists.Contains(part.GetLabel()))
{
int displayList = GL.GenLists(1);
GL.NewList(displayList, ListMode.Compile);
for (int i = 0; i < part.GetIndexGrid().Length / 3; i++)
{
int v1 = part.GetIndexGrid()[i, 0];
int v2 = part.GetIndexGrid()[i, 1];
int v3 = part.GetIndexGrid()[i, 2];
GL.Begin(BeginMode.Triangles);
// In wireframe mode the normal is the vertex position plus one in Y; otherwise the skin position
// is used as the normal.
if (D.GetWireframe())
{
GL.Normal3(model.GetVertices()[v1] + new Vector3(0f, 1f, 0f));
}
else
{
GL.Normal3(model.GetSkinPositions()[v1]);
}
GL.TexCoord2(model.GetUvs()[v1].X, model.GetUvs()[v1].Y);
GL.Vertex3(model.GetVertices()[v1]);
if (D.GetWireframe())
{
GL.Normal3(model.GetVertices()[v2] + new Vector3(0f, 1f, 0f));
}
else
{
GL.Normal3(model.GetSkinPositions()[v2]);
}
GL.TexCoord2(model.GetUvs()[v2].X, model.GetUvs()[v2].Y);
GL.Vertex3(model.GetVertices()[v2]);
if (D.GetWireframe())
{
GL.Normal3(model.GetVertices()[v3] + new Vector3(0f, 1f, 0f));
}
else
{
GL.Normal3(model.GetSkinPositions()[v3]);
}
GL.TexCoord2(model.GetUvs()[v3].X, model.GetUvs()[v3].Y);
GL.Vertex3(model.GetVertices()[v3]);
GL.End();

}
D.displayLists.Add(part.GetLabel(), displayList);
GL.EndList();
}
GL.PushMatrix();
// Each part is drawn at its model position moved 2 along X, with GetRotation used as the scale
// factors.
GL.Translate(model.GetPosition() + new Vector3(2f, 0f, 0f));
GL.Scale(model.GetRotation());
GL.CallList((int)D.displayLists[part.GetLabel()]);
GL.PopMatrix();
}
}
// The preview texture is deleted and recreated on each model pass. CopyTexImage2D reads from x =
// Bounds.X, y = 0 of the current read framebuffer.
if (D.GetTextureCache().ContainsKey("mdlPreview"))
{
GL.DeleteTexture((int)D.GetTextureCache()["mdlPreview"]);
D.GetTextureCache().Remove("mdlPreview");
}
{
int previewTexture;
GL.GenTextures(1, out previewTexture);
// The texture is a copy of the framebuffer region of the viewport, sized up to the clamped sizes
// textureWidth by textureHeight, and RenderScene draws it as the backdrop on the next call with
// drawModels false.
GL.BindTexture(TextureTarget.Texture2D, previewTexture);
GL.PixelStore(PixelStoreParameter.UnpackAlignment, 4);
GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
GL.CopyTexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, AppContext.Map.Bounds.X, 0, textureWidth, textureHeight, 0);
D.GetTextureCache().Add("mdlPreview", previewTexture);
}
}
if (D.GetInitialized())
{
GL.Disable(EnableCap.Texture2D);
}
// The water is depth-tested against the models but writes no depth; depth writes return at the end
// of the method.
GL.DepthMask(false);
// The frame counter advances once per call and sets the ripple phase below.
D.SetFrameCount(D.GetFrameCount() + 1);
if (D.GetInitialized())
{
GL.Enable(EnableCap.Texture2D);
}
// Generated S and T coordinates take the place of per-vertex texture coordinates, so the water
// loop never calls TexCoord.
GL.Enable(EnableCap.TextureGenS);
GL.Enable(EnableCap.TextureGenT);
RenderState.BindTexture(59998, false, true, false);
int gridSize = 20;
int rippleX = 32;
int rippleY = 28;
GL.Material(MaterialFace.Front, MaterialParameter.AmbientAndDiffuse, new Vector4(1f, 1f, 1f, 0.7f));
GL.Material(MaterialFace.Front, MaterialParameter.Emission, new Vector4(0.4f, 0.4f, 0.4f, 1f));
// The water grid has gridSize plus three points per side; for gridSize of 20 that is 23 by 23,
// spaced 3.2 in X and 4 in Y.
Vector3[] points = new Vector3[(gridSize + 3) * (gridSize + 3)];
for (int i = 0; i < gridSize + 3; i++)
{
for (int j = 0; j < gridSize + 3; j++)
{
// Height is a sine ripple of the distance from the point (rippleX, rippleY) with a wavelength of 14
// units, amplitude 6, and phase advanced by 0.12 per frame through D's frame count.
float height = (float)Math.Sin((float)Math.Sqrt(Math.Abs((rippleX - j * 3.2f) * (rippleX - j * 3.2f)) + Math.Abs((rippleY - i * 3.2f) * (rippleY - i * 3.2f))) / 14f * 3.1416 * 2.0 + (double)(D.GetFrameCount() * 0.12f)) * 6f;
points[j + i * (gridSize + 3)] = new Vector3(j * 3.2f, i * 4f, height);
}
}
// Each of the (gridSize + 2) squared cells gets two triangle normals, stored next to each other at
// j * 2 and j * 2 + 1 in a row of (gridSize + 2) * 2 entries.
Vector3[] faceNormals = new Vector3[(gridSize + 2) * (gridSize + 2) * 2];
for (int i = 0; i < gridSize + 2; i++)
{
for (int j = 0; j < gridSize + 2; j++)
{
faceNormals[j * 2 + i * ((gridSize + 2) * 2)] = new GeometryUtil.Plane(points[j + 1 + i * (gridSize + 3)], points[j + i * (gridSize + 3)], points[j + (i + 1) * (gridSize + 3)]).Normal;
faceNormals[j * 2 + 1 + i * ((gridSize + 2) * 2)] = new GeometryUtil.Plane(points[j + (i + 1) * (gridSize + 3)], points[j + 1 + (i + 1) * (gridSize + 3)], points[j + 1 + i * (gridSize + 3)]).Normal;
}
}
// Heights are flattened only after the face normals are taken, so the shading follows the full
// ripple. A height of 6 becomes 6 / 3 + 15 = 17, and -6 becomes 13.
for (int n = 0; n < gridSize + 3; n++)
{
for (int i = 0; i < gridSize + 3; i++)
{
points[i + n * (gridSize + 3)].Z = points[i + n * (gridSize + 3)].Z / 3f + 15f;
}
}
// The entries start as zero vectors. Entry (j, i) sums the six triangle normals that share point
// (j + 1, i + 1), then is normalized.
Vector3[] vertexNormals = new Vector3[(gridSize + 1) * (gridSize + 1)];
for (int i = 0; i < gridSize + 1; i++)
{
for (int j = 0; j < gridSize + 1; j++)
{
vertexNormals[j + i * (gridSize + 1)] += faceNormals[j * 2 + 1 + i * ((gridSize + 2) * 2)];
vertexNormals[j + i * (gridSize + 1)] += faceNormals[(j + 1) * 2 + i * ((gridSize + 2) * 2)];
vertexNormals[j + i * (gridSize + 1)] += faceNormals[(j + 1) * 2 + 1 + i * ((gridSize + 2) * 2)];
vertexNormals[j + i * (gridSize + 1)] += faceNormals[j * 2 + (i + 1) * ((gridSize + 2) * 2)];
vertexNormals[j + i * (gridSize + 1)] += faceNormals[j * 2 + 1 + (i + 1) * ((gridSize + 2) * 2)];
vertexNormals[j + i * (gridSize + 1)] += faceNormals[(j + 1) * 2 + (i + 1) * ((gridSize + 2) * 2)];
vertexNormals[j + i * (gridSize + 1)].Normalize();
// The normal is turned by 15 degrees about the Z axis, with an identity scale.
Matrix4 turn = Matrix4.CreateFromAxisAngle(new Vector3(0f, 0f, 1f), MathHelper.DegreesToRadians(15f)) * Matrix4.CreateScale(1f, 1f, 1f);
vertexNormals[j + i * (gridSize + 1)] = Vector3.TransformVector(vertexNormals[j + i * (gridSize + 1)], turn);
}
}
// Only gridSize by gridSize cells are drawn, each as two triangles, leaving the outer border rows
// used solely for normals.
for (int n = 0; n < gridSize; n++)
{
// Each row is one Begin/End batch of 2 * gridSize triangles, sharing the diagonal from point (i +
// 1, n + 1) to point (i, n).
GL.Begin(BeginMode.Triangles);
for (int i = 0; i < gridSize; i++)
{
GL.Normal3(vertexNormals[i + 1 + (n + 1) * (gridSize + 1)]);
GL.Vertex3(points[i + 1 + (n + 1) * (gridSize + 3)]);
GL.Normal3(vertexNormals[i + 1 + n * (gridSize + 1)]);
GL.Vertex3(points[i + 1 + n * (gridSize + 3)]);
GL.Normal3(vertexNormals[i + n * (gridSize + 1)]);
GL.Vertex3(points[i + n * (gridSize + 3)]);
GL.Normal3(vertexNormals[i + n * (gridSize + 1)]);
GL.Vertex3(points[i + n * (gridSize + 3)]);
GL.Normal3(vertexNormals[i + (n + 1) * (gridSize + 1)]);
GL.Vertex3(points[i + (n + 1) * (gridSize + 3)]);
GL.Normal3(vertexNormals[i + 1 + (n + 1) * (gridSize + 1)]);
GL.Vertex3(points[i + 1 + (n + 1) * (gridSize + 3)]);
}
GL.End();
}
// Emission, texture generation, depth writes, lighting and depth testing are undone here, so the
// 2D drawing that follows is flat and unlit.
GL.Material(MaterialFace.Front, MaterialParameter.Emission, new Vector4(0f, 0f, 0f, 1f));
GL.Disable(EnableCap.TextureGenS);
GL.Disable(EnableCap.TextureGenT);
GL.DepthMask(true);
GL.Disable(EnableCap.Lighting);
GL.Disable(EnableCap.DepthTest);
GL.PopMatrix();
// With both matrices reset to identity, the later quads are given directly in normalized device
// coordinates, scaled by BasePixelSizeX and BasePixelSizeY.
GL.MatrixMode(MatrixMode.Projection);
GL.LoadIdentity();
GL.MatrixMode(MatrixMode.Modelview);
GL.LoadIdentity();
// The blacksmith image is used only for this language value and only when its texture id is
// nonzero; otherwise the default image is drawn.
if (AppContext.GetInstance().GetState().Language == "blacksmithUnit" && Display.GetTextureAtlas().TextureIds[TextureAtlas.TextureSlot.Blacksmith] != 0)
{
int mesX = 0;
TextureAtlas.BindTextureHandle(Display.GetTextureAtlas().TextureIds[TextureAtlas.TextureSlot.Blacksmith], 0);
GL.Begin(BeginMode.Quads);
GL.TexCoord2(0, 1);
// The quad is 512 base pixels wide (-148 to 364) and 512 high, hanging down from the top edge at y
// = 1.
GL.Vertex2((-148 + mesX) * AppContext.Map.BasePixelSizeX, 1f - 512f * AppContext.Map.BasePixelSizeY);
GL.TexCoord2(1, 1);
GL.Vertex2((364 + mesX) * AppContext.Map.BasePixelSizeX, 1f - 512f * AppContext.Map.BasePixelSizeY);
GL.TexCoord2(1, 0);
GL.Vertex2((364 + mesX) * AppContext.Map.BasePixelSizeX, 1f);
GL.TexCoord2(0, 0);
GL.Vertex2((-148 + mesX) * AppContext.Map.BasePixelSizeX, 1f);
GL.End();
}
else
{
// With mesX at -10, the default quad runs from -212 to 300 base pixels, and its top edge sits at
// 0.91.
int mesX = -10;
TextureAtlas.BindTextureHandle(Display.GetTextureAtlas().TextureIds[TextureAtlas.TextureSlot.Default], 0);
GL.Begin(BeginMode.Quads);
GL.TexCoord2(0, 1);
GL.Vertex2((double)((-202 + mesX) * AppContext.Map.BasePixelSizeX), 0.91 - 512f * AppContext.Map.BasePixelSizeY);
GL.TexCoord2(1, 1);
GL.Vertex2((double)((310 + mesX) * AppContext.Map.BasePixelSizeX), 0.91 - 512f * AppContext.Map.BasePixelSizeY);
GL.TexCoord2(1, 0);
GL.Vertex2((double)((310 + mesX) * AppContext.Map.BasePixelSizeX), 0.91);
GL.TexCoord2(0, 0);
GL.Vertex2((double)((-202 + mesX) * AppContext.Map.BasePixelSizeX), 0.91);
GL.End();
}
SavedViewport[0] = AppContext.Map.Bounds.X;
SavedViewport[1] = AppContext.Map.Bounds.Y;
SavedViewport[2] = AppContext.Map.Bounds.Width;
SavedViewport[3] = AppContext.Map.Bounds.Height;
// Replace mode draws panel textures without lighting or material tinting; Modulate is restored
// once the overlays are done.
GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, (float)TextureEnvMode.Replace);
AppContext.Panels[PanelId.Hud].OnRender(D, 1f);
// The Equipment panel must be a ViewportScreen for this cast, and it is drawn only while enabled.
if (((ViewportScreen)AppContext.Panels[PanelId.Equipment]).IsEnabled())
{
AppContext.Panels[PanelId.Equipment].OnRender(D, 1f);
}
OverlayRenderer.DrawChatBar(AppContext.Map.Bounds, D);
FrameUpdater.DrawPanels(D);
// Where the name and title lines start (lineY) is not in the source: they start halfway up the view.
OverlayRenderer.DrawStatusOverlay(SavedViewport, SavedViewport[3] / 2f, D);
GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, (float)TextureEnvMode.Modulate);
GL.MatrixMode(MatrixMode.Projection);
if (D.IsLocked)
{
GL.PolygonMode(MaterialFace.Back, PolygonMode.Fill);
}
if (D.GetInitialized())
{
GL.Disable(EnableCap.Texture2D);
}
if (D.IsVisible)
{
GL.Disable(EnableCap.Blend);
GL.Disable(EnableCap.AlphaTest);
}
// IsAutoSave is cleared by every frame that sees it set, so it lasts for one frame.
if (D.IsAutoSave)
{
D.IsAutoSave = false;
}
GL.Disable(EnableCap.Fog);
GL.Disable(EnableCap.Light1);
GL.Disable(EnableCap.Light0);
// The matrix mode is left at Projection when the method returns.
GL.Flush();
}

/// <summary>
/// Draws a loading screen: a localized title 50 pixels above the centre, with "Now Loading..."
/// below it.
/// </summary>
public void RenderOverlay(ViewerState D)
{
GL.Viewport(AppContext.Map.Bounds);
// This clear uses whatever clear colour is already set; the black set next applies from the
// following clear.
GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
GL.ClearColor(Color.Black);
// Two divided by the size gives one pixel in normalized device units. For example, a width of 800
// gives 0.0025.
float pixelWidth = 1f / AppContext.Map.Bounds.Width * 2f;
float pixelHeight = 1f / AppContext.Map.Bounds.Height * 2f;
Utl.TextBuilder text = new Utl.TextBuilder("ff");
text.SetFontSize(24f);
text.SetColor(new Vector4(0.9f, 0.8f, 0f, 1f));
text.SetStyle(0);
text.SetAlignment(Utl.TextAlignment.Center);
text.SetScaleX(pixelWidth);
text.SetScaleY(pixelHeight);
text.Position = new Vector3(0f, 50f * pixelHeight, 0f);
text.SetColor(new Vector4(1f, 1f, 1f, 1f));
GL.Enable(EnableCap.Texture2D);
Utl.DrawText(AppContext.GetInstance().Localization.Entries["ff"].GetText(), text, D.Textures);
text.SetFontSize(16f);
text.Position = new Vector3(0f, 0f, 0f);
// The empty first string puts "Now Loading..." on the second line.
Utl.DrawText(new string[] { string.Empty, "Now Loading..." }, text, D.Textures);
GL.Disable(EnableCap.Texture2D);
GL.Flush();
}
/// <summary>
/// Writes the message to the logger at Info level only while LoggingEnabled is true.
/// </summary>
private void LogMessage(string message)
{
if (LoggingEnabled)
{
Logger.GetInstance().Write(Logger.LogLevel.Info, "info", message, "ok", "closeMsg", 700);
}
}

/// <summary>
/// Sets the stopwatch's elapsed time back to zero and starts it running.
/// </summary>
private void RestartTimer(string adj)
{
timer.Reset();
timer.Start();
}
}
