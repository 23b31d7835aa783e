/*
 * Renders meshes with OpenGL immediate mode and builds the bone matrices that pose them.
 * ComputeBoneMatrices chains each bone's rotation for one frame through its parent, and
 * ComputeSlerpFrames produces interpolated steps between two frames. The resulting matrices feed
 * either DrawCachedMeshLists, which skins each vertex from two weighted bones, or
 * DrawCachedSkinnedLists, which moves a whole part with one bone. Both draw methods record each
 * submesh into a display list stored in ResourceCache.KeyIndex under MakeCacheKey, and on later
 * calls with the same key they replay that list instead of transforming vertices again.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;

internal static class MeshRenderer {
	/// <summary>
	/// Draws vertices as stored, with no bone transform. A face holds three indices that address
	/// Normals, TexCoords and Positions alike, and each triangle gets its own Begin/End pair.
	/// Submeshes[0] must exist, because its texture is bound first with the flag true before every
	/// submesh rebinds with false.
	/// </summary>
	public static void DrawMeshFaces(MeshData mesh) {
		RenderState.BindTexture(mesh.Submeshes[0].GetTextureId(), true);
		for (int i = 0; i < mesh.Submeshes.Length; i++) {
			RenderState.BindTexture(mesh.Submeshes[i].GetTextureId(), false);
			GlAttributeGuard.Apply(mesh.Submeshes[i].GetFlags());
			for (int j = 0; j < mesh.Submeshes[i].GetFaces().Length; j++) {
				GL.Begin(PrimitiveType.Triangles);
				GL.Normal3(mesh.Normals[mesh.Submeshes[i].GetFaces()[j][0]]);
				GL.TexCoord2(mesh.TexCoords[mesh.Submeshes[i].GetFaces()[j][0]]);
				GL.Vertex3(mesh.Positions[mesh.Submeshes[i].GetFaces()[j][0]]);
				GL.Normal3(mesh.Normals[mesh.Submeshes[i].GetFaces()[j][1]]);
				GL.TexCoord2(mesh.TexCoords[mesh.Submeshes[i].GetFaces()[j][1]]);
				GL.Vertex3(mesh.Positions[mesh.Submeshes[i].GetFaces()[j][1]]);
				GL.Normal3(mesh.Normals[mesh.Submeshes[i].GetFaces()[j][2]]);
				GL.TexCoord2(mesh.TexCoords[mesh.Submeshes[i].GetFaces()[j][2]]);
				GL.Vertex3(mesh.Positions[mesh.Submeshes[i].GetFaces()[j][2]]);
				GL.End();
			}
			GlAttributeGuard.Revert(mesh.Submeshes[i].GetFlags());
		}
	}

	/// <summary>
	/// Under OpenTK's row-vector convention, Mult(a, b) applies a first. The root's world matrix is
	/// rotation × Transforms[0]. Every other bone's world matrix is rotation × BindMatrix × parent
	/// world, where BindMatrix = Transforms[i] × BoneMatrices[parent]. Each parent index must be
	/// lower than its child's, since the parent's entry in array must already be filled.
	/// finalMatrix[i] puts BoneMatrices[i] in front of bone i's world matrix.
	/// </summary>
	public static void ComputeBoneMatrices(long partsCacheKey, MeshData model, Animation animation, int currentMotionFrame, out Matrix4[] finalMatrix, bool isLastParts) {
		// When this key is already recorded and the part is not the last one, finalMatrix comes
		// back null. The draw methods read finalMatrix only when compiling a new display list.
		long num = MakeListKey(partsCacheKey, animation.Id, currentMotionFrame);
		if (!isLastParts && ResourceCache.KeyVisibility.ContainsKey(num)) {
			finalMatrix = null;
			return;
		}
		Matrix4 rotation;
		GeometryUtil.QuaternionToMatrix(ref animation.BoneRotations[0, currentMotionFrame], out rotation);
		Matrix4[] array = new Matrix4[animation.Bones.Count];
		finalMatrix = new Matrix4[animation.Bones.Count];
		Matrix4.Mult(ref rotation, ref model.Transforms[0], out array[0]);
		Matrix4.Mult(ref model.GetBoneMatrices()[0], ref array[0], out finalMatrix[0]);
		for (int i = 1; i < animation.Bones.Count; i++) {
			// The bind matrix is stored on animation.Bones[i] itself rather than in a local, so it
			// persists on the Animation between calls.
			Matrix4.Mult(ref model.Transforms[i], ref model.GetBoneMatrices()[animation.Bones[i].Parent.Index], out animation.Bones[i].BindMatrix);
			GeometryUtil.QuaternionToMatrix(ref animation.BoneRotations[i, currentMotionFrame], out rotation);
			Matrix4.Mult(ref rotation, ref animation.Bones[i].BindMatrix, out array[i]);
			Matrix4.Mult(ref array[i], ref array[animation.Bones[i].Parent.Index], out array[i]);
			Matrix4.Mult(ref model.GetBoneMatrices()[i], ref array[i], out finalMatrix[i]);
		}
		// The key is recorded even when isLastParts forced the computation, and it is added only
		// once.
		if (!ResourceCache.KeyVisibility.ContainsKey(num)) {
			ResourceCache.KeyVisibility.Add(num, true);
		}
	}

	/// <summary>
	/// Needs the rotations at prevMotFrame - 1 and prevMotFrame, so prevMotFrame 0 returns null.
	/// currentMotFrame is used as a bone index: bones 0 through currentMotFrame are chained, and
	/// blendFinalMatrix holds the steps for that single bone.
	/// </summary>
	public static void ComputeSlerpFrames(MeshData model, Animation animation, int prevMotFrame, int currentMotFrame, int blendFrame, out Matrix4[] blendFinalMatrix) {
		if (prevMotFrame == 0) {
			blendFinalMatrix = null;
			return;
		}
		// There are blendFrame - 1 steps with weights (i + 1) / blendFrame, so the two key
		// rotations themselves are left out; blendFrame 4 gives 0.25, 0.5 and 0.75. blendFrame 1
		// gives empty arrays, and blendFrame 0 makes bound -1, so array creation throws
		// OverflowException.
		int bound = blendFrame - 1;
		Matrix4 rotation;

		Matrix4[][] blendJointMatrix = new Matrix4[currentMotFrame + 1][];
		for (int j = 0; j <= currentMotFrame; j++) {
			blendJointMatrix[j] = new Matrix4[bound];
		}

		blendFinalMatrix = new Matrix4[bound];
		float num = 1f / blendFrame;
		for (int i = 0; i < bound; i++) {
			Quaternion blendedRotation = Quaternion.Slerp(animation.BoneRotations[0, prevMotFrame - 1], animation.BoneRotations[0, prevMotFrame], (i + 1) * num);
			GeometryUtil.QuaternionToMatrix(ref blendedRotation, out rotation);
			Matrix4.Mult(ref rotation, ref model.Transforms[0], out blendJointMatrix[0][i]);
			// With currentMotFrame 0 the target bone is the root, so its final matrices are
			// written in this first loop.
			if (currentMotFrame == 0) {
				Matrix4.Mult(ref model.GetBoneMatrices()[0], ref blendJointMatrix[0][i], out blendFinalMatrix[i]);
			}
		}
		for (int j = 1; j <= currentMotFrame; j++) {
			Matrix4.Mult(ref model.Transforms[j], ref model.GetBoneMatrices()[animation.Bones[j].Parent.Index], out animation.Bones[j].BindMatrix);
			for (int i = 0; i < bound; i++) {
				Quaternion blendedRotation = Quaternion.Slerp(animation.BoneRotations[j, prevMotFrame - 1], animation.BoneRotations[j, prevMotFrame], (i + 1) * num);
				GeometryUtil.QuaternionToMatrix(ref blendedRotation, out rotation);
				Matrix4.Mult(ref rotation, ref animation.Bones[j].BindMatrix, out blendJointMatrix[j][i]);
				// Step i of each bone is chained to step i of its parent, which must have a lower
				// index so that it is already filled.
				Matrix4.Mult(ref blendJointMatrix[j][i], ref blendJointMatrix[animation.Bones[j].Parent.Index][i], out blendJointMatrix[j][i]);
				if (j == currentMotFrame) {
					Matrix4.Mult(ref model.GetBoneMatrices()[j], ref blendJointMatrix[j][i], out blendFinalMatrix[i]);
				}
			}
		}
	}

	/// <summary>
	/// Skins each vertex on the CPU while compiling one display list per submesh. Lighting is
	/// applied only when modelLight is nonzero and the submesh lacks NoLighting, and the
	/// argumentless Apply follows the draw. The loop variants wrap the submesh only when
	/// isCalledFromInLoopObjectPosition is set.
	/// </summary>
	public static void DrawCachedMeshLists(MeshData model, Animation animation, Matrix4[] finalMatrix, int currentMotionFrame, int modelLight, bool isCalledFromInLoopObjectPosition) {
		for (int i = 0; i < model.Submeshes.Length; i++) {
			// Example: GetSize() 50003, submesh 2, animation 1 and frame 7 give (3 << 27) + (2 <<
			// 24) + (1 << 9) + 7 = 436208135. The fields stay apart only while frame < 512,
			// animationId < 32768 and the submesh index < 8.
			long num = MakeCacheKey(model.GetSize(), i, animation.Id, currentMotionFrame);
			if (modelLight != 0 && (model.Submeshes[i].GetFlags() & MeshFlags.NoLighting) != MeshFlags.NoLighting) {
				GlAttributeGuard.Apply(modelLight);
			}
			if (isCalledFromInLoopObjectPosition) {
				GlAttributeGuard.ApplyLoop(model.Submeshes[i].GetFlags());
			}
			// On a hit the list is replayed, and RestoreTexture receives the PageIndex entry for
			// the last submesh's texture, whichever submesh this is.
			if (ResourceCache.KeyIndex.TryGetValue(num, out var value)) {
				GL.CallList(value);
				RenderState.RestoreTexture(ResourceCache.PageIndex[model.Submeshes[model.Submeshes.Length - 1].GetTextureId()]);
			} else {
				// CompileAndExecute draws the submesh now while recording it, so the first call
				// renders just as a cached one would. The key is stored only after EndList.
				value = GL.GenLists(1);
				GL.NewList(value, ListMode.CompileAndExecute);
				RenderState.BindTexture(model.Submeshes[i].GetTextureId(), i == 0, true, false);
				GlAttributeGuard.Apply(model.Submeshes[i].GetFlags());
				for (int j = 0; j < model.Submeshes[i].GetFaces().Length; j++) {
					int vertex0 = model.Submeshes[i].GetFaces()[j][0];
					int vertex1 = model.Submeshes[i].GetFaces()[j][1];
					int vertex2 = model.Submeshes[i].GetFaces()[j][2];
					GL.Begin(PrimitiveType.Triangles);
					GL.TexCoord2(model.TexCoords[model.Submeshes[i].GetFaces()[j][0]]);
					// Row3 holds the translation under OpenTK's convention. It is saved and
					// cleared so the normal is only rotated and scaled, then put back before the
					// position is transformed.
					Matrix4 matrix = BlendBoneMatrix(model, animation, finalMatrix, vertex0);
					Vector4 row = matrix.Row3;
					ClearTranslation(ref matrix);
					GL.Normal3(Vector3.Transform(model.Normals[vertex0], matrix));
					SetTranslation(ref matrix, ref row);
					GL.Vertex3(Vector3.Transform(model.Positions[vertex0], matrix));
					GL.TexCoord2(model.TexCoords[model.Submeshes[i].GetFaces()[j][1]]);
					matrix = BlendBoneMatrix(model, animation, finalMatrix, vertex1);
					row = matrix.Row3;
					ClearTranslation(ref matrix);
					GL.Normal3(Vector3.Transform(model.Normals[vertex1], matrix));
					SetTranslation(ref matrix, ref row);
					GL.Vertex3(Vector3.Transform(model.Positions[vertex1], matrix));
					GL.TexCoord2(model.TexCoords[model.Submeshes[i].GetFaces()[j][2]]);
					matrix = BlendBoneMatrix(model, animation, finalMatrix, vertex2);
					row = matrix.Row3;
					ClearTranslation(ref matrix);
					GL.Normal3(Vector3.Transform(model.Normals[vertex2], matrix));
					SetTranslation(ref matrix, ref row);
					GL.Vertex3(Vector3.Transform(model.Positions[vertex2], matrix));
					GL.End();
				}
				GlAttributeGuard.Revert(model.Submeshes[i].GetFlags());
				GL.EndList();
				ResourceCache.KeyIndex.Add(num, value);
			}
			if (isCalledFromInLoopObjectPosition) {
				GlAttributeGuard.RevertLoop(model.Submeshes[i].GetFlags());
			}
			if (modelLight != 0 && (model.Submeshes[i].GetFlags() & MeshFlags.NoLighting) != MeshFlags.NoLighting) {
				GlAttributeGuard.Apply();
			}
		}
	}

	/// <summary>
	/// Moves a whole part rigidly with one bone matrix instead of blending per vertex. Unlike
	/// DrawCachedMeshLists, lighting is applied to every submesh when modelLight is nonzero, with
	/// no NoLighting test and no loop flags.
	/// </summary>
	public static void DrawCachedSkinnedLists(ExtendedPiece modelParts, Animation animation, Matrix4[] finalMatrix, int currentMotionFrame, int modelLight) {
		MeshData mesh = modelParts.Mesh;
		for (int i = 0; i < mesh.Submeshes.Length; i++) {
			long num = MakeCacheKey(mesh.GetSize(), i, animation.Id, currentMotionFrame);
			if (modelLight != 0) {
				GlAttributeGuard.Apply(modelLight);
			}
			if (ResourceCache.KeyIndex.TryGetValue(num, out var value)) {
				GL.CallList(value);
				RenderState.RestoreTexture(ResourceCache.PageIndex[mesh.Submeshes[mesh.Submeshes.Length - 1].GetTextureId()]);
			} else {
				value = GL.GenLists(1);
				GL.NewList(value, ListMode.CompileAndExecute);
				RenderState.BindTexture(mesh.Submeshes[i].GetTextureId(), i == 0, true, false);
				GlAttributeGuard.Apply(mesh.Submeshes[i].GetFlags());
				// The bone is the finalMatrix entry at the index returned by GetVertexCount().
				// Positions go through Extra.GetTransform() and then this matrix, and normals go
				// through both with translation removed.
				Matrix4 subject = finalMatrix[modelParts.Extra.GetVertexCount()];
				Matrix4 extraRotation = modelParts.Extra.GetTransform();
				ClearTranslation(ref extraRotation);
				Matrix4 subjectRotation = subject;
				ClearTranslation(ref subjectRotation);
				for (int j = 0; j < mesh.Submeshes[i].GetFaces().Length; j++) {
					GL.Begin(PrimitiveType.Triangles);
					GL.TexCoord2(mesh.TexCoords[mesh.Submeshes[i].GetFaces()[j][0]]);
					GL.Normal3(Vector3.Transform(Vector3.Transform(mesh.Normals[mesh.Submeshes[i].GetFaces()[j][0]], extraRotation), subjectRotation));
					GL.Vertex3(Vector3.Transform(Vector3.Transform(mesh.Positions[mesh.Submeshes[i].GetFaces()[j][0]], modelParts.Extra.GetTransform()), subject));
					GL.TexCoord2(mesh.TexCoords[mesh.Submeshes[i].GetFaces()[j][1]]);
					GL.Normal3(Vector3.Transform(Vector3.Transform(mesh.Normals[mesh.Submeshes[i].GetFaces()[j][1]], extraRotation), subjectRotation));
					GL.Vertex3(Vector3.Transform(Vector3.Transform(mesh.Positions[mesh.Submeshes[i].GetFaces()[j][1]], modelParts.Extra.GetTransform()), subject));
					GL.TexCoord2(mesh.TexCoords[mesh.Submeshes[i].GetFaces()[j][2]]);
					GL.Normal3(Vector3.Transform(Vector3.Transform(mesh.Normals[mesh.Submeshes[i].GetFaces()[j][2]], extraRotation), subjectRotation));
					GL.Vertex3(Vector3.Transform(Vector3.Transform(mesh.Positions[mesh.Submeshes[i].GetFaces()[j][2]], modelParts.Extra.GetTransform()), subject));
					GL.End();
				}
				GlAttributeGuard.Revert(mesh.Submeshes[i].GetFlags());
				GL.EndList();
				ResourceCache.KeyIndex.Add(num, value);
			}
			if (modelLight != 0) {
				GlAttributeGuard.Apply();
			}
		}
	}

	/// <summary>
	/// Linear blend of two bones: weight w goes to the Indices bone and 1 - w to the BoneIndices
	/// bone. With w = 0.75 the vertex follows the first bone three quarters of the way, and w = 1
	/// uses the first bone alone.
	/// </summary>
	private static Matrix4 BlendBoneMatrix(MeshData model, Animation animation, Matrix4[] finalMatrix, int meshIndex) {
		return finalMatrix[model.Indices[meshIndex]] * model.BoneWeights[meshIndex] + finalMatrix[model.BoneIndices[meshIndex]] * (1f - model.BoneWeights[meshIndex]);
	}

	/// <summary>
	/// M41..M43 is the translation row, so clearing it leaves a matrix that affects directions
	/// only.
	/// </summary>
	private static void ClearTranslation(ref Matrix4 matrix) {
		matrix.M41 = 0f;
		matrix.M42 = 0f;
		matrix.M43 = 0f;
	}

	private static void SetTranslation(ref Matrix4 matrix, ref Vector4 translation) {
		matrix.M41 = translation.X;
		matrix.M42 = translation.Y;
		matrix.M43 = translation.Z;
	}

	/// <summary>
	/// Packs the parts key, animation and frame, with the frame in the low 9 bits and the animation
	/// from bit 9. Example: 3, 2, 5 give 50331648 + 1024 + 5 = 50332677. The frame must stay under
	/// 512 and the animation id under 32768 for the fields not to overlap.
	/// </summary>
	public static long MakeListKey(long partsCacheKey, int animationId, int frame) {
		return (partsCacheKey << 24) + (animationId << 9) + frame;
	}

	/// <summary>
	/// Same layout as MakeListKey, plus a 3-bit submesh index at bit 24 and the parts key less
	/// 50000 from bit 27.
	/// </summary>
	public static long MakeCacheKey(int partsCacheKey, int submeshIndex, int animationId, int frame) {
		return ((long)(partsCacheKey - 50000) << 27) + (submeshIndex << 24) + (animationId << 9) + frame;
	}
}
