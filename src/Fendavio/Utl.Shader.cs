using System;
using OpenTK.Graphics.OpenGL;

namespace Fendavio
{
	public static partial class Utl
	{
		/// <summary>
		/// Compiles a vertex and a fragment shader and links them into a program, whose GL name is
		/// returned. A shader that does not compile or a program that does not link throws with
		/// GL's log.
		/// </summary>
		public static int CreateShaderProgram(string vertexSource, string fragmentSource)
		{
			int vertex = CompileShader(ShaderType.VertexShader, vertexSource);
			int fragment = CompileShader(ShaderType.FragmentShader, fragmentSource);
			int program = GL.CreateProgram();
			GL.AttachShader(program, vertex);
			GL.AttachShader(program, fragment);
			GL.LinkProgram(program);
			int status;
			GL.GetProgram(program, ProgramParameter.LinkStatus, out status);
			if (status == 0)
				throw new InvalidOperationException(GL.GetProgramInfoLog(program));
			return program;
		}

		private static int CompileShader(ShaderType type, string source)
		{
			int shader = GL.CreateShader(type);
			GL.ShaderSource(shader, source);
			GL.CompileShader(shader);
			int status;
			GL.GetShader(shader, ShaderParameter.CompileStatus, out status);
			if (status == 0)
				throw new InvalidOperationException(GL.GetShaderInfoLog(shader));
			return shader;
		}
	}
}
