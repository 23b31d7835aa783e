/*
 * Reads a model file by id into MeshData: 40-byte vertex records, then submeshes of triangle
 * faces, then an optional bone section, then six bounding floats at the very end. The two header
 * counts set the sizes of all the arrays. When preload is set, a request is submitted for each
 * submesh texture id.
 */
using System.IO;
using Fendavio;
using OpenTK;

internal static class ModelLoader
{
    internal static MeshData LoadModel(int id, bool preload)
    {
        // An id of 0 returns null without touching the file system.
        if (id == 0)
        {
            return null;
        }
        byte[] array = null;
        try
        {
            // The return value is ignored, so only exceptions from ReadAllBytes are handled here.
            ResourcePathResolver.ResolveIndexedPath(id, ResourcePathResolver.PathKind.Model, out string path);
            array = File.ReadAllBytes(path);
        }
        catch (FileNotFoundException)
        {
            Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118833564), string.Format(StringDecoder.LookupString(-1118833547), id.ToString()), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118833632), 27);
            throw;
        }
        // The array is passed by ref because the fix may replace it with a longer one. This has to
        // happen before any offsets are read.
        ApplyModelFixes(id, ref array);

        MeshData mesh = new MeshData(id);
        // Number of vertices
        int vertexCount = (array[5] << 8) + array[4];
        // Number of submeshes
        int submeshCount = (array[13] << 8) + array[12];
        mesh.Positions = new Vector3[vertexCount];
        mesh.Normals = new Vector3[vertexCount];
        mesh.TexCoords = new Vector2[vertexCount];
        mesh.Indices = new int[vertexCount];
        mesh.BoneIndices = new int[vertexCount];
        mesh.BoneWeights = new float[vertexCount];

        // Vertex records start at byte 16. The vertex count is at bytes 4 and 5 and the submesh
        // count at bytes 12 and 13.
        int i = 16;

        for (int j = 0; j < vertexCount; j++)
        {
            for (int k = 0; k < 3; k++)
            {
                mesh.Positions[j][k] = System.BitConverter.ToSingle(array, i);
                i += 4;
            }
            mesh.BoneWeights[j] = System.BitConverter.ToSingle(array, i);

            i += 4;
            mesh.Indices[j] = array[i];
            // Hierarchy groups vertex numbers by the byte stored in Indices, creating a list the
            // first time a value appears.
            if (mesh.Hierarchy.TryGetValue(array[i], out var list))
                list.Add(j);
            else
            {
                mesh.Hierarchy.Add(array[i], []);
                mesh.Hierarchy[array[i]].Add(j);
            }
            // The pre-increment reads byte 17 of the record. The following i += 3 lands on byte
            // 20, so bytes 18 and 19 are skipped.
            mesh.BoneIndices[j] = array[++i];

            i += 3;
            mesh.Normals[j].X = System.BitConverter.ToSingle(array, i);

            mesh.Normals[j].Y = System.BitConverter.ToSingle(array, i += 4);

            mesh.Normals[j].Z = System.BitConverter.ToSingle(array, i += 4);

            mesh.TexCoords[j].X = System.BitConverter.ToSingle(array, i += 4);

            mesh.TexCoords[j].Y = System.BitConverter.ToSingle(array, i += 4);

            i += 4;
        }

        mesh.Submeshes = new MeshGroup[submeshCount];
        for (int l = 0; l < submeshCount; l++)
        {
            MeshGroup group = new MeshGroup();
            // Each submesh header is 14 bytes, with flags at +2, texture id at +4 and face count
            // at +12. Each face is three 16-bit indices.
            group.SetFlags((MeshFlags)((array[i + 3] << 8) + array[i + 2]));
            group.SetTextureId((array[i + 5] << 8) + array[i + 4]);
            int faceCount = (array[i + 13] << 8) + array[i + 12];
            group.SetFaces(new int[faceCount][]);
            i += 14;
            for (int m = 0; m < faceCount; m++)
            {
                group.GetFaces()[m] =
                [
                    array[i++] + (array[i++] << 8),
                    array[i++] + (array[i++] << 8),
                    array[i++] + (array[i++] << 8)
                ];
            }
            mesh.Submeshes[l] = group;
        }

        // If exactly 24 bytes remain, only the bounds follow and there is no bone section.
        // Otherwise the code steps back from 26 bytes before the end in 16-byte strides until it
        // finds two zero bytes. The 16-bit bone count sits just before that marker.
        if (array.Length - 24 != i)
        {
            i = array.Length - 26;
            while (!(array[i] == 0 && array[i + 1] == 0))
            {
                i -= 16;
            }
            i -= 2;
            int boneCount = (array[i + 1] << 8) + array[i];
            // A bone section whose count is zero is rejected with InvalidDataException.
            if (boneCount == 0)
            {
                throw new InvalidDataException();
            }
            for (int n = 0; n < mesh.BoneIndices.Length; n++)
            {
                // A vertex that refers to a bone past the count is bound fully to bone 0 with
                // weight 1.
                if (mesh.BoneIndices[n] >= boneCount)
                {
                    mesh.BoneIndices[n] = 0;
                    mesh.BoneWeights[n] = 1f;
                }
            }

            // This skips the count and the two zero marker bytes. Each bone record is 16 bytes: a
            // three-float translation followed by 4 skipped bytes.
            i += 4;
            mesh.Translations = new Vector3[boneCount];
            mesh.Transforms = new Matrix4[boneCount];
            mesh.SetBoneMatrices(new Matrix4[boneCount]);
            for (int num5 = 0; num5 < boneCount; num5++)
            {
                for (int num6 = 0; num6 < 3; num6++)
                {
                    mesh.Translations[num5][num6] = System.BitConverter.ToSingle(array, i);
                    i += 4;
                }
                // Each bone's transform is updated as soon as its translation has been read.
                mesh.UpdateTransform(num5);

                i += 4;
            }
        }

        mesh.Distances = new float[6];
        for (int num7 = 0; num7 < 6; num7++)
        {
            mesh.Distances[num7] = System.BitConverter.ToSingle(array, i);
            i += 4;
        }
        // Each Origin component is the difference between a later bound float and an earlier one,
        // for example Distances[3] - Distances[0].
        mesh.Origin = new Vector3(mesh.Distances[3] - mesh.Distances[0], mesh.Distances[4] - mesh.Distances[1], mesh.Distances[5] - mesh.Distances[2]);
        if (preload)
        {
            for (int num8 = 0; num8 < submeshCount; num8++)
            {
                ResourceCache.SubmitRequest(mesh.Submeshes[num8].GetTextureId(), true, false);
            }
        }

        return mesh;
    }

    private static void ApplyModelFixes(int id, ref byte[] data)
    {
        // For this id the buffer grows by 16 bytes. The last 72 bytes are dropped, one byte is
        // changed, and an 88-byte block is written at the new end.
        if (id is 54561)
        {
            byte[] dest = new byte[data.Length + 16];
            System.Array.Copy(data, dest, data.Length - 72);
            dest[26684] = 47;
            System.Array.Copy(new byte[] { 6, 185, 105, 192, 234, 197, 104, 65, 104, 33, 45, 191, 0, 0, 128, 63, 225, 39, 164, 63, 100, 238, 106, 65, 171, 154, 43, 193, 0, 0, 128, 63, 25, 96, 116, 65, 184, 53, 114, 65, 146, 108, 11, 193, 0, 0, 128, 63, 79, 178, 112, 64, 98, 17, 105, 65, 67, 61, 5, 191, 0, 0, 128, 63, 0, 44, 132, 192, 94, 20, 109, 62, 247, 146, 228, 191, 199, 88, 136, 64, 217, 168, 210, 65, 202, 224, 52, 64 }, 0, dest, dest.Length - 88, 88);
            data = dest;
        }
    }
}
