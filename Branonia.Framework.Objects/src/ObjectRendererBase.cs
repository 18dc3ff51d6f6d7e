/*
 * Shared support for object renderers. ObjectRendererBase<T> turns the untyped
 * IObjectRenderer.Render call into a typed Render for one model type. It also gives subclasses
 * helpers that read PNG images embedded in the assembly and turn them into textures through a
 * ContentBundle. Loaded textures go into a static dictionary keyed by image name that all
 * renderers share, so each name is loaded once and then reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branonia.Framework.Engine.Content;
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Objects.Models.Abstracts;
using System.IO;
using System.Reflection;
using Branonia.Framework.Objects.Models.Components;

namespace Branonia.Framework.Objects
{
	public abstract class ObjectRendererCache
	{
		/// <summary>
		/// Keyed by the name given to GetTexture. Nothing here removes entries, so textures stay
		/// cached for as long as the dictionary lives.
		/// </summary>
		public static Dictionary<string, Texture> TextureCache = new Dictionary<string, Texture>();
	}

	public abstract class ObjectRendererBase<T> : IObjectRenderer where T : BasicObject
	{
		protected abstract void Render(RenderContext context, T item);

		/// <summary>
		/// The name is the resource name without its extension. It resolves to
		/// "Branonia.Framework.Objects.EmbededResources.&lt;name&gt;.png" in the assembly that holds
		/// ObjectRendererCache.
		/// </summary>
		public static byte[] LoadImage(string imageName)
		{
			using (var stream = typeof(ObjectRendererCache).GetTypeInfo().Assembly.GetManifestResourceStream("Branonia.Framework.Objects.EmbededResources." + imageName + ".png"))
			{
				return ReadStreamBytes(stream);
			}
		}

		private static byte[] ReadStreamBytes(Stream input)
		{
			// Copies the stream in chunks of 1 MiB (0x100000 = 1,048,576 bytes) until Read returns
			// 0, so images of any size are read whole.
			byte[] buffer = new byte[0x100000];
			using (MemoryStream ms = new MemoryStream())
			{
				int read;
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					ms.Write(buffer, 0, read);
				}
				return ms.ToArray();
			}
		}

		public static Texture GetTexture(ContentBundle content, string textureName)
		{
			// Only the first call for a name loads the texture. Later calls return the cached one,
			// even when they pass a different content bundle.
			if (!ObjectRendererCache.TextureCache.ContainsKey(textureName))
			{
				using (var stream = new MemoryStream(LoadImage(textureName)))
				{
					var texture = content.LoadTexture(stream, false);
					ObjectRendererCache.TextureCache.Add(textureName, texture);
				}
			}
			return ObjectRendererCache.TextureCache[textureName];
		}

		public Type ModelType
		{
			get { return typeof(T); }
		}

		public void Render(RenderContext context, BasicObject model)
		{
			// The as cast gives null when the model is not a T, and that null is passed on to the
			// typed Render.
			Render(context, model as T);
		}

		/// <summary>
		/// Both flags default to true; subclasses override them to change how their objects are
		/// drawn.
		/// </summary>
		public virtual bool UseTransform
		{
			get { return true; }
		}

		public virtual bool UseFirstZ
		{
			get { return true; }
		}
	}
}
