/*
 * Keeps the AlreLia window passed to its constructor and attaches handlers to that window's
 * MouseDown and MouseUp events when it is constructed.
 */
using System;
using System.Windows.Forms;

using Fendavio;

internal sealed class MouseTimingTracker
{
	private AlreLia window;
	
	public DateTime LastMouseDown;
	public DateTime LastMouseUp;
	
	public MouseTimingTracker(AlreLia window)
	{
		this.window = window;
		
		this.window.MouseDown += new MouseEventHandler(this.Window_MouseDown);
		this.window.MouseUp += new MouseEventHandler(this.Window_MouseUp);
	}
	
	private void Window_MouseUp(object sender, MouseEventArgs e)
	{
	}
	
	private void Window_MouseDown(object sender, MouseEventArgs e)
	{
	}
}
