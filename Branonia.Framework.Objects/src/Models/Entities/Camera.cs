/*
 * Visual object that acts as a scene camera with a 1024 by 768 reference frame. Its Height drives
 * the transform's scale, and its box collider is rebuilt from position, width and height. It owns
 * no resources, so the resource callbacks do nothing and the resource list is empty.
 */
using System;
using System.Drawing.Design;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Objects.Models.Scenes;
using System.Collections.Generic;
using HtmlAgilityPack;

namespace Branonia.Framework.Objects.Models.Entities
{
	using Abstracts;
	
	public class Camera : VisualObject
	{
		private readonly BoxCollider _collider = new BoxCollider();
		
		private float _width;
		private float _height;
		
		public float Fov { get; set; }
		
		public float Width 
		{
			get
			{
				return _width;
			}
			set
			{
				_width = value;
			}
		}
		
		/// <summary>
		/// Setting Height also sets both scale axes to half of it: 768 gives 384. Width does not
		/// touch the scale.
		/// </summary>
		public float Height 
		{
			get
			{
				return _height;
			}
			set
			{
				_height = value;
				Transform.ScaleX = _height * 0.5f;
				Transform.ScaleY = _height * 0.5f;
			}
		}
		
		public float EtalonWidth
		{
			get
			{
				return 1024;
			}
		}
		
		public float EtalonHeight
		{
			get
			{
				return 768;
			}
		}
		
		public Camera ()
		{
			// Half of pi, that is a 90-degree field of view.
			Fov = 0.5f * MathF.PI;
			// 512 and -384 are half of EtalonWidth and EtalonHeight.
			Transform.Position = new Branonia.Framework.Mathematics.Vector (512, -384, -1);
			Transform.ScaleX = 384;
			Transform.ScaleY = 384;
			
			Width = 1024;
			// This repeats the scale of 384 already set above through the Height setter.
			Height = 768;
		}
		
		protected override Collider GetCollider ()
		{
			return _collider;
		}
		
		public override void UpdateCollider ()
		{
			// The box uses the current Width and Height, so call this again after changing them or
			// moving the camera.
			_collider.SetVertexes(Transform.Position, new Branonia.Framework.Mathematics.Vector(Width, Height), 0);
		}
		
		public void SetScene(BasicScene scene)
		{
			// Assigns the inherited SceneReplace member.
			SceneReplace = scene; 
		}
		
		public override void OnRemoveResource (Resource resource)
		{
		}
		
		public override void OnUpdateResource (Resource resource)
		{
		}
		
		public override IEnumerable<Resource> GetResources ()
		{
			return new Resource[0];
		}
	}
}
