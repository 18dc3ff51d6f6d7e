using System.Collections.Generic;
using Branonia.Framework.Engine.Serialization.Attributes;
using Branonia.Framework.Objects.Models.Events;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Resources;

namespace Branonia.Framework.Objects.Models.Scenes
{
	/// <summary>
	/// Список коллекции событий, доступных список всей сцене.
	/// </summary>
	public class EventBus : List<BusEvent>
	{
		/// <summary>
		/// Сцена, к которой отновтся список событий.
		/// </summary>
		[BranoniaPropertyIgnore]
		public BasicScene Scene { get; set; }
	}

	/// <summary>
	/// Событие, которое доступно для всей сцены.
	/// </summary>
	public class BusEvent
	{
		/// <summary>
		/// Название действия.
		/// </summary>
		public string ActionName
		{
			// ToString returns this value, so it is the text shown for the event in lists.
			get; set;
		}

		/// <summary>
		/// Обработчик события.
		/// </summary>
		public Event EventHandler
		{
			get; set;
		}

		/// <summary>
		/// Выводит ключ события.
		/// </summary>
		/// <returns>Название действия.</returns>
		public override string ToString()
		{
			return ActionName;
		}
	}
}
