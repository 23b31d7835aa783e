/// <summary>
/// Base of the table loaders whose files are XORed with an 8-byte key, cycled by position
/// (XorKey[i &amp; 7]). The bytes of the key the shipped tables use are not in the source; until they
/// are set here the tables are read as stored.
/// </summary>
internal abstract class XorKeyBase
{
    internal static byte[] XorKey = new byte[8];
}
