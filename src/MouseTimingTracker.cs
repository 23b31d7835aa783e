using System;
using System.Windows.Forms;

using Fendavio;

/// <summary>
/// Hooks the main window's mouse down and up events on construction. The window's event lists keep
/// this tracker referenced for the window's lifetime.
/// </summary>
internal sealed class MouseTimingTracker
{
	private AlreLia Program;
	
	public DateTime LastMouseDown;
	public DateTime LastMouseUp;
	
	public MouseTimingTracker(AlreLia proc)
	{
		this.Program = proc;
		
		this.Program.MouseDown += new MouseEventHandler(this.Program_MouseDown);
		this.Program.MouseUp += new MouseEventHandler(this.Program_MouseUp);
	}
	
	private void Program_MouseUp(object sender, MouseEventArgs e)
	{
	}
	
	private void Program_MouseDown(object sender, MouseEventArgs e)
	{
	}
}
