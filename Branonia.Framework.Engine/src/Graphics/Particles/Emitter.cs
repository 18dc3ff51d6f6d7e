/*
 * Runs a fixed-size pool of particles and turns it into quad geometry for sprite batching. Start
 * creates Count particles; each is placed by Area, then by every Starter, tinted by Color and
 * initialised. Each Update ages the particles, restarts dead ones, runs every Modifier, then
 * rebuilds RenderData, RenderIndices and Bounds through FillRenderData. Stop lets the pool run
 * out: dead particles are no longer restarted, and the returned state clears once none are alive.
 * Terminate halts at once. Update does nothing until Start has run.
 */
using System.Collections.Generic;
using System.Linq;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;
using Branonia.Framework.Rendering;
using Branonia.Framework.Script;
using Branonia.Framework.Engine.Graphics.Particles.Areas;
using Branonia.Framework.Engine.Graphics.Particles.Modifiers;
using Branonia.Framework.Engine.Graphics.Particles.Starters;

namespace Branonia.Framework.Engine.Graphics.Particles
{
	public class Emitter
	{
		/// <summary>
		/// Four vertices per particle, rewritten in place each frame; allocated by Start and again
		/// whenever the particle list no longer matches Count.
		/// </summary>
		public SpriteBatchedVertex[] RenderData;
		public ushort[] RenderIndices;

		/// <summary>
		/// The default spawn area spans -50 to 50 on X and Y at Z 0; a null Area skips area
		/// placement.
		/// </summary>
		public Area Area = new RectArea {
			Min = new Vector(-50.0f, -50.0f, 0.0f),
			Max = new Vector(50.0f, 50.0f, 0.0f)
		};

		/// <summary>
		/// The constructor adds this same instance to Starters, so editing it changes spawning;
		/// assigning a new one afterwards leaves the old one in the list.
		/// </summary>
		public RandomStarter Starter = new RandomStarter();

		public bool Executing;

		public List<Starter> Starters = new List<Starter>();
		public List<Modifier> Modifiers = new List<Modifier>();
		public List<Particle> Particles = new List<Particle>();

		/// <summary>
		/// Texture coordinates for the four quad corners, copied into every particle's vertices.
		/// </summary>
		public Vector ImageLt = new Vector(-1.0f, -1.0f);
		public Vector ImageLb = new Vector(-1.0f, 1.0f);
		public Vector ImageRt = new Vector(1.0f, -1.0f);
		public Vector ImageRb = new Vector(1.0f, 1.0f);

		public Bounds Bounds = new Bounds();

		/// <summary>
		/// Pool size; it may change between Updates, which then trim or grow the list.
		/// </summary>
		public int Count = 100;

		public Color Color = Color.White;

		/// <summary>
		/// Every Stop call returns this one object, so a script waiting on it sees Update clear it.
		/// </summary>
		private readonly ScriptCommandState _stopState = new ScriptCommandState {
			IsExecuting = false
		};

		/// <summary>
		/// True until Start, and again after Terminate or a completed stop; Update returns early
		/// while it is set.
		/// </summary>
		private bool _stopped = true;

		public Emitter()
		{
			Starters.Add(Starter);
			Modifiers.Add(new LifeAlphaModifier());
		}

		private bool Update(float timeDelta, Particle particle)
		{
			particle.Update(timeDelta);
			// A dead particle is restarted in place unless a stop is pending; then it counts as
			// not alive and skips the modifiers.
			if (particle.Die)
			{
				if (!_stopState.IsExecuting)
				{
					Start(particle);
				}
				else
				{
					return false;
				}
			}

			for (var i = 0; i < Modifiers.Count; i++)
			{
				Modifiers[i].Update(timeDelta, particle);
			}

			return true;
		}

		private void Start(Particle particle)
		{
			if (Area != null)
			{
				Area.Start(particle);
			}

			for (var i = 0; i < Starters.Count; i++)
			{
				Starters[i].Start(particle);
			}

			// The tint is applied before Init so that StartColor, which LifeAlphaModifier fades
			// from, includes Color.
			particle.Color *= Color;
			particle.Init();
		}

		public void Start()
		{
			Executing = true;
			_stopState.IsExecuting = false;
			_stopped = false;
			Particles = new List<Particle>();
			RenderData = new SpriteBatchedVertex[Count * 4];
			// Twelve indices per particle: two triangles for the quad, then the same two with
			// reversed winding.
			RenderIndices = new ushort[Count * 12];
			for (var i = 0; i < Count; i++)
			{
				Particles.Add(new Particle());
				Start(Particles[i]);
			}
			FillRenderData();
		}

		/// <summary>
		/// The returned state stays executing until the last particle dies during Update; on an
		/// emitter that is not running, it is done at once.
		/// </summary>
		public ScriptCommandState Stop()
		{
			// On an emitter never started or already stopped, the state comes back already
			// finished.
			_stopState.IsExecuting = !_stopped;
			return _stopState;
		}

		public void Terminate()
		{
			_stopState.IsExecuting = false;
			Executing = false;
			_stopped = true;
		}

		public void Update(float timeDelta)
		{
			if (_stopped)
			{
				return;
			}

			var aliveCount = 0;
			// The arrays are resized to the new Count before FillRenderData, which indexes them up
			// to Count.
			if (Particles.Count != Count)
			{
				RenderData = new SpriteBatchedVertex[Count * 4];
				RenderIndices = new ushort[Count * 12];
			}

			while (Particles.Count > Count)
			{
				Particles.Remove(Particles.Last());
			}

			while (Particles.Count < Count)
			{
				var p = new Particle();
				Particles.Add(p);
				Start(p);
			}

			for (var i = 0; i < Particles.Count; i++)
			{
				if (Update(timeDelta, Particles[i]))
				{
					aliveCount++;
				}
			}

			// Stop completes only on a frame where every particle is dead; with 3 of 100 still
			// alive it waits at least one more frame.
			if (_stopState.IsExecuting && aliveCount == 0)
			{
				_stopState.IsExecuting = false;
				_stopped = true;
				Executing = false;
			}

			FillRenderData();
		}

		private void FillRenderData()
		{
			var i = 0;
			var j = 0;

			Bounds.Clear();

			// Particle k writes vertices from i = 4k and indices from j = 12k; for k = 1 the
			// indices are 4,5,6, 4,6,7, 4,6,5, 4,7,6. Index values are cast to ushort, so they
			// stay distinct only while Count is at most 16384.
			for (var k = 0; k < Count; k++)
			{
				// Bounds grows from particle centres only, not from the quad corners.
				Bounds.Test(Particles[k].Position);
				RenderIndices[j] = (ushort)i;
				j++;
				RenderIndices[j] = (ushort)(i + 1);
				j++;
				RenderIndices[j] = (ushort)(i + 2);
				j++;
				RenderIndices[j] = (ushort)i;
				j++;
				RenderIndices[j] = (ushort)(i + 2);
				j++;
				RenderIndices[j] = (ushort)(i + 3);
				j++;
				RenderIndices[j] = (ushort)i;
				j++;
				RenderIndices[j] = (ushort)(i + 2);
				j++;
				RenderIndices[j] = (ushort)(i + 1);
				j++;
				RenderIndices[j] = (ushort)i;
				j++;
				RenderIndices[j] = (ushort)(i + 3);
				j++;
				RenderIndices[j] = (ushort)(i + 2);
				j++;
				// Corner order is left-top, left-bottom (+Y), right-bottom, right-top, each offset
				// by half the size from the centre.
				RenderData[i].Position.X = Particles[k].Position.X - Particles[k].SizeDiv2.X;
				RenderData[i].Position.Y = Particles[k].Position.Y - Particles[k].SizeDiv2.Y;
				RenderData[i].Position.Z = Particles[k].Position.Z;
				RenderData[i].TextureX = ImageLt.X;
				RenderData[i].TextureY = ImageLt.Y;
				RenderData[i].Color = Particles[k].Color.Value;
				i++;
				RenderData[i].Position.X = Particles[k].Position.X - Particles[k].SizeDiv2.X;
				RenderData[i].Position.Y = Particles[k].Position.Y + Particles[k].SizeDiv2.Y;
				RenderData[i].Position.Z = Particles[k].Position.Z;
				RenderData[i].TextureX = ImageLb.X;
				RenderData[i].TextureY = ImageLb.Y;
				RenderData[i].Color = Particles[k].Color.Value;
				i++;
				RenderData[i].Position.X = Particles[k].Position.X + Particles[k].SizeDiv2.X;
				RenderData[i].Position.Y = Particles[k].Position.Y + Particles[k].SizeDiv2.Y;
				RenderData[i].Position.Z = Particles[k].Position.Z;
				RenderData[i].TextureX = ImageRb.X;
				RenderData[i].TextureY = ImageRb.Y;
				RenderData[i].Color = Particles[k].Color.Value;
				i++;
				RenderData[i].Position.X = Particles[k].Position.X + Particles[k].SizeDiv2.X;
				RenderData[i].Position.Y = Particles[k].Position.Y - Particles[k].SizeDiv2.Y;
				RenderData[i].Position.Z = Particles[k].Position.Z;
				RenderData[i].TextureX = ImageRt.X;
				RenderData[i].TextureY = ImageRt.Y;
				RenderData[i].Color = Particles[k].Color.Value;
				i++;
			}
		}
	}
}
