/*
 * Stores a heading as a whole number of turns plus an angle kept between 0 and 360 degrees. The
 * constructor passes its angle through SetDegrees, and both equality operators rely on Equals,
 * which compares the two fields by value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Management;
using System.Media;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Audio;
using SharpDX.DirectSound;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using OpenTK.Audio.OpenAL;
using System.Reflection.Emit;
using SharpDX;

public struct Heading
{
    public int Turns;
    float degrees;
    public Heading(int turns, float heading)
    {
        Turns = turns;
        // A struct constructor must assign every field before it can call an instance method such
        // as SetDegrees.
        degrees = 0;
        SetDegrees(heading);
    }
    public static bool operator ==(Heading x, Heading y)
    {
        return x.Equals(y);
    }
    public static bool operator !=(Heading v1, Heading v2)
    {
		return !v1.Equals(v2);
	}
	public override bool Equals(object obj) {
		return base.Equals(obj);
	}
    public float GetDegrees()
    {
        return degrees;
    }
    /// <summary>
    /// For example, 370 becomes 10 and -30 becomes 330, while exactly 360 and -360 both give 360.
    /// </summary>
    public void SetDegrees(float value)
    {
        // make sure heading stays between 0-360 always
        if (value > 360) { degrees = value % 360; }
        else if (value < 0) { degrees = 360 + value % 360; }
        else { degrees = value; }
    }
}
