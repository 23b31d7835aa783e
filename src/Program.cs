/*
 * Starts the Windows Forms application with visual styles, enables logging and runs the AlreLia
 * form. If an exception escapes the message loop, it is logged at error level twice, once with the
 * current OpenGL error code and once with the exception text, and then Main returns.
 */
using System;
using System.Windows.Forms;
using Fendavio;
using OpenTK.Graphics.OpenGL;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        try
        {
            Logger.GetInstance().Enable();
            Application.Run(new AlreLia());
        }
        catch (Exception ex)
        {
            // This reads the OpenGL error flag as it stands when the exception is caught.
            ErrorCode error = GL.GetError();
            Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118862040), StringDecoder.LookupString(-1118862023) + error.ToString(), StringDecoder.LookupString(-1118862060), StringDecoder.LookupString(-1118862055), 43);
            Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118862040), ex.ToString(), StringDecoder.LookupString(-1118862060), StringDecoder.LookupString(-1118862055), 44);
            Logger.GetInstance().IsEnabled();
        }
    }
}
