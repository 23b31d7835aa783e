/*
 * Turns frame-set entries into actors. Each spawned entry becomes a CountdownActor or
 * ParticleEmitter, depending on its model kind, and plays its 3D sound if it has one. It then gets
 * a start transform and, when linked or targeted, an end point, and is appended to the caller's
 * list. Only entries with Height 0 whose SpawnFrame equals the current frame spawn directly.
 * LinkChildren passes entries whose Height equals a parent's Depth to that parent through Prepare,
 * and ApplyTransforms later reapplies bone matrices to normal-shaped actors.
 */
using System;
using System.Collections.Generic;
using OpenTK;

internal sealed class SceneBuilder
{
	public SceneBuilder()
	{
	}
	// Makes actors from the frame set's entries.
	public static void AddEntities(List<ActorBase> actors, FrameSet frameSet, MeshData mesh, Matrix4[] transforms, ref Vector3 origin, int frame, Vector3 source, Vector3 direction, Vector3 target, float targetHeight, int channel)
	{
		// StartBone and EndBone index both the mesh translations and transforms, so they must be
		// valid bone indices.
		for (int index = 0; index < frameSet.Frames.Length; index++)
		{
			WorldObject entity = frameSet.Frames[index];
			if (entity.SpawnFrame == frame && entity.Height == 0)
			{
				Vector3 spawnPoint;
				if (entity.PrimaryKind == WorldObject.PartKind.Targeted)
				{
					spawnPoint = target;
					spawnPoint.Y += targetHeight;
				}
				else
				{
					spawnPoint = source;
				}
				// 0xffff marks an entry with no sound.
				if (entity.SoundId != 0xffff)
				{
					AudioManager.PlaySound3D(entity.SoundId, spawnPoint, channel, -870);
				}
				ActorBase actor;
				if (entity.Model.Kind == ColorFormat.Secondary)
				{
					actor = new CountdownActor(entity, spawnPoint, direction, mesh.Translations[entity.StartBone], mesh.Translations[entity.EndBone]);
				}
				else
				{
					actor = new ParticleEmitter(entity, spawnPoint, direction, mesh.Translations[entity.StartBone], mesh.Translations[entity.EndBone]);
				}
				actor.SetStartTransform(transforms[actor.Owner.StartBone], origin);
				switch (actor.Owner.SecondaryKind)
				{
					case WorldObject.PartKind.Linked:
						actor.SetEndTransform(transforms[actor.Owner.EndBone], origin);
						break;
					// The end point is built from distances instead of a bone: Y is targetHeight
					// plus Direction.Y and Z is the distance plus Direction.Z, so a target 10 away
					// with Direction.Z 2 gives Z 12.
					case WorldObject.PartKind.Targeted:
						float distance = (target - spawnPoint).LengthFast;
						actor.EndWorld = new Vector3(0f, targetHeight + entity.Direction.Y, distance + entity.Direction.Z);
						break;
				}
				SceneBuilder.LinkChildren(frameSet, actor, target, targetHeight);
				actors.Add(actor);
			}
		}
	}

	/// <summary>
	/// Spawns every entry of the plan at plan.Target, with no frame or Height filter, no bones and
	/// no child linking.
	/// </summary>
	public static void AddChildren(List<ActorBase> actors, ActorBase.ActionPlan plan, Matrix4[] transforms, ref Vector3 origin, int channel)
	{
		for (int index = 0; index < plan.Targets.Count; index++)
		{
			WorldObject entity = plan.Targets[index];
			if (entity.SoundId != 0xffff)
			{
				AudioManager.PlaySound3D(entity.SoundId, plan.Target, channel, -870);
			}
			ActorBase actor;
			if (entity.Model.Kind == ColorFormat.Secondary)
			{
				actor = new CountdownActor(entity, plan.Target, Vector3.Zero, Vector3.Zero, Vector3.Zero);
			}
			else
			{
				actor = new ParticleEmitter(entity, plan.Target, Vector3.Zero, Vector3.Zero, Vector3.Zero);
			}
			actor.SetStartTransform(Matrix4.Identity, Vector3.Zero);
			actors.Add(actor);
		}
	}

	/// <summary>
	/// Same filter and actor choice as AddEntities, but every actor spawns at one position with an
	/// identity start transform and gets no end point.
	/// </summary>
	public static void AddByType(List<ActorBase> actors, FrameSet frameSet, int frame, Vector3 position, Vector3 target, float targetHeight, int channel)
	{
		for (int index = 0; index < frameSet.Frames.Length; index++)
		{
			WorldObject entity = frameSet.Frames[index];
			if (frame == entity.SpawnFrame && entity.Height == 0)
			{
				if (entity.SoundId != 0xffff)
				{
					AudioManager.PlaySound3D(entity.SoundId, position, channel, -870);
				}
				ActorBase actor;
				if (entity.Model.Kind == ColorFormat.Secondary)
				{
					actor = new CountdownActor(entity, position, Vector3.Zero, Vector3.Zero, Vector3.Zero);
				}
				else
				{
					actor = new ParticleEmitter(entity, position, Vector3.Zero, Vector3.Zero, Vector3.Zero);
				}
				actor.SetStartTransform(Matrix4.Identity, Vector3.Zero);
				SceneBuilder.LinkChildren(frameSet, actor, target, targetHeight);
				actors.Add(actor);
			}
		}
	}

	/// <summary>
	/// Chain actors are always prepared, with the entries whose Height equals their Depth, or with
	/// null when Depth is 0 or less. Other shapes are prepared only as top-level parents with
	/// positive Depth; otherwise Prepare is not called. Example: a chain with Depth 2 receives
	/// every entry of Height 2.
	/// </summary>
	private static void LinkChildren(FrameSet frameSet, ActorBase actor, Vector3 target, float targetHeight)
	{
		if (actor.Owner.Shape == WorldObject.PartShape.Chain)
		{
			if (actor.Owner.Depth > 0)
			{
				List<WorldObject> children = new List<WorldObject>();
				for (int index = 0; index < frameSet.Frames.Length; index++)
				{
					if (frameSet.Frames[index].Height == actor.Owner.Depth)
					{
						children.Add(frameSet.Frames[index]);
					}
				}
				actor.Prepare(target, targetHeight, children, true);
				return;
			}
			actor.Prepare(target, targetHeight, null, true);
			return;
		}
		else
		{
			if (actor.Owner.Depth > 0 && actor.Owner.Height == 0)
			{
				List<WorldObject> children = new List<WorldObject>();
				for (int index = 0; index < frameSet.Frames.Length; index++)
				{
					if (frameSet.Frames[index].Height == actor.Owner.Depth)
					{
						children.Add(frameSet.Frames[index]);
					}
				}
				actor.Prepare(target, targetHeight, children, false);
				return;
			}
		}
	}

	/// <summary>
	/// Only Normal-shaped actors follow the bones, and only Linked ones update their end transform.
	/// </summary>
	public static void ApplyTransforms(ActorBase actor, Matrix4[] transforms, Vector3 origin)
	{
		if (actor.Owner.Shape == WorldObject.PartShape.Normal)
		{
			actor.ApplyStartTransform(transforms[actor.Owner.StartBone], origin);
			if (actor.Owner.SecondaryKind == WorldObject.PartKind.Linked)
			{
				actor.ApplyEndTransform(transforms[actor.Owner.EndBone], origin);
			}
		}
	}
}
