/*
 * Runs a particle effect over a fixed pool sized by the owner's model, alongside two loaders that
 * turn XOR-masked resource files into lookup tables. OnTick advances Progress, moves spawned
 * particles and counts fade ticks once the step count is reached. EmitPending spawns particles
 * from nextIndex toward the pool end and can restart a looping effect, while SpawnParticle sets
 * each particle's start point and velocity from the owner's shape, kind and model offset. Both
 * loaders strip a repeating 8-byte XOR mask; the item loader then parses binary records and the
 * species loader whitespace-separated text lines.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using OpenTK;

internal sealed class ParticleEmitter : ActorBase
{
	public ParticleEmitter(WorldObject owner, Vector3 startPosition, Vector3 endPosition, Vector3 startOffset, Vector3 endOffset) : base(owner, startPosition, endPosition, startOffset, endOffset)
	{
		// The base constructor has already run, so Initialize can size the pool from Owner.Model.
		Initialize();
	}

	/// <summary>
	/// Emits a number of particles each call equal to the integer part of Values[7]. The fractional
	/// part gives a chance of one extra, compared against RandomSource.Next(11). Example: 2.3 emits 2, or 3
	/// when 3 &gt; Next(11).
	/// </summary>
	public void EmitPending()
	{
		if (AppContext.GetInstance().GetHost().IsVariantFiltered() && AppContext.GetInstance().GetHost().GetSelectedVariant() != Owner.Variant)
		{
			return;
		}
		// Emission happens only while Progress is below the step count; after that, MoveParticles
		// counts fade ticks instead.
		if (this.Progress < base.GetStepCount())
		{
			if (this.Segments.Length > this.nextIndex)
			{
				int emitEnd = (int)Owner.Model.Values[7] + this.nextIndex;
				if ((int)((Owner.Model.Values[7] - (int)Owner.Model.Values[7]) * 10f) > AppContext.GetInstance().GetHost().RandomSource.Next(11))
				{
					emitEnd++;
				}
				if (emitEnd - this.nextIndex != 0)
				{
					// A batch running past the pool end is clipped: with 10 slots, nextIndex 8 and
					// emitEnd 11, slots 8 and 9 spawn and nextIndex becomes 10.
					if (emitEnd <= this.Segments.Length)
					{
						for (int i = this.nextIndex; i < emitEnd; i++)
						{
							this.SpawnParticle(i);
						}
						this.nextIndex = emitEnd;
						return;
					}
					for (int j = this.nextIndex; j < this.Segments.Length; j++)
					{
						this.SpawnParticle(j);
					}
					this.nextIndex = this.Segments.Length;
					return;
				}
			}
			else if (this.Segments.Length == this.nextIndex && Owner.Model.IsLooping && this.Segments[0].Age >= Owner.Model.Phase)
			{
				// A looping effect restarts once the first particle is at least Model.Phase ticks
				// old; the recursive call then takes the spawning branch, because nextIndex is 0
				// and below the pool size.
				this.tickCount = 0;
				this.nextIndex = 0;
				this.EmitPending();
			}
		}
	}

	/// <summary>
	/// Resets one slot to a fresh particle: age 0, a random frame from 0 to 2, then a start
	/// location and a velocity. spawnedCount keeps growing across loops, which is why MoveParticles
	/// caps it at the pool size.
	/// </summary>
	private void SpawnParticle(int index)
	{
		this.spawnedCount++;
		this.Segments[index].Age = 0;
		this.Segments[index].Frame = AppContext.GetInstance().GetHost().RandomSource.Next(3);
		Vector3 vector = Vector3.Zero;
		if (Owner.Model.Speed != 0f)
		{
			// Random divisors run from -5 to 5 with 0 replaced by 1, so jitter never divides by
			// zero and 1 is twice as likely as any other value; with Speed 10 and a divisor of -2,
			// an axis gets 10 / -2 / 2 = -2.5.
			int divisorX = AppContext.GetInstance().GetHost().RandomSource.Next(11) - 5;
			if (divisorX == 0)
			{
				divisorX = 1;
			}
			int divisorY = AppContext.GetInstance().GetHost().RandomSource.Next(11) - 5;
			if (divisorY == 0)
			{
				divisorY = 1;
			}
			int divisorZ = AppContext.GetInstance().GetHost().RandomSource.Next(11) - 5;
			if (divisorZ == 0)
			{
				divisorZ = 1;
			}
			vector.X += Owner.Model.Speed / divisorX / 2f;
			vector.Y += Owner.Model.Speed / divisorY / 2f;
			vector.Z += Owner.Model.Speed / divisorZ / 2f;
		}
		if (Owner.Shape == WorldObject.PartShape.DISPERSE)
		{
			// DISPERSE particles start at the point the plan has reached for the current Progress
			// and drift at one hundredth of the plan velocity.
			this.Segments[index].Location = this.StartWorld + vector + base.GetPlan().Velocity * (float)this.Progress;
			this.Segments[index].Velocity = base.GetPlan().Velocity / 100f;
		}
		else
		{
			// A PrimaryKind not listed leaves Location as the slot held it from its previous use.
			switch (Owner.PrimaryKind)
			{
			case WorldObject.PartKind.START:
				this.Segments[index].Location = this.StartWorld + vector;
				if (Owner.Shape == WorldObject.PartShape.LINE)
				{
					this.Segments[index].Location = this.StartWorld + vector;
				}
				else
				{
					this.Segments[index].Location = this.StartWorld + vector;
				}
				break;
			case WorldObject.PartKind.TARGET_POINT:
				this.Segments[index].Location = Owner.Position + vector;
				break;
			case WorldObject.PartKind.MIDDLE_POINT:
				this.Segments[index].Location = Owner.Position + vector;
				break;
			}
			if (Owner.Model.Indices[4] == 2)
			{
				int divisorX = AppContext.GetInstance().GetHost().RandomSource.Next(11) - 5;
				if (divisorX == 0)
				{
					divisorX = 1;
				}
				int divisorZ = AppContext.GetInstance().GetHost().RandomSource.Next(11) - 5;
				if (divisorZ == 0)
				{
					divisorZ = 1;
				}
				// Offsets under 180 are halved and larger ones reduced by 180, so X 90 gives 45
				// and X 200 gives 20. The result goes to Trig.Sin, is scaled by Offset.Y over a
				// random divisor, and the whole velocity is then halved.
				int spreadX = (Owner.Model.Offset.X < 180f) ? ((int)Owner.Model.Offset.X / 2) : ((int)Owner.Model.Offset.X - 180);
				int spreadZ = (Owner.Model.Offset.Z < 180f) ? ((int)Owner.Model.Offset.Z / 2) : ((int)Owner.Model.Offset.Z - 180);
				float velocityX = Owner.Model.Offset.Y * Display.Trig.Sin(spreadX) / divisorX;
				float velocityZ = Owner.Model.Offset.Y * Display.Trig.Sin(spreadZ) / divisorZ;
				this.Segments[index].Velocity = new Vector3(velocityX, Owner.Model.Offset.Y, velocityZ) / 2f;
			}
			else if (Owner.Model.Indices[4] == 3)
			{
				int divisorX = AppContext.GetInstance().GetHost().RandomSource.Next(11) - 5;
				if (divisorX == 0)
				{
					divisorX = 1;
				}
				int divisorY = AppContext.GetInstance().GetHost().RandomSource.Next(11) - 5;
				if (divisorY == 0)
				{
					divisorY = 1;
				}
				int divisorZ = AppContext.GetInstance().GetHost().RandomSource.Next(11) - 5;
				if (divisorZ == 0)
				{
					divisorZ = 1;
				}
				float velocityX = Owner.Model.Offset.X / divisorX;
				float velocityY = Owner.Model.Offset.Y / divisorY;
				float velocityZ = Owner.Model.Offset.Z / divisorZ;
				this.Segments[index].Velocity = new Vector3(velocityX, velocityY, velocityZ);
			}
			else
			{
				this.Segments[index].Velocity = Owner.Model.Offset;
			}
			// A velocity is a direction, so the start transform is applied with its translation
			// cleared; mode 2 velocities are not rotated.
			if (Owner.PrimaryKind == WorldObject.PartKind.START && Owner.Model.Indices[4] != 2)
			{
				this.Segments[index].Velocity = Vector3.Transform(this.Segments[index].Velocity, base.GetStartState().GetTransform().ClearTranslation());
			}
		}
		// RenderVelocity starts equal to Velocity; MoveParticles overwrites its Y only in reversed
		// mode.
		this.Segments[index].RenderVelocity = this.Segments[index].Velocity;
	}

	public override void Initialize()
	{
		base.Initialize();
		this.Segments = new EffectParticle[Owner.Model.Category];
		for (int i = 0; i < Owner.Model.Category; i++)
		{
			this.Segments[i] = new EffectParticle();
		}
	}

	/// <summary>
	/// Ends the effect once fadeTicks reaches Model.Phase. Example: with step count 20 and Phase 5,
	/// and the Depth branch not intervening, Progress 20 to 24 raise fadeTicks to 5 and the effect
	/// finishes at Progress 25. A Phase of 0 ends on the first tick.
	/// </summary>
	public override void OnTick()
	{
		this.Progress++;
		this.tickCount++;
		if (this.fadeTicks == Owner.Model.Phase)
		{
			base.SetDone(true);
			this.OnFinished();
			return;
		}
		// When a plan's Steps equals Progress and Depth is positive, the emitter is marked active
		// and particles do not move this tick; a null plan skips this check.
		int? endStep = base.GetPlan()?.Steps;
		if (endStep.GetValueOrDefault() == this.Progress && endStep.HasValue && Owner.Depth > 0)
		{
			this.IsActive = true;
			return;
		}
		this.MoveParticles();
	}

	/// <summary>
	/// Moves only slots already spawned, which works because spawning always fills the pool from
	/// slot 0 upward. One random spread vector is drawn per tick and shared by every particle.
	/// </summary>
	private void MoveParticles()
	{
		int activeCount = (this.spawnedCount < this.Segments.Length) ? this.spawnedCount : this.Segments.Length;
		Vector3 spread = new Vector3(AppContext.GetInstance().GetHost().RandomSpread(), AppContext.GetInstance().GetHost().RandomSpread(), AppContext.GetInstance().GetHost().RandomSpread());
		for (int i = 0; i < activeCount; i++)
		{
			if (Owner.Model.IsReversed)
			{
				int age = this.Segments[i].Age;
				this.Segments[i].Location += this.Segments[i].Velocity * spread;
				// Adding gravity times (2 × age + 1) each tick sums to gravity times age squared:
				// after ages 0, 1 and 2 the Y offset is 1 + 3 + 5 = 9 times gravity.
				// RenderVelocity.Y gets the matching rate, 2 × gravity × age, plus the scaled base
				// velocity.
				this.Segments[i].Location.Y += AppContext.GetInstance().GetHost().Gravity() * (age + age + 1);
				this.Segments[i].RenderVelocity.Y = 2f * AppContext.GetInstance().GetHost().Gravity() * age + this.Segments[i].Velocity.Y * spread.Y;
			}
			else
			{
				this.Segments[i].Location += this.Segments[i].Velocity;
			}
			this.Segments[i].Age++;
		}
		if (this.Progress >= base.GetStepCount())
		{
			this.fadeTicks++;
		}
	}

	private void OnFinished()
	{
	}

	private int fadeTicks;

	public int spawnedCount;

	/// <summary>
	/// Next pool slot to spawn; it is reset to 0 when a looping effect restarts.
	/// </summary>
	private int nextIndex;

	private int tickCount;
}

internal sealed class ItemTableLoader : XorKeyBase
{
	public ItemTableLoader()
	{
	}

	/// <summary>
	/// The file must be at least eight bytes long, because bytes 4, 6 and 7 are overwritten before
	/// the whole buffer is XORed with the key byte chosen by idx &amp; 7. Records start at offset
	/// 4, and parsing stops without error when a record would run past the end.
	/// </summary>
	public static Dictionary<int, TextureRegion> LoadItemTable()
	{
		string tablePath;
		if (!ResourcePathResolver.TryResolvePath(StringDecoder.LookupString(-1118843841), out tablePath))
		{
			Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118843893), string.Format(StringDecoder.LookupString(-1118843466), StringDecoder.LookupString(-1118843841)), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118843876), 37);
			throw new FileNotFoundException();
		}
		byte[] data = File.ReadAllBytes(tablePath);

		string encodingName = StringDecoder.LookupString(-1118843722);
		string language = AppContext.GetInstance().GetState().Language;
		// A language matching none of the three keeps the default encoding name.
		if (language == StringDecoder.LookupString(-1118845052))
		{
			encodingName = StringDecoder.LookupString(-1118843722);
		}
		else if (language == StringDecoder.LookupString(-1118842518))
		{
			encodingName = StringDecoder.LookupString(-1118843770);
		}
		else if (language == StringDecoder.LookupString(-1118845045))
		{
			encodingName = StringDecoder.LookupString(-1118843764);
		}

		Dictionary<int, TextureRegion> table = new Dictionary<int, TextureRegion>();
		data[4] = 226;
		data[6] = 121;
		data[7] = 189;
		for (int idx = 0; idx < data.Length; idx++)
		{
			data[idx] = (byte)(data[idx] ^ XorKey[idx & 7]);
		}

		int pos = 4;
		while (pos < data.Length)
		{
			if (pos + 4 >= data.Length)
			{
				break;
			}
			int category = data[pos + 1];
			// The id is the first two bytes read little-endian, and category is its high byte:
			// bytes 0x10 and 0x1F give id 7952 and category 31.
			int id = data[pos] + (data[pos + 1] << 8);
			string name = null;
			int value1 = 0;
			int value2 = 0;
			int value3 = 0;
			int value4 = 0;
			int value5 = 0;
			pos += 4;
			int nameStart = pos;
			// Each name byte is unmasked again with 116 and tested after unmasking, so the loop
			// stops just past the zero terminator, which nameLength leaves out.
			do
			{
				data[pos] ^= 116;
				pos++;
			}
			while (data[pos - 1] != 0 && pos < data.Length);
			int nameLength = pos - nameStart - 1;
			name = Encoding.GetEncoding(encodingName).GetString(data, nameStart, nameLength);

			// Categories 30 to 34 carry 20 trailing bytes and all others 12; an incomplete tail
			// ends parsing.
			int tailLength = category >= 30 && category < 35 ? 20 : 12;
			if (pos + tailLength > data.Length)
			{
				break;
			}

			// C# evaluates arguments left to right, so the four pos++ reads consume the next four
			// bytes in order.
			Size cellSize = new Size(data[pos++] + (data[pos++] >> 8), data[pos++] + (data[pos++] >> 8));
			int sheetId = 60100 + data[pos++] + (data[pos++] << 8);
			if (id == 25600)
			{
				sheetId = 60100;
			}
			// Row mixes two bytes with the cell height: a first byte of 3, height 2 and a second
			// byte of 1 give 3 + (7 - (1 + 1)) * 8 = 43.
			int row = data[pos++] + (7 - (cellSize.Height - 1 + data[pos++])) * 8;
			SpriteSheetInfo sheet = new SpriteSheetInfo(sheetId, row, cellSize);
			value1 = data[pos++] + (data[pos++] << 8);
			pos += 2;
			// Categories 30 to 33 read four more 16-bit values, stored in the order value2,
			// value4, value3, value5; category 34 skips the same eight bytes.
			if (category >= 30 && category <= 33)
			{
				value2 = data[pos++] + (data[pos++] << 8);
				value4 = data[pos++] + (data[pos++] << 8);
				value3 = data[pos++] + (data[pos++] << 8);
				value5 = data[pos++] + (data[pos++] << 8);
			}
			else if (category == 34)
			{
				pos += 8;
			}
			try
			{
				TextureRegion region = new TextureRegion(id, name, sheet, value1, value2, value3, value4, value5);
				table.Add(id, region);
			}
			catch (Exception exception)
			{
				Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118843745), string.Format(StringDecoder.LookupString(-1118843040), StringDecoder.LookupString(-1118843841), id.ToString(StringDecoder.LookupString(-1118842046))), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118843876), 129);
				Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118843745), exception.ToString(), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118843876), 130);
				// A duplicate id makes Dictionary.Add throw; the error is logged twice and
				// rethrown, so the whole load fails.
				throw;
			}
		}
		return table;
	}
}

internal sealed class SpeciesTableLoader : XorKeyBase
{
	public SpeciesTableLoader()
	{
	}

	/// <summary>
	/// Strips the same 8-byte XOR mask, then reads the file as text lines split on spaces and tabs.
	/// Nine-field lines are keyed on field 0 × 10 + field 1, so 12 and 3 give 123. Eight-field
	/// lines are keyed on field 1 × 10, with column and variant left at 0, and lines of any other
	/// length are skipped.
	/// </summary>
	public static Dictionary<int, NameLookup> LoadSpeciesTable()
	{
		string tablePath;
		if (!ResourcePathResolver.TryResolvePath(StringDecoder.LookupString(-1118843051), out tablePath))
		{
			Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118843103), string.Format(StringDecoder.LookupString(-1118843466), StringDecoder.LookupString(-1118843051)), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118843086), 19);
			throw new FileNotFoundException();
		}
		byte[] data = File.ReadAllBytes(tablePath);
		Dictionary<int, NameLookup> table = new Dictionary<int, NameLookup>();
		for (int idx = 0; idx < data.Length; idx++)
		{
			data[idx] = (byte)(data[idx] ^ XorKey[idx & 7]);
		}
		char[] separators = new char[] { ' ', '\t' };
		MemoryStream memory = new MemoryStream(data);
		StreamReader reader = new StreamReader(memory, Encoding.GetEncoding(StringDecoder.LookupString(-1118843567)));
		while (!reader.EndOfStream)
		{
			string line = reader.ReadLine();
			if (!string.IsNullOrEmpty(line))
			{
				string[] fields = line.Split(separators, StringSplitOptions.RemoveEmptyEntries);
				int key;
				int row;
				int column = 0;
				int variant = 0;
				try
				{
					if (fields.Length == 9)
					{
						key = int.Parse(fields[0]) * 10 + int.Parse(fields[1]);
						row = int.Parse(fields[2]);
						column = int.Parse(fields[3]);
						if (column == 50454 && row != 16200)
						{
							row = 16200;
						}
						variant = int.Parse(fields[7]);
					}
					else if (fields.Length == 8)
					{
						key = int.Parse(fields[1]) * 10;
						row = int.Parse(fields[2]);
					}
					else
					{
						continue;
					}
				}
				catch (Exception exception)
				{
					// A field that fails to parse is logged and rethrown, which aborts the whole
					// load.
					Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118842932), string.Format(StringDecoder.LookupString(-1118842915), StringDecoder.LookupString(-1118843051)), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118843086), 78);
					Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118842932), exception.ToString(), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118843086), 79);
					throw;
				}
				try
				{
					NameLookup entry = new NameLookup(key, row, column, new TagInfo(), variant);
					table.Add(key, entry);
				}
				catch (Exception exception2)
				{
					// Unlike the item loader, a duplicate key here is only logged and its line
					// dropped, and loading continues.
					Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118843006), string.Format(StringDecoder.LookupString(-1118843040), StringDecoder.LookupString(-1118843051), key.ToString()), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118843086), 94);
					Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118843006), exception2.ToString(), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118843086), 95);
				}
			}
		}
		reader.Close();
		memory.Close();
		return table;
	}
}
