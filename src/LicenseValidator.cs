using System;
using System.Reflection;

/// <summary>
/// Identity checks on this program's own assembly.
/// </summary>
internal static class LicenseValidator
{
    /// <summary>
    /// 64-bit FNV-1a hash over the simple name and public key token of the executing assembly.
    /// The same build always gives the same value; a renamed or re-signed assembly gives another.
    /// </summary>
    public static long ComputeAssemblyHash()
    {
        AssemblyName name = Assembly.GetExecutingAssembly().GetName();
        ulong hash = 14695981039346656037UL;
        foreach (char c in name.Name)
        {
            hash ^= c;
            hash *= 1099511628211UL;
        }
        byte[] token = name.GetPublicKeyToken();
        if (token != null)
        {
            foreach (byte b in token)
            {
                hash ^= b;
                hash *= 1099511628211UL;
            }
        }
        return unchecked((long)hash);
    }
}
