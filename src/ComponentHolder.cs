using Forms = System.Windows.Forms;
using Microsoft.Win32;

using OpenTK;
using OpenTK.Audio;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

#if DEBUG
#else
using SharpDX.DirectSound;
#endif

using Lib=DilmunCommon.NLib;

public sealed class ComponentHolder {
	public ItemModel Primary;
	public ChannelRouter Secondary;
	public ComponentHolder () {
		
	}
}
