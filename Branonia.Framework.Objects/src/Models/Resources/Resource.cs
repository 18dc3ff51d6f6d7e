using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Editors;

namespace Branonia.Framework.Objects.Models.Resources
{
	/// <summary>
	/// Ресурс
	/// </summary>
	[TypeConverter(typeof(ConverterResource))]
	[Editor(typeof(EditorResource), typeof(UITypeEditor))]
    public class Resource : BasicObject, ICloneable
	{

		public ResourceContainer Parent { get; set; }

        /// <summary>
        /// Replaces the reference with the package's resource at the same full path. A null
        /// resource or package, or no match, leaves the reference unchanged.
        /// </summary>
        public static void Renew<T>(ref T resource, DataPackage package) where T : Resource
        {
            if (resource == null) return;
            if (package == null) return;
            T r = package.FindResourceByPath<T>(resource.FullPath);
            if (r != null) resource = r;
        }
  

		/// <summary>Добавляет ресурсы относящиеся к ресурсу в список</summary>
		/// <param name="resources">Список ресурсов</param>
		public virtual void AddResources(List<Resource> resources)
		{
			resources.Add(this);
		}

		public Resource()
		{
			// Each new resource gets a unique file name, which FindResourceByFileName matches
			// against.
			ResourceFile = Guid.NewGuid().ToString();
		}

		public Resource(string name)
		{
			Name = name;
            ResourceFile = Guid.NewGuid().ToString();
        }

	    public string ResourceFile { get; set; }

		/// <summary>
		/// Полное имя ресурса в библиотеке ресурсов
		/// </summary>
		public string FullPath
		{
			get
			{
				// The path is made from the names of all parent containers, using the platform
				// path separator.
				if (Parent != null)
					return Path.Combine(Parent.FullPath, Name);
				else
					return Name;
			}
		}

		/// <summary>Содержащий пакет данных</summary>
		public override DataPackage Package
		{
			// A plain resource has no package, so callers must pass one in explicitly, as Renew
			// does.
			get { return null; }
		}

		object ICloneable.Clone()
		{
			// Cloning returns the same instance, so copying an object through ICloneable shares
			// its resources instead of duplicating them.
			return this;
		}

		
		/// <summary>Возвращает все ресурсы используемые объектом</summary>
		/// <returns>Ресурсы</returns>
		public override IEnumerable<Resource> GetResources()
		{
			return new Resource[0];
		}

		/// <summary>Финнд resource</summary>
		/// <param name="id">Resource file name</param>
		/// <returns>Find resource or null</returns>
		public virtual Resource FindResourceByFileName(string id)
		{
			if (ResourceFile == id)
			{
				return this;
			}
			return null;
		}

		/// <summary>Выполняет вычисление для всех ресурсов</summary>
		/// <param name="action">Вычисление</param>
		public virtual void Foreach(Action<BasicObject> action)
		{
			action(this);
		}
	}
}
