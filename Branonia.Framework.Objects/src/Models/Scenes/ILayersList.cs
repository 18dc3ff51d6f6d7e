/*
 * Declares read-only lock and visibility flags plus adding a layer by name, inserting relative to
 * an existing layer, removing, and finding a layer's index.
 */
namespace Branonia.Framework.Objects.Models.Scenes {
	public interface ILayersList {
		bool IsLocked { get; }
		bool IsVisible { get; }

		Layer AddLayer(string layerName);
		void InsertAfter(Layer position, Layer value);
		void InsertBefore(Layer position, Layer value);
		void RemoveLayer(Layer layer);
		int IndexOf(Layer value);
	}
}
