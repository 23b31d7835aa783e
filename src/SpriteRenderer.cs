/*
 * Draws effect actors with immediate-mode OpenGL. RenderObject skips actors hidden by the host's
 * variant filter. It pushes a matrix placed at StartPosition and turned by EndPosition.Y degrees
 * about Y, and dispatches to RenderParticles or RenderCountdown before popping it. Particles are
 * quads whose color, alpha and size blend from top to bottom model values over their age, oriented
 * by one of four facing modes. Countdown actors are a jittered chain of tapered quads between two
 * points, with an optional crossing set.
 */
using System;
using OpenTK.Graphics.OpenGL;
using OpenTK;
using System.Drawing;

internal sealed class SpriteRenderer
{
	public SpriteRenderer()
	{
	}
	public static void RenderObject(ActorBase actor)
	{
		if (AppContext.GetInstance().GetHost().IsVariantFiltered() && AppContext.GetInstance().GetHost().GetSelectedVariant() != actor.Owner.Variant)
		{
			return;
		}
		GL.PushMatrix();
		GL.Translate(actor.StartPosition);
		GL.Rotate(actor.EndPosition.Y,0f,1f,0f);
		ParticleEmitter emitter = actor as ParticleEmitter;
		if (emitter != null)
		{
			RenderParticles(emitter);
		}
		else
		{
			RenderCountdown(actor as CountdownActor);
		}
		GL.PopMatrix();
	}

	private static void RenderParticles(ParticleEmitter emitter)
	{
		// Only segments already spawned are drawn, capped at the array length.
		int count = (emitter.spawnedCount < emitter.Segments.Length) ? emitter.spawnedCount : emitter.Segments.Length;
		// For blend modes 1, 2, 6, 8, 9, 10 and 19 in Values[13], this emitter's quads use
		// One/OneMinusSrcAlpha.
		float blendMode = emitter.Owner.Model.Values[13];
		if (1f.Equals(blendMode) || 9f.Equals(blendMode) || 10f.Equals(blendMode) || 19f.Equals(blendMode) || 2f.Equals(blendMode) || 8f.Equals(blendMode) || 6f.Equals(blendMode))
		{
			GL.BlendFunc(BlendingFactorSrc.One, BlendingFactorDest.OneMinusSrcAlpha);
		}
		for (int index = 0; index < count; index++)
		{
			if (emitter.Segments[index].Age <= emitter.Owner.Model.Phase)
			{
				// fade runs from 1 at Age 0 to 0 at Age == Phase. Phase 20, Age 5 gives 0.75, so
				// color is 75% TintTop, 25% TintBottom and size is 0.75·Values[6] +
				// 0.25·Values[12]. Testing Age < Phase first keeps Phase 0 from dividing by zero.
				float fade = (emitter.Segments[index].Age < emitter.Owner.Model.Phase) ? (1f - (float)emitter.Segments[index].Age / emitter.Owner.Model.Phase) : 0f;
				float red = emitter.Owner.Model.TintTop.R * fade + emitter.Owner.Model.TintBottom.R * (1f - fade);
				float green = emitter.Owner.Model.TintTop.G * fade + emitter.Owner.Model.TintBottom.G * (1f - fade);
				float blue = emitter.Owner.Model.TintTop.B * fade + emitter.Owner.Model.TintBottom.B * (1f - fade);
				float alpha = emitter.Owner.Model.TintTop.A * fade + emitter.Owner.Model.TintBottom.A * (1f - fade);
				float size = emitter.Owner.Model.Values[6] * fade + emitter.Owner.Model.Values[12] * (1f - fade);
				GL.PushMatrix();
				float scaleAngle = 0f;
				// A nonzero Scale turns the segment by Scale + 90 degrees; the camera-facing modes
				// subtract scaleAngle again.
				if (emitter.Owner.Scale != 0f)
				{
					scaleAngle = emitter.Owner.Scale + 90f;
					GL.Rotate(scaleAngle, Vector3d.UnitY);
				}
				GL.Translate(emitter.Segments[index].Location);
				bool flip = false;
				RectangleF region;
				// Indices[3] picks orientation. 1 billboards, then spins along the projected
				// velocity. 2 lays the quad flat, headed along the horizontal velocity. 3 aligns
				// it with the full velocity. Other values only billboard.
				int facing = emitter.Owner.Model.Indices[3];
				switch (facing)
				{
					case 1: //カメラに向く
						GL.Rotate(-AppContext.GetInstance().GetHost().Camera.GetDegrees() - emitter.EndPosition.Y - scaleAngle, Vector3d.UnitY);
						GL.Rotate(-AppContext.GetInstance().GetHost().Camera.Turns - 45, Vector3d.UnitX);
						float screenAngle;
						if (emitter.Segments[index].Velocity != Vector3.Zero)
						{
							// Velocity and offset are rotated about Y by EndPosition.Y, truncated
							// to an int, so the start and end points can be projected to the
							// screen.
							int rotation = (int)emitter.EndPosition.Y;
							Vector3 rotatedVelocity = new Vector3(emitter.Segments[index].Velocity.X * Display.Trig.Cos(rotation) + emitter.Segments[index].Velocity.Z * Display.Trig.Sin(rotation), emitter.Segments[index].Velocity.Y, emitter.Segments[index].Velocity.X * -Display.Trig.Sin(rotation) + emitter.Segments[index].Velocity.Z * Display.Trig.Cos(rotation));
							Vector3 rotatedOffset = new Vector3(emitter.Segments[index].Location.X * Display.Trig.Cos(rotation) + emitter.Segments[index].Location.Z * Display.Trig.Sin(rotation), emitter.Segments[index].Location.Y, emitter.Segments[index].Location.X * -Display.Trig.Sin(rotation) + emitter.Segments[index].Location.Z * Display.Trig.Cos(rotation));
							Vector3 startPoint = emitter.StartPosition + rotatedOffset;
							Vector3 endPoint = startPoint + rotatedVelocity;
							double[] startScreen;
							AppContext.Map.Project(ref startPoint, out startScreen);
							double[] endScreen;
							AppContext.Map.Project(ref endPoint, out endScreen);
							Vector3 screenDirection = new Vector3((float)(endScreen[0] - startScreen[0]), (float)(endScreen[1] - startScreen[1]), 0f);
							Vector3 screenUp = Vector3.UnitY;
							// The angle from screen up is made a full turn by the sign of the
							// cross product's Z: direction (1, 0) gives acos 0 = 90 degrees, the
							// cross has Z −1, so the quad turns 270.
							Vector3.Dot(ref screenDirection, ref screenUp, out screenAngle);
							screenAngle = (float)Math.Acos(screenAngle / screenDirection.Length) * 57.29578f;
							Vector3 normal;
							Vector3.Cross(ref screenUp, ref screenDirection, out normal);
							float normalSign;
							Vector3 screenForward = Vector3.UnitZ;
							Vector3.Dot(ref normal, ref screenForward, out normalSign);
							if (normalSign < 0f)
							{
								screenAngle = 360f - screenAngle;
							}
							GL.Rotate(screenAngle, Vector3d.UnitZ);
						}
						break;
					case 2: //縦。
						float yaw;
						// A velocity with no horizontal part has no heading and falls back to yaw 0.
						if (emitter.Segments[index].Velocity.X == 0f && emitter.Segments[index].Velocity.Z == 0f)
						{
							yaw = 0f;
						}
						else
						{
							Vector3 flatVelocity = emitter.Segments[index].Velocity;
							flatVelocity.Y = 0f;
							// Heading from +Z to the horizontal velocity: (1, 0, 0) gives 90
							// degrees, and the cross with +Z points up, so it stays 90.
							yaw = Vector3.Dot(Vector3.UnitZ, flatVelocity);
							yaw = (float)Math.Acos(yaw / flatVelocity.Length) * 57.29578f;
							if (Vector3.Dot(Vector3.Cross(Vector3.UnitZ, flatVelocity), Vector3.UnitY) < 0f)
							{
								yaw = 360f - yaw;
							}
						}
						GL.Rotate(yaw, Vector3d.UnitY);
						// Turns the quad from the XY plane into the horizontal XZ plane.
						GL.Rotate(90.0, Vector3d.UnitX);
						break;
					case 3: //3Dベクトルと一致。
						// pitch is the angle between the velocity and its horizontal projection,
						// signed against the side axis; heading skips dividing by a length because
						// horizontal was normalized.
						Vector3 horizontal = emitter.Segments[index].Velocity;
						horizontal.Y = 0f;
						horizontal.NormalizeFast();
						float pitch;
						Vector3.Dot(ref emitter.Segments[index].Velocity, ref horizontal, out pitch);
						pitch = (float)Math.Acos(pitch / emitter.Segments[index].Velocity.Length) * 57.29578f;
						Vector3 sideAxis = new Vector3(horizontal.Z, 0f, -horizontal.X);
						Vector3 crossAxis;
						Vector3.Cross(ref emitter.Segments[index].Velocity, ref horizontal, out crossAxis);
						float crossSign;
						Vector3.Dot(ref crossAxis, ref sideAxis, out crossSign);
						if (crossSign < 0f)
						{
							pitch = 360f - pitch;
						}
						Vector3 forwardAxis = Vector3.UnitZ;
						float heading;
						Vector3.Dot(ref forwardAxis, ref horizontal, out heading);
						heading = (float)Math.Acos(heading) * 57.29578f;
						Vector3 upAxis = Vector3.UnitY;
						Vector3.Cross(ref forwardAxis, ref horizontal, out crossAxis);
						Vector3.Dot(ref crossAxis, ref upAxis, out crossSign);
						if (crossSign < 0f)
						{
							heading = 360f - heading;
						}
						GL.Rotate(heading, Vector3d.UnitY);
						GL.Rotate(-pitch, Vector3d.UnitX);
						break;
					default:    //Billboard そのままカメラに向く。
						GL.Rotate(-AppContext.GetInstance().GetHost().Camera.GetDegrees() - emitter.EndPosition.Y - scaleAngle, Vector3d.UnitY);
						GL.Rotate(-AppContext.GetInstance().GetHost().Camera.Turns - 45, Vector3d.UnitX);
						break;
				}

				// For the same modes, the interpolated tint alpha replaces fade as the quad's
				// alpha.
				blendMode = emitter.Owner.Model.Values[13];
				if (1f.Equals(blendMode) || 9f.Equals(blendMode) || 10f.Equals(blendMode) || 19f.Equals(blendMode) || 2f.Equals(blendMode) || 8f.Equals(blendMode) || 6f.Equals(blendMode))
				{
					fade = alpha;
				}
				// Frame is truncated to pick the texture region; it has to stay within
				// TextureRegions.
				region = emitter.Owner.Model.Regions[(int)emitter.Segments[index].Frame];
				RenderState.BindTexture(emitter.Owner.Model.Layer, false, true, false);
				// A quad of side 2·size centered on the segment; V is flipped as 1 − y.
				GL.Begin(PrimitiveType.Quads);
				GL.Color4(blue, green, red, fade);
				GL.TexCoord2(flip ? region.Right : region.X, 1f - region.Bottom);
				GL.Vertex3(-size, -size, 0f);
				GL.TexCoord2(flip ? region.X : region.Right, 1f - region.Bottom);
				GL.Vertex3(size, -size, 0f);
				GL.TexCoord2(flip ? region.X : region.Right, 1f - region.Y);
				GL.Vertex3(size, size, 0f);
				GL.TexCoord2(flip ? region.Right : region.X, 1f - region.Y);
				GL.Vertex3(-size, size, 0f);
				GL.End();
				GL.PopMatrix();
			}
		}
		// Sets SrcAlpha/One after the loop for the same modes, so One/OneMinusSrcAlpha covers only
		// this emitter.
		blendMode = emitter.Owner.Model.Values[13];
		if (1f.Equals(blendMode) || 10f.Equals(blendMode) || 19f.Equals(blendMode) || 8f.Equals(blendMode) || 2f.Equals(blendMode) || 6f.Equals(blendMode) || 9f.Equals(blendMode))
		{
			GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.One);
		}
	}
	/// <summary>
	/// Builds segmentCount + 1 points along the span and offsets each inner point by
	/// GeometryUtil.SphericalToVector of two random angles, times Values[8]/2. Span (8, 0, 0) with
	/// 4 segments gives step (2, 0, 0) and base points 0, 2, 4, 6, 8, of which the three inner ones
	/// move. RandomSource is drawn on every call, so the shape changes each time.
	/// </summary>
	private static void RenderCountdown(CountdownActor actor)
	{
		Vector3 span;
		int segmentCount = (int)actor.Owner.Model.Values[12];
		switch (actor.Owner.SecondaryKind)
		{
			case WorldObject.PartKind.Linked:
			case WorldObject.PartKind.Targeted:
				span = actor.EndWorld - actor.StartWorld;
				break;
			default:
				span = actor.Owner.Direction - actor.Owner.Position;
				break;
		}
		Vector3 step = span / (float)segmentCount;
		int pointCount;
		switch (actor.Owner.SecondaryKind)
		{
			case WorldObject.PartKind.Linked:
			case WorldObject.PartKind.Targeted:
				pointCount = segmentCount + 1;
				break;
			default:
				pointCount = segmentCount + 1;
				break;
		}
		Vector3[] points = new Vector3[pointCount];
		switch (actor.Owner.SecondaryKind)
		{
			case WorldObject.PartKind.Linked:
			case WorldObject.PartKind.Targeted:
				points[0] = actor.StartWorld;
				for (int point = 1; point < pointCount; point++)
				{
					points[point] = step * (float)point + actor.StartWorld;
					// The first and last points are never jittered, so the chain keeps its exact
					// ends.
					if (segmentCount != point)
					{
						int theta = AppContext.GetInstance().GetHost().RandomSource.Next(360);
						int phi = AppContext.GetInstance().GetHost().RandomSource.Next(360);
						points[point] += GeometryUtil.SphericalToVector(theta, phi) * actor.Owner.Model.Values[8] / 2f;
					}
				}
				break;
			default:
				points[0] = actor.Owner.Position;
				for (int point = 1; point < pointCount; point++)
				{
					points[point] = step * (float)point + actor.Owner.Position;
					if (segmentCount != point)
					{
						int theta = AppContext.GetInstance().GetHost().RandomSource.Next(360);
						int phi = AppContext.GetInstance().GetHost().RandomSource.Next(360);
						points[point] += GeometryUtil.SphericalToVector(theta, phi) * actor.Owner.Model.Values[8] / 2f;
					}
				}
				break;
		}
		RenderState.BindTexture(actor.Owner.Model.Layer, false, true, false);
		// Segment i starts at TintTop + i·step and ends at TintTop + (i+1)·step, reaching
		// TintBottom at the last point.
		float redStep = (actor.Owner.Model.TintBottom.R - actor.Owner.Model.TintTop.R) / segmentCount;
		float greenStep = (actor.Owner.Model.TintBottom.G - actor.Owner.Model.TintTop.G) / segmentCount;
		float blueStep = (actor.Owner.Model.TintBottom.B - actor.Owner.Model.TintTop.B) / segmentCount;
		float segmentRatio = 1f / segmentCount;
		Vector3 startWidth = Vector3.Zero;
		Vector3 endWidth = Vector3.Zero;
		Vector3 startHeight = Vector3.Zero;
		Vector3 endHeight = Vector3.Zero;
		for (int segment = 0; segment < segmentCount; segment++)
		{
			Vector3 direction = points[segment + 1] - points[segment];
			Vector3 flatDirection = new Vector3(direction.X, 0f, direction.Z);
			// A horizontal segment would make direction × flatDirection zero, so Y is set to 1;
			// the cross then is (z, 0, −x), a horizontal axis perpendicular to the segment.
			bool raised = false;
			if (direction.Y == 0f)
			{
				direction.Y = 1f;
				raised = true;
			}
			Vector3 widthAxis;
			Vector3.Cross(ref direction, ref flatDirection, out widthAxis);
			widthAxis.NormalizeFast();
			// Half-width tapers from Values[6] to Values[7]: at point k of n it is Values[6]·(1 −
			// k/n) + Values[7]·k/n, so 2 and 0 over 4 segments give 1.5 at point 1. Carrying
			// endWidth into startWidth makes neighbouring quads share an edge.
			if (segment == 0)
			{
				startWidth = widthAxis * (actor.Owner.Model.Values[6] * (1f - segmentRatio * segment) + actor.Owner.Model.Values[7] * segmentRatio * segment);
			}
			endWidth = widthAxis * (actor.Owner.Model.Values[6] * (1f - segmentRatio * (segment + 1)) + actor.Owner.Model.Values[7] * segmentRatio * (segment + 1));
			// Picks one of the first five regions at random, so Regions needs at least five
			// entries.
			int frame = AppContext.GetInstance().GetHost().RandomSource.Next(5);
			RectangleF region = actor.Owner.Model.Regions[frame];
			GL.Begin(PrimitiveType.Quads);
			GL.Color3(actor.Owner.Model.TintTop.B + blueStep * segment, actor.Owner.Model.TintTop.G + greenStep * segment, actor.Owner.Model.TintTop.R + redStep * segment);
			GL.TexCoord2(region.X, 1f - region.Y);
			GL.Vertex3(points[segment].X - startWidth.X, points[segment].Y, points[segment].Z - startWidth.Z);
			GL.TexCoord2(region.Right, 1f - region.Y);
			GL.Vertex3(points[segment].X + startWidth.X, points[segment].Y, points[segment].Z + startWidth.Z);
			GL.Color3(actor.Owner.Model.TintTop.B + blueStep * (segment + 1), actor.Owner.Model.TintTop.G + greenStep * (segment + 1), actor.Owner.Model.TintTop.R + redStep * (segment + 1));
			GL.TexCoord2(region.Right, 1f - region.Bottom);
			GL.Vertex3(points[segment + 1].X + endWidth.X, points[segment + 1].Y, points[segment + 1].Z + endWidth.Z);
			GL.TexCoord2(region.X, 1f - region.Bottom);
			GL.Vertex3(points[segment + 1].X - endWidth.X, points[segment + 1].Y, points[segment + 1].Z - endWidth.Z);
			GL.End();
			startWidth = endWidth;
			// Indices[0] == 1 adds a crossing quad along an axis perpendicular to the segment and
			// the width axis, with Y restored first. Its vertical offset uses the untapered
			// Values[6].
			if (actor.Owner.Model.Indices[0] == 1)
			{
				if (raised)
				{
					direction.Y = 0f;
				}
				Vector3 heightAxis;
				Vector3.Cross(ref direction, ref widthAxis, out heightAxis);
				heightAxis.NormalizeFast();
				if (segment == 0)
				{
					startHeight = heightAxis * (actor.Owner.Model.Values[6] * (1f - segmentRatio * segment) + actor.Owner.Model.Values[7] * segmentRatio * segment);
				}
				endHeight = heightAxis * (actor.Owner.Model.Values[6] * (1f - segmentRatio * (segment + 1)) + actor.Owner.Model.Values[7] * segmentRatio * (segment + 1));
				GL.Begin(PrimitiveType.Quads);
				GL.Color3(actor.Owner.Model.TintTop.B + blueStep * segment, actor.Owner.Model.TintTop.G + greenStep * segment, actor.Owner.Model.TintTop.R + redStep * segment);
				GL.TexCoord2(region.X, 1f - region.Y);
				GL.Vertex3(points[segment].X - startHeight.X, points[segment].Y + heightAxis.Y * actor.Owner.Model.Values[6], points[segment].Z - startHeight.Z);
				GL.TexCoord2(region.Right, 1f - region.Y);
				GL.Vertex3(points[segment].X + startHeight.X, points[segment].Y - heightAxis.Y * actor.Owner.Model.Values[6], points[segment].Z + startHeight.Z);
				GL.Color3(actor.Owner.Model.TintTop.B + blueStep * (segment + 1), actor.Owner.Model.TintTop.G + greenStep * (segment + 1), actor.Owner.Model.TintTop.R + redStep * (segment + 1));
				GL.TexCoord2(region.Right, 1f - region.Bottom);
				GL.Vertex3(points[segment + 1].X + endHeight.X, points[segment + 1].Y - heightAxis.Y * actor.Owner.Model.Values[6], points[segment + 1].Z + endHeight.Z);
				GL.TexCoord2(region.X, 1f - region.Bottom);
				GL.Vertex3(points[segment + 1].X - endHeight.X, points[segment + 1].Y + heightAxis.Y * actor.Owner.Model.Values[6], points[segment + 1].Z - endHeight.Z);
				GL.End();
				startHeight = endHeight;
			}
		}
	}
}
