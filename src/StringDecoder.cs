using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

internal static partial class StringDecoder
{
    /// <summary>
    /// Decoded strings keyed by id. The same object is the lock for every lookup, so all reads of
    /// the resource stream are serialised.
    /// </summary>
    private static StringCache Cache;

    private static short FixedKeyLength;

    private static int Seed;

    private static byte[] PublicKeyToken;

    private static byte[] SharedKey;

    private static int Mixer;

    private static ResourceReader Reader;

    private static int State;

    private static CallerFlags Flags;

    /// <summary>
    /// Records what kind of caller first touched this type in Flags, and folds a matching value
    /// into Seed. Seed is read and cleared on the first lookup, so this contribution only matters
    /// once.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static StringDecoder()
    {
        int salt = 1667650933;
        int key = 847970933 + salt;
        Cache = new StringCache(-111693362 - salt - key);
        int depth = 1;
        // Skipping one frame drops this constructor, so frame 0 below is its immediate caller. A
        // null frame or method falls into the null-caller branch.
        StackTrace trace = new StackTrace(depth, false);
        depth--;
        StackFrame frame = trace.GetFrame(depth);
        int check = ~-(-~~-~-~(salt ^ -19357818 ^ key)) ^ -~~-(-~~-(-~~(533767313 + salt - key)));
        MethodBase method = (frame == null) ? null : frame.GetMethod();
        if (frame != null)
        {
            check ^= -~~-~-(-~-~~(-1162150517 - salt + key));
        }
        Type callerType = (method == null) ? null : method.DeclaringType;
        // Exactly one branch runs: reflection invoke, no caller, another assembly, or this
        // assembly. Each branch sets its own flag and check term.
        if (callerType == typeof(RuntimeMethodHandle))
        {
            Flags = CallerFlags.ReflectionInvoke | Flags;
            check ^= 847971740 + salt - key + depth;
        }
        else if (callerType == null)
        {
            check ^= -~-~-~~-~(-848007978 - salt + key);
            Flags = CallerFlags.NoCaller | Flags;
        }
        else if (callerType.Assembly != typeof(StringDecoder).Assembly)
        {
            check ^= -574787466 ^ salt ^ key;
            Flags |= CallerFlags.ForeignAssembly;
        }
        else
        {
            check ^= -~~-~-~-~(-111718536 - salt - key) - depth;
            Flags = CallerFlags.SameAssembly | Flags;
        }
        Seed += check;
    }

    /// <summary>
    /// Expands a back-reference stream into output until output is full. A flag byte is read before
    /// every eight items, and bit starts at 0x80 so the first shift forces that read. A set bit
    /// means a two-byte match: the top six bits give count minus 3 (3 to 66) and the low ten bits
    /// give distance (up to 1023). For example, 0x0C 0x05 copies 6 bytes from 5 back.
    /// </summary>
    private static void Decompress(byte[] input, int offset, byte[] output)
    {
        int outPos = 0;
        int flags = 0;
        int bit = 0x80;
        int outLength = output.Length;
        while (outPos < outLength)
        {
            bit = bit << 1;
            if (bit == 0x100)
            {
                bit = 1;
                flags = input[offset++];
            }
            if ((flags & bit) != 0)
            {
                int count = (input[offset] >> 2) + 3;
                int distance = ((input[offset] << 8) | input[offset + 1]) & 0x3ff;
                offset += 2;
                // A distance reaching before the start ends decoding, and the rest of output stays
                // zero.
                int source = outPos - distance;
                if (source < 0)
                {
                    return;
                }
                // Copying one byte at a time lets a distance shorter than count repeat recent
                // bytes.
                while (--count >= 0 && outPos < outLength)
                {
                    output[outPos++] = output[source++];
                }
            }
            else
            {
                output[outPos++] = input[offset++];
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string LookupString(int id)
    {
        int salt = -871907033;
        int key = 1434740103 - salt;
        StringCache cache = Cache;
        Monitor.Enter(cache);
        try
        {
            int length;
            int seed;
            byte[] cipherKey;
            while (true)
            {
                // A cache hit returns before the stream is touched.
                string cached = Cache.Find(id);
                if (cached != null)
                {
                    return cached;
                }
                // Runs when there is no open reader: it opens the embedded resource, reads the key
                // header, and derives the seed that locates entries.
                if (Reader == null)
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    State |= salt + -1118014021 ^ key;
                    StringBuilder name = new StringBuilder();
                    int part = (salt ^ 1703019843) - key;
                    name.Append((char)part).Append((char)(part >> 16));
                    part = -579812545 + salt ^ key;
                    name.Append((char)(part >> 16)).Append((char)part);
                    part = 1653488850 - salt + key;
                    name.Append((char)(part >> 16)).Append((char)part);
                    part = salt ^ 1701922116 ^ key;
                    name.Append((char)(part >> 16)).Append((char)part);
                    part = -579337405 + salt - key;
                    name.Append((char)part).Append((char)(part >> 16));
                    part = 1653423308 - salt + key;
                    name.Append((char)part).Append((char)(part >> 16));
                    Stream stream = assembly.GetManifestResourceStream(name.ToString());
                    int depth = 1;
                    StackTrace trace = new StackTrace(depth, false);
                    State ^= salt + -1116406785 ^ key | depth;
                    depth--;
                    StackFrame frame = trace.GetFrame(depth);
                    MethodBase method = (frame == null) ? null : frame.GetMethod();
                    State ^= depth + ((-1165714169 ^ salt) + key);
                    Type callerType = (method == null) ? null : method.DeclaringType;
                    if (frame == null)
                    {
                        State ^= 1434959418 - salt - key;
                    }
                    bool untrusted = callerType == typeof(RuntimeMethodHandle);
                    State ^= salt + -1434739943 + key;
                    if (!untrusted)
                    {
                        untrusted = callerType == null;
                        if (untrusted)
                        {
                            State ^= (1165508052 ^ salt) - key;
                        }
                    }
                    if (untrusted == (trace != null))
                    {
                        State ^= 0x20;
                    }
                    State ^= salt + -1434733601 + key | depth + 1;
                    Reader = new ResourceReader(stream);
                    // A zero header means no shared key, and a second short gives the fixed
                    // per-entry key length. Any other value is the byte length of one key shared
                    // by all entries.
                    short keyHeader = (short)(Reader.ReadShort() ^ (short)~-(-~~-~-~(1434726734 - salt - key)));
                    if (keyHeader == 0)
                    {
                        FixedKeyLength = (short)(Reader.ReadShort() ^ (short)~-(-~-~-~~-~(salt + -1434762803 ^ key)));
                    }
                    else
                    {
                        SharedKey = Reader.ReadBytes(keyHeader);
                    }
                    AssemblyName assemblyName;
                    // If GetName throws, the name is parsed from FullName instead.
                    try
                    {
                        assemblyName = assembly.GetName();
                    }
                    catch
                    {
                        assemblyName = new AssemblyName(assembly.FullName);
                    }
                    PublicKeyToken = assemblyName.GetPublicKeyToken();
                    // An empty token is treated the same as no token.
                    if ((PublicKeyToken != null) && (PublicKeyToken.Length == 0))
                    {
                        PublicKeyToken = null;
                    }
                    seed = Seed;
                    // Seed is consumed here and zeroed. Later lookups reuse the derived value kept
                    // in Mixer.
                    Seed = 0;
                    long hash = LicenseValidator.ComputeAssemblyHash();
                    seed ^= (int)(uint)hash;
                    seed ^= (salt ^ 2068830707) - key;
                    seed ^= -~-~~-(-~-~~(-627953872 - salt ^ key));
                    Mixer = seed;
                    State = (State & (-1166304789 + salt + key)) ^ ((salt ^ 1165721539) - key);
                    if (((int)Flags & -~-~-~~-~(1116413112 - salt | key)) == 0)
                    {
                        State = 1165741821 ^ salt ^ key;
                    }
                }
                else
                {
                    seed = Mixer;
                }

                if (State == salt + -1116369165 - key)
                {
                    char[] marker = new char[3];
                    marker[0] = (char)(1116413215 - salt + key);
                    marker[1] = '0';
                    marker[2] = (char)(salt + -1116413167 ^ key);
                    return new string(marker);
                }
                // The entry's stream offset is derived from the id and the seed, so the same id
                // must always be looked up with the same seed.
                int position = id ^ ((salt ^ 1592276629) + key) ^ seed;
                position ^= -1821304617 - salt - key;
                Reader.GetStream().Position = position;
                if (SharedKey != null)
                {
                    cipherKey = SharedKey;
                }
                else
                {
                    short keyLength;
                    // -1 means every entry stores its own key length in front of its data.
                    if (FixedKeyLength == -1)
                    {
                        keyLength = (short)(Reader.ReadShort() ^ (-1116421456 + salt ^ key) ^ position);
                    }
                    else
                    {
                        keyLength = FixedKeyLength;
                    }
                    if (keyLength == 0)
                    {
                        cipherKey = null;
                    }
                    else
                    {
                        cipherKey = Reader.ReadBytes(keyLength);
                        for (int i = 0; i != cipherKey.Length; i++)
                        {
                            // Key bytes are XORed with successive bytes of Mixer, lowest first,
                            // repeating every four. For example, i=5 uses bits 8 to 15.
                            cipherKey[i] ^= (byte)(Mixer >> ((3 & i) << 3));
                        }
                    }
                }
                length = Reader.ReadInt() ^ position ^ ~-~-(-~~-~((salt ^ 1365282919) - key)) ^ seed;
                // This length value marks a redirect. The next four bytes encode another id, and
                // the loop looks that one up instead.
                if (length != (1116413125 - salt | key))
                {
                    break;
                }
                byte[] redirect = Reader.ReadBytes(4);
                id = -1721616810 + salt ^ key ^ seed;
                // The byte order is mixed: redirect[1] is the top byte, then [3], [0], and [2]
                // lowest.
                id = (redirect[2] | (redirect[3] << 16) | (redirect[0] << 8) | (redirect[1] << 24)) ^ -id;
            }
            // The high bits of length carry flags. They are masked off before length is used as a
            // byte count.
            bool asciiOnly = (length & (-1786485369 - salt - key)) != 0;
            bool noCache = (length & (-1031070521 - salt + key)) != 0;
            bool compressed = (length & (salt ^ 1702585671 ^ key)) != 0;
            length &= (salt ^ 1434150264) - key;
            byte[] data = Cipher.Decipher(cipherKey, Reader.ReadBytes(length));
            if ((PublicKeyToken != null) != (State != salt + -1433132289 + key))
            {
                // Each byte is XORed with a byte of the 8-byte token rotated left by 3. For
                // example, 0x81 becomes 0x0C.
                for (int i = 0; i < length; i++)
                {
                    byte tokenByte = PublicKeyToken[7 & i];
                    tokenByte = (byte)((tokenByte << 3) | (tokenByte >> 5));
                    data[i] = (byte)(data[i] ^ tokenByte);
                }
            }
            int check = State - 12;
            int size;
            byte[] plain;
            if (!compressed)
            {
                size = length;
                plain = data;
            }
            else
            {
                // Compressed data starts with the decoded size in four bytes, in the mixed order
                // [1],[0],[3],[2] from high to low. Decompression starts after those four bytes.
                size = data[2] | (data[0] << 16) | (data[3] << 8) | (data[1] << 24);
                plain = new byte[size];
                Decompress(data, 4, plain);
            }
            string text;
            if (asciiOnly && (check == 1436347905 - salt - key))
            {
                char[] chars = new char[size];
                for (int i = 0; i < size; i++)
                {
                    chars[i] = (char)plain[i];
                }
                text = new string(chars);
            }
            else
            {
                // Without the one-byte-per-char path, the bytes are read as UTF-16 little-endian.
                text = Encoding.Unicode.GetString(plain, 0, plain.Length);
            }
            check += (-1434739976 + salt + key + (check & 3)) << 5;
            if (check != (1433140769 - salt ^ key))
            {
                int number = (length + id) ^ (salt + -1433803535 + key) ^ (check & (1434741396 - salt - key));
                StringBuilder format = new StringBuilder();
                int formatChar = salt + -1434740015 + key;
                format.Append((char)(byte)formatChar);
                text = number.ToString(format.ToString());
            }
            // Cacheable results are interned and stored. Once the cache holds a fixed count, the
            // stream and keys are released.
            if (!noCache)
            {
                text = string.Intern(text);
                Cache.Insert(id, text);
                if (Cache.GetCount() == 1434741238 - salt - key)
                {
                    Reader.Release();
                    Reader = null;
                    PublicKeyToken = null;
                    SharedKey = null;
                }
            }
            return text;
        }
        finally
        {
            Monitor.Exit(cache);
        }
    }

    [DefaultMember("Item")]
    internal sealed class StringCache
    {
        private Bucket[] buckets;
        private int count;

        public StringCache()
        {
            buckets = new Bucket[0x10];
        }

        /// <summary>
        /// Doubles capacity, then rounds up to a power of two of at least 16. For example, 20 gives
        /// 40, then 64. If doubling overflows, the size stays at 16.
        /// </summary>
        public StringCache(int capacity)
        {
            int size = 0x10;
            capacity = capacity << 1;
            while ((size < capacity) && (size > 0))
            {
                size = size << 1;
            }
            if (size < 0)
            {
                size = 0x10;
            }
            buckets = new Bucket[size];
        }

        public int GetCount()
        {
            return count;
        }

        private void Grow()
        {
            Bucket[] oldBuckets = buckets;
            int length = oldBuckets.Length;
            int newLength = length * 2;
            // When doubling overflows, the table keeps its size and no longer grows.
            if (newLength <= 0)
            {
                return;
            }
            Bucket[] newBuckets = new Bucket[newLength];
            int newCount = 0;
            for (int i = 0; i < length; i++)
            {
                string value = oldBuckets[i].Value;
                if (value != null)
                {
                    int key = oldBuckets[i].Key;
                    int index = key & (newLength - 1);
                    while (true)
                    {
                        if (newBuckets[index].Value == null)
                        {
                            newBuckets[index].Value = value;
                            newBuckets[index].Key = key;
                            // Entries are re-counted as they are reinserted, so count matches the
                            // new table.
                            newCount++;
                            break;
                        }
                        index++;
                        if (index >= newLength)
                        {
                            index = 0;
                        }
                    }
                }
            }
            buckets = newBuckets;
            count = newCount;
        }

        public string Find(int key)
        {
            Bucket[] table = buckets;
            int length = table.Length;
            int index = key & (length - 1);
            string value = null;
            while (true)
            {
                if (table[index].Key == key)
                {
                    value = table[index].Value;
                    break;
                }
                // An empty slot ends the probe, and the result is null when the key is absent.
                if (table[index].Value == null)
                {
                    break;
                }
                index++;
                if (index >= length)
                {
                    index = 0;
                }
            }
            return value;
        }

        public void Insert(int key, string value)
        {
            Bucket[] table = buckets;
            int length = table.Length;
            int limit = length >> 1;
            int index = key & (length - 1);
            while (true)
            {
                int existingKey = table[index].Key;
                bool empty = table[index].Value == null;
                // Reusing a matching key replaces its value without changing count.
                if ((existingKey == key) || empty)
                {
                    table[index].Value = value;
                    if (empty)
                    {
                        table[index].Key = key;
                        count++;
                        if (count > limit)
                        {
                            Grow();
                        }
                    }
                    return;
                }
                index++;
                if (index >= length)
                {
                    index = 0;
                }
            }
        }

        internal struct Bucket
        {
            public int Key;
            public string Value;
        }
    }

    private sealed class ResourceReader
    {
        private Stream stream;
        private byte[] buffer;

        public ResourceReader(Stream source)
        {
            stream = source;
            buffer = new byte[4];
        }

        public Stream GetStream()
        {
            return stream;
        }

        /// <summary>
        /// Little-endian: buffer[0] is the low byte.
        /// </summary>
        public short ReadShort()
        {
            Fill(2);
            return (short)(buffer[0] | (buffer[1] << 8));
        }

        public int ReadInt()
        {
            Fill(4);
            return buffer[0] | (buffer[1] << 8) | (buffer[2] << 16) | (buffer[3] << 24);
        }

        private void ThrowEndOfStream()
        {
            throw new EndOfStreamException();
        }

        /// <summary>
        /// Loops because Read may return fewer bytes than asked. Running out before count bytes
        /// throws EndOfStreamException.
        /// </summary>
        private void Fill(int count)
        {
            int offset = 0;
            int read = 0;
            if (count == 1)
            {
                read = stream.ReadByte();
                if (read == -1)
                {
                    ThrowEndOfStream();
                }
                buffer[0] = (byte)read;
                return;
            }
            do
            {
                read = stream.Read(buffer, offset, count - offset);
                if (read == 0)
                {
                    ThrowEndOfStream();
                }
                offset += read;
            }
            while (offset < count);
        }

        /// <summary>
        /// After this call, the reader can no longer be used.
        /// </summary>
        public void Release()
        {
            Stream source = stream;
            stream = null;
            if (source != null)
            {
                source.Close();
            }
            buffer = null;
        }

        /// <summary>
        /// Unlike Fill, a short stream does not throw. The array returned is trimmed to the bytes
        /// actually read.
        /// </summary>
        public byte[] ReadBytes(int count)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            byte[] result = new byte[count];
            int total = 0;
            do
            {
                int read = stream.Read(result, total, count);
                if (read == 0)
                {
                    break;
                }
                total += read;
                count -= read;
            }
            while (count > 0);
            if (total != result.Length)
            {
                byte[] trimmed = new byte[total];
                Buffer.BlockCopy(result, 0, trimmed, 0, total);
                result = trimmed;
            }
            return result;
        }
    }
}

internal static class Cipher
{
    /// <summary>
    /// Decodes data in place and returns the same array. key needs at least three bytes. The
    /// generator is the linear congruential step 214013/2531011. Each step yields 16 bits that
    /// serve two bytes, low byte first.
    /// </summary>
    public static byte[] Decipher(byte[] key, byte[] data)
    {
        byte keyByte = key[1];
        int length = data.Length;
        byte previous = (byte)((length + 11) ^ (keyByte + 7));
        uint state = (key[0] | ((uint)key[2] << 8)) + ((uint)previous << 3);
        ushort random = 0;
        for (int i = 0; i < length; i++)
        {
            if ((i & 1) == 0)
            {
                state = (state * 214013u) + 2531011u;
                random = (ushort)(state >> 16);
            }
            byte randomByte = (byte)random;
            random = (ushort)(random >> 8);
            byte current = data[i];
            data[i] = (byte)((current ^ keyByte) ^ ((previous + 3) ^ randomByte));
            // Chaining uses the encoded input byte, so bytes must be decoded in order from the
            // start.
            previous = current;
        }
        return data;
    }
}
