/*
 * Reads an animation file chosen by id into an Animation, parsing the raw bytes in a fixed order.
 * A little-endian header gives the frame and bone counts. Per-bone child lists build the bone
 * hierarchy. Root positions follow, one per frame, and then rotation quaternions for each bone.
 * Position and rotation records each carry a repeat count, so one record can fill several frames
 * in a row. An id whose path does not resolve logs a warning and returns null, as do three
 * specific ids. ApplyAnimationFixes patches the bytes in place before any of them are read.
 */
using System.IO;
using Fendavio;
using OpenTK;

internal sealed class AnimationLoader
{
    internal static Animation LoadAnimation(int id)
    {
        if (!ResourcePathResolver.ResolveIndexedPath(id, ResourcePathResolver.PathKind.Animation, out string path))
        {
            Logger.GetInstance().Write(Logger.LogLevel.Warning, StringDecoder.LookupString(-1118833398), string.Format(StringDecoder.LookupString(-1118833381), id.ToString()), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118833196), 27);
            return null;
        }

        // These three ids resolve to a path but still return null without reading the file.
        if (id is 305 or 10401 or 2915)
            return null;
        
        byte[] array = File.ReadAllBytes(path);
        // The patch has to happen before parsing because it overwrites bytes from offset 4 onward,
        // which is where the child counts are read from.
        ApplyAnimationFixes(id, array);

        Animation animation = new Animation(id);
        // Frame count
        int frameCount = (array[1] << 8) + array[0];
        // Bone count
        int boneCount = (array[3] << 8) + array[2];
        // Header: 4 bytes, then per bone 4 bytes of child counts and a 2-byte child list region,
        // then 4-byte rotation offsets; root positions follow at rootOffset.
        int rotationBase = boneCount * 6 + 4;
        int rootOffset = rotationBase + (boneCount * 4);
        int[] childCounts = new int[boneCount];
        int[] rotationOffsets = new int[boneCount + 1];
        animation.BoneRotations = new Quaternion[boneCount, frameCount];

        // Child counts are 16-bit values spaced 4 bytes apart from offset 4. After this loop j
        // sits at 4 + boneCount * 4.
        int j = 4;
        for (int k = 0; k < boneCount; k++)
        {
            childCounts[k] = array[j] + (array[j + 1] << 8);
            j += 4;
        }

        // Bone 0 is added first so that children of bone 0 can find their parent in the loop
        // below.
        Animation.AnimationBone rootBone = new Animation.AnimationBone(0, frameCount);
        animation.Bones.Add(0, rootBone);
        j += 2;
        if (boneCount > 1)
        {
            for (int k = 0; k < childCounts.Length; k++)
            {
                if (childCounts[k] != 0)
                {
                    for (int l = 0; l < childCounts[k]; l++)
                    {
                        // Bone being affected
                        int childIndex = array[j + (l * 2)] + (array[j + (l * 2) + 1] << 8);
                        Animation.AnimationBone bone = new Animation.AnimationBone(childIndex, frameCount);
                        // The parent lookup by k only succeeds if bone k is the root or was listed
                        // earlier as a child; otherwise the dictionary throws. A child index that
                        // appears twice makes Add throw.
                        bone.Parent = animation.Bones[k];
                        animation.Bones.Add(childIndex, bone);
                    }
                    // Each child index takes 2 bytes, so the cursor moves past this bone's whole
                    // list at once.
                    j += childCounts[k] * 2;
                }
            }
        }

        // Making sense of the frame positions for each bone
        j = rotationBase;
        // For example, with boneCount 3, rotationBase is 3 * 6 + 4 = 22 and rootOffset is 22 + 3 *
        // 4 = 34.
        for (int i2 = 0; i2 < boneCount; i2++)
        {
            // Rotation-block offsets are 24-bit values relative to rotationBase; the extra entry
            // marks the file end as the last block's limit.
            rotationOffsets[i2] = rotationBase + array[j++] + (array[j++] << 8) + (array[j++] << 16);
            // Skips the fourth byte of each 4-byte offset entry.
            j++;
        }
        rotationOffsets[boneCount] = array.Length;

        // Loads every vertex reference for this animation
        animation.RootPositions = new float[frameCount, 3];
        j = rootOffset;
        for (int i3 = 0; i3 < frameCount; i3++)
        {
            for (int m = 0; m < 3; m++)
            {
                // Each root record is three floats plus a repeat byte at j + 12, so a record is 13
                // bytes long.
                animation.RootPositions[i3, m] = System.BitConverter.ToSingle(array, j + (m * 4));
            }
            
            int repeatCount = array[j + 12];
            // If the frame has multiple frame uses of data, repeat the same vertex over and over in the array
            while (repeatCount-- > 1)
            {
                for (int m = 0; m < 3; m++)
                {
                    animation.RootPositions[i3 + 1, m] = animation.RootPositions[i3, m];
                }
                i3++;
            }
            j += 13;
        }

        // Bone movement throughout frames
        for (int i4 = 0; i4 < boneCount; i4++)
        {
            int frame = 0;
            while (j < rotationOffsets[i4 + 1])
            {
                float[] components = new float[4];
                for (int num7 = 0; num7 < 4; num7++)
                {
                    components[num7] = System.BitConverter.ToSingle(array, j + (num7 * 4));
                }
                // Negating x, y and z gives the conjugate of the stored quaternion, which for a
                // unit quaternion is the inverse rotation.
                animation.BoneRotations[i4, frame] = new Quaternion(-components[0], -components[1], -components[2], components[3]);
                int repeat = 1;
                int sourceFrame = frame;
                // The byte at j + 16 is the number of frames this record fills. A count of n
                // writes frames frame through frame + n - 1.
                while (repeat < array[j + 16])
                {
                    animation.BoneRotations[i4, ++frame] = animation.BoneRotations[i4, sourceFrame];
                    repeat++;
                }
                j += 17;
                frame++;
            }
        }
        return animation;
    }

    private static void ApplyAnimationFixes(int id, byte[] data)
    {
        // For these three ids the file is patched in place without changing its length. 36 bytes
        // are overwritten starting at offset 4 and 20 bytes starting at offset 148, so the file
        // must be at least 168 bytes long.
        if (id is 1720 or 1725 or 1760)
        {
            byte[] array =
            [
                7, 0,
                1, 0, 1, 0, 8, 0, 1, 0, 9, 0, 0, 0, 10, 0, 1, 0, 10, 0, 1, 0, 11, 0, 0, 0, 12, 0, 1, 0, 12, 0, 1, 0, 13, 0
            ];
            for (int i = 0; i < array.Length; i++)
            {
                data[4 + i] = array[i];
            }
            array =
            [
                10, 0,
                13, 0, 16, 0, 25, 0, 2, 0, 3, 0, 5, 0, 6, 0, 8, 0, 9, 0
            ];
            for (int j = 0; j < array.Length; j++)
            {
                data[148 + j] = array[j];
            }
        }
    }
}
