/*
 * Holds a scene's top-level layers and runs its per-frame work. Update raises UpdateHandler, steps
 * the running script machines, fires delayed PostActions whose accumulated time has passed their
 * delay, calls Update on every registered update object, then runs and drops the one-time actions.
 * Layer add, insert and remove calls wrap each list change between a before event and an after
 * event raised through the owning package. Script machines are held both in a dictionary for
 * lookup and in a parallel list for stepping order. Name, id and path lookups walk the layers in
 * list order and return the first match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Branonia.Framework.Engine.Serialization.Attributes;
using Branonia.Framework.Localization;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Events;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Script;

namespace Branonia.Framework.Objects.Models.Scenes
{
	/// <summary>
	/// Управляет слоями, которые представлены объектами типа <see cref="Layer"/>.
	/// </summary>
	public abstract class BasicScene : BasicSceneObject, ILayersList
	{
		#region UpdateEvents

		/// <summary>
		/// Raised first on each Update call, with that call's time, before scripts, posted actions
		/// and update objects run.
		/// </summary>
		public event EventHandler<UpdateArgs> UpdateHandler;


		[BranoniaPropertyIgnore]
		[Browsable(false)]
		public int UpdateLayersObjectsCount { get; set; }   //отладка

		[BranoniaPropertyIgnore]
		[Browsable(false)]
		public int OneTimeUpdateLayersObjectsCount { get; set; }  //отладка
		
		[Browsable(false)]
		[BranoniaPropertyIgnore]
		public int ObjectsChanged { get; set; } //отладка

		[BranoniaPropertyIgnore]
		[Browsable(false)]
		public int ObjectsTransformChanged { get; set; } //отладка

		[Browsable(false)]
		public int UpdateObjectsCount   //отладка
		{
			get { return _updateObjects.Count; }
		}

		[Browsable(false)]
		public int ScriptsCount //отладка
		{
			// Counted from the ordered list, which holds the same containers as the dictionary.
			get { return _executingMachinesList.Count; }
		}

		protected virtual void OnUpdate(UpdateArgs e)
		{
			// Copying the delegate to a local means a handler that unsubscribes between the null
			// check and the call cannot cause a NullReferenceException.
			var handler = UpdateHandler;
			if (handler != null)
				handler(this, e);
		}



		/// <summary>
		/// Objects whose Update is called on every scene Update; the add methods refuse duplicates.
		/// </summary>
		private readonly List<BasicObject> _updateObjects = new List<BasicObject>();
		
		[Browsable(false)]
		public bool IsPaused { get; private set; }

		/// <summary>
		/// Sets the flag and forwards to the package's sound player pause delegate when one is set;
		/// Update in this class does not read IsPaused.
		/// </summary>
		public void Pause()
		{
			IsPaused = true;

			if (Package.SoundPlayer.Delegate.Pause != null)
			{
				Package.SoundPlayer.Delegate.Pause(this, EventArgs.Empty);
			}
		}
		public void Resume()
		{
			IsPaused = false;

			if (Package.SoundPlayer.Delegate.Resume != null)
			{
				Package.SoundPlayer.Delegate.Resume(this, EventArgs.Empty);
			}
		}

		public void AddUpdateObject(BasicObject value)
		{

			// The Contains check keeps each object in the list once, so its Update is not called
			// twice per frame.
			if (!_updateObjects.Contains(value))
			{
				_updateObjects.Add(value);
			}
		}

		public void RemoveUpdateObject(BasicObject value)
		{
			_updateObjects.Remove(value);
		}

		public void AddUpdateAction(BasicObject value, Action action)
		{
			if (!_updateObjects.Contains(value))
			{
				_updateObjects.Add(value);
			}
		}

		public void RemoveUpdateAction(BasicObject value, Action action)
		{
			_updateObjects.Remove(value);
		}

		#endregion UpdateEvents
		public int RenderQueue;

		/// <summary>
		/// Backs Package. With the parameterless constructor it stays null until assigned, and the
		/// layer methods dereference it.
		/// </summary>
		public DataPackage OwnerPackage;

		[Browsable(false)]
		public override DataPackage Package
		{
			get
			{
				return OwnerPackage;
			}
		}

		/// <summary>
		/// Returns the scene itself, so an object that asks for its scene stops at this one.
		/// </summary>
		[Browsable(false)]
		public override BasicScene ActualScene
		{
			get
			{
				return this;
			}
		}

		[PropertyEditorCategory("Global information")]
		[PropertyEditorDisplayName("Visible")]
		[PropertyEditorDescription("Visible description")]
		[Browsable(true)]
		public bool Visible { get; set; }

		[PropertyEditorCategory("Global information")]
		[PropertyEditorDisplayName("Locked")]
		[PropertyEditorDescription("Locked description")]
		[Browsable(true)]
		public bool Locked { get; set; }

		[PropertyEditorCategory("Events")]
		[PropertyEditorDisplayName("BackPressed")]
		[PropertyEditorDescription("BackPressed description")]
		[Browsable(true)]
		public Event BackPressed { get; set; }

		[PropertyEditorCategory("Events")]
		[PropertyEditorDisplayName("StartTalk")]
		[PropertyEditorDescription("StartTalk description")]
		[Browsable(true)]
		public Event StartTalk { get; set; }

		[PropertyEditorCategory("Events")]
		[PropertyEditorDisplayName("EndTalk")]
		[PropertyEditorDescription("EndTalk description")]
		[Browsable(true)]
		public Event EndTalk { get; set; }

		public List<Layer> Layers = new List<Layer>();
		/// <summary>
		/// When true, DoInvokeScripts steps scripts on the calling thread; it starts true and this
		/// class never assigns it.
		/// </summary>
		private bool _sync = true;
		/// <summary>
		/// Guarded by locking on the queue itself; ExecuteBackgroundAction removes and runs one
		/// entry at a time.
		/// </summary>
		private Queue<Action> _backgroundActions = new Queue<Action>();
		/// <summary>
		/// Run once at the end of the next Update and then removed.
		/// </summary>
		private readonly List<Action> _oneTimeActions = new List<Action>();
		private readonly List<VisualControl> _controlsList = new List<VisualControl>();
		/// <summary>
		/// Keyed by machine, so the same machine is registered at most once while it runs.
		/// </summary>
		private readonly Dictionary<ScriptMachine, ScriptMachineContainer> _executingMachines = new Dictionary<ScriptMachine, ScriptMachineContainer>();
		/// <summary>
		/// Mirrors the values of _executingMachines in insertion order so scripts step in a stable
		/// order; both must be changed together.
		/// </summary>
		private readonly List<ScriptMachineContainer> _executingMachinesList = new List<ScriptMachineContainer>();
		
		public BasicScene()
		{
			// Assigning through the Camera property calls SetScene, so the camera is bound to this
			// scene.
			Camera = new Camera();
			Visible = true;
		}

		public BasicScene(DataPackage ownerPackage, string name)
			: base(name)
		{
			Camera = new Camera();
			OwnerPackage = ownerPackage;
			Visible = true;
		}

		public void Foreach(Action<BasicObject> action)
		{
			// Visits the scene itself first, then each layer's subtree in list order.
			action(this);
			foreach (Layer layer in Layers)
			{
				layer.Foreach(action);
			}
		}

		public override IEnumerable<Resource> GetResources()
		{
			// Collects layer resources first, then the scene's own component resources; duplicates
			// are kept.
			List<Resource> result = new List<Resource>();
			foreach (Layer layer in Layers)
			{
				result.AddRange(layer.GetResources());
			}

			foreach (var objectComponent in this.Components)
			{
				result.AddRange(objectComponent.GetResources());
			}

			return result;
		}

		public override void Reset()
		{
			// Script and update registrations are cleared before the base and layer resets, so no
			// machine or update object from before the reset keeps being stepped.
			_executingMachinesList.Clear();
			_executingMachines.Clear();
			_updateObjects.Clear();
			base.Reset();
			foreach (var layer in Layers)
			{
				layer.Reset();
			}
		}

		public override void SaveLocalState()
		{
			base.SaveLocalState();
			foreach (var layer in Layers)
			{
				layer.SaveLocalState();
			}
		}

		public void ParseNamesLayer(Layer layer, List<string> result)
		{
			// Depth first: a layer's own object names come before those of its sublayers, and a
			// name that appears twice is listed twice.
			foreach (VisualObject o in layer.Objects)
			{
				result.Add(o.Name);
			}

			foreach (Layer sublayer in layer.Layers)
			{
				ParseNamesLayer(sublayer, result);
			}
		}

		public List<string> GetObjectsNames()
		{
			var result = new List<string>();
			foreach (Layer layer in Layers)
			{
				ParseNamesLayer(layer, result);
			}

			return result;
		}

		/// <summary>
		/// GameScene overrides this to search its Gui scene before the layers.
		/// </summary>
		public virtual VisualObject FindObjectById(string objectName)
		{
			foreach (Layer currentLayer in Layers)
			{
				VisualObject findResult = currentLayer.FindObjectById(objectName);
				if (findResult != null)
					return findResult;
			}
			return null;
		}
		
		public VisualObject FindObjectByName(string objectName)
		{
			foreach (Layer currentLayer in Layers)
			{
				VisualObject findResult = currentLayer.FindObjectByName(objectName);
				if (findResult != null)
					return findResult;
			}
			return null;
		}

		/// <summary>
		/// Walks the layer tree one segment at a time. For example "Back\Trees/Oak" becomes
		/// "Back/Trees/Oak", then it finds top-level "Back", its sublayer "Trees", and inside that
		/// "Oak". Any missing segment gives null, and with duplicate names the first layer wins.
		/// </summary>
		public Layer FindLayerByPath(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}

			// Normalising backslashes lets either separator be used in the path.
			path = path.Replace('\\', '/');
			
			var split = path.Split('/');
			if (split.Length == 0)
			{
				return null;
			}

			// Only the first segment is matched against top-level layers; later segments are
			// matched against the previous layer's sublayers.
			var layer = Layers.FirstOrDefault(l => l.Name == split[0]);
			for (int i = 1; i < split.Length; i++)
			{
				if (layer == null)
				{
					return null;
				}

				layer = layer.Layers.FirstOrDefault(l => l.Name == split[i]);
			}

			return layer;
		}

		[Browsable(false)]
		public Layer SelectedLayer { get; set; }

		[PropertyEditorCategory("Events")]
		[PropertyEditorDisplayName("Initialized")]
		[PropertyEditorDescription("Initialized description")]
		[Browsable(true)]
		public Event Initialized { get; set; }

		[PropertyEditorCategory("Events")]
		[PropertyEditorDisplayName("Loaded")]
		[PropertyEditorDescription("Loaded description")]
		[Browsable(true)]
		public Event Loaded { get; set; }

		[Browsable(false)]
		public Layer ActualLayer
		{
			get
			{
				// Falls back to the first layer when nothing is selected, and is null when the
				// scene has no layers.
				return SelectedLayer ?? Layers.FirstOrDefault();
			}
		}

		[PropertyEditorCategory("ViewPort")]
		[PropertyEditorDisplayName("ViewPortWidth")]
		[PropertyEditorDescription("ViewPortWidth description")]
		[Browsable(true)]
		public float ViewPortWidth
		{
			// The viewport size lives on the camera, so these accessors need a non-null Camera.
			get { return Camera.Width; }
			set { Camera.Width = value; }
		}

		[PropertyEditorCategory("ViewPort")]
		[PropertyEditorDisplayName("ViewPortHeight")]
		[PropertyEditorDescription("ViewPortHeight description")]
		[Browsable(true)]
		public float ViewPortHeight
		{
			get { return Camera.Height; }
			set { Camera.Height = value; }
		}


		private Camera _camera;
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Browsable(false)]
		public Camera Camera
		{
			get { return _camera; }
			set
			{
				_camera = value;
				if (_camera != null)
					_camera.SetScene(this);
			}
		}
		
		[Browsable(false)]
		public bool IsLocked
		{
			get { return Locked; }
		}

		[Browsable(false)]
		public bool IsVisible
		{
			get { return Visible; }
		}

		/// <summary>
		/// The first layer added becomes the selection when none exists. The Add events fire before
		/// the list changes and the Added events fire after it, so handlers can see the list in
		/// both states.
		/// </summary>
		public Layer AddLayer(string layerName)
		{
			var value = new Layer(this, layerName);
			if (SelectedLayer == null)
			{
				SelectedLayer = value;
			}
			
			OwnerPackage.RiseEvents(this, value, OwnerPackage.Delegate.Layer.Add, OwnerPackage.Delegate.Layer.AddOrRemove);
			Layers.Add(value);
			OwnerPackage.RiseEvents(this, value, OwnerPackage.Delegate.Layer.Added, OwnerPackage.Delegate.Layer.AddedOrRemoved);

			return value;
		}

		public void InsertAfter(Layer position, Layer value)
		{
			OwnerPackage.RiseEvents(this, value, OwnerPackage.Delegate.Layer.Add, OwnerPackage.Delegate.Layer.AddOrRemove);
			value.Scene = this;
			value.Parent = null;
			// If position is not in the list, IndexOf gives -1, so +1 inserts the layer at the
			// front.
			Layers.Insert(Layers.IndexOf(position) + 1, value);
			OwnerPackage.RiseEvents(this, value, OwnerPackage.Delegate.Layer.Added, OwnerPackage.Delegate.Layer.AddedOrRemoved);
		}

		public void InsertBefore(Layer position, Layer value)
		{
			OwnerPackage.RiseEvents(this, value, OwnerPackage.Delegate.Layer.Add, OwnerPackage.Delegate.Layer.AddOrRemove);
			// A missing position is clamped to index 0, so the layer goes to the front.
			int index = Layers.IndexOf(position);
			if (index < 0)
				index = 0;

			// Scene and Parent are set so the inserted layer counts as a top-level layer of this
			// scene.
			value.Scene = this;
			value.Parent = null;
			Layers.Insert(index, value);
			OwnerPackage.RiseEvents(this, value, OwnerPackage.Delegate.Layer.Added, OwnerPackage.Delegate.Layer.AddedOrRemoved);
		}

		public void RemoveLayer(Layer layer)
		{
			OwnerPackage.RiseEvents(this, layer, OwnerPackage.Delegate.Layer.Remove, OwnerPackage.Delegate.Layer.AddOrRemove);
			Layers.Remove(layer);
			// Clearing the selection makes ActualLayer fall back to the first remaining layer.
			if (SelectedLayer == layer)
				SelectedLayer = null;
			OwnerPackage.RiseEvents(this, layer, OwnerPackage.Delegate.Layer.Removed, OwnerPackage.Delegate.Layer.AddedOrRemoved);
		}

		public int IndexOf(Layer value)
		{
			return Layers.IndexOf(value);
		}


		[Browsable(false)]
		public List<VisualControl> Controls
		{
			get { return _controlsList; }
		}

		[Browsable(false)]
		public List<ScriptMachine> ScriptMachines
		{
			get
			{
				// Builds a new list on each read, so changes to it do not affect running scripts.
				return new List<ScriptMachine>(_executingMachines.Values.Select(m => m.Machine));
			}
		}

		public void AddControl(VisualControl control)
		{
			if (!_controlsList.Contains(control))
				_controlsList.Add(control);
		}

		public void RemoveControl(VisualControl control)
		{
			_controlsList.Remove(control);
		}


		/// <summary>
		/// A machine that is already running is not restarted; its existing shared State is
		/// returned. A new machine is reset and stepped once straight away. It is registered only
		/// if that first DoStep returns true, because InvokeScripts treats false as finished.
		/// Otherwise Empty is returned, and the event's Compleate is not raised. Empty is also
		/// returned for a machine with no child commands.
		/// </summary>
		public ScriptCommandState AddScript(ScriptMachine machine, Event eventValue)
		{
			if (machine.Commands.Childs.Count == 0)
			{
				return ScriptCommandState.Empty;
			}
			
			if (!_executingMachines.ContainsKey(machine))
			{
				machine.Reset();
				var scriptMachineContainer = new ScriptMachineContainer
				{
					Machine = machine,
					State = new ScriptCommandState { IsExecuting = true },
					Event = eventValue
				};

				if (machine.DoStep(Package.Script))
				{
					_executingMachines.Add(machine, scriptMachineContainer);
					_executingMachinesList.Add(scriptMachineContainer);
				}
				else
				{
					return ScriptCommandState.Empty;
				}
			}

			return _executingMachines[machine].State;
		}

		public void RemoveScript(ScriptMachine machine)
		{
			// An unregistered machine is ignored; the list and the dictionary are always changed
			// together.
			if (!_executingMachines.ContainsKey(machine))
				return;
			_executingMachinesList.Remove(_executingMachines[machine]);
			_executingMachines.Remove(machine);
		}

		
		/// <summary>
		/// Steps each registered machine once, over a snapshot, so RemoveScript inside the loop is
		/// allowed. The whole pass stops, rather than skipping one machine, when the package has no
		/// current GameScene. It also stops when this scene is neither that GameScene nor its Gui
		/// or Splash scene. The remaining machines wait for a later Update.
		/// </summary>
		public void InvokeScripts()
		{
			foreach (var value in _executingMachinesList.ToArray())
			{
				GameScene game = Package.CurrentScene as GameScene;
				if (game == null)
				{
					//scene еще не выбрана в глобальном контексте, пропускаем скрипт до будущих времен
					break;
				}
				if (game.Gui != this && game.Splash != this && game != this)
				{
					break;
				}

				EventContext scriptContext = value.Machine.GetContext() as EventContext;

				// Applying the event context points the script at its event's scene; ScriptScene
				// is reset to null after each machine.
				if (scriptContext != null)
				{
					Package.ScriptFacade.ScriptScene = scriptContext.Scene;
					scriptContext.Apply(Package.Script);
				}

				// False means the machine finished. Its result is copied to the event before
				// Compleate fires. IsExecuting is cleared on the State object that AddScript
				// handed out.
				if (!value.Machine.DoStep(Package.Script))
				{
					if (value.Event == null)
					{
						value.State.IsExecuting = false;
						RemoveScript(value.Machine);
					}
					else
					{
						value.Event.Result = value.Machine.Result;
						value.State.IsExecuting = false;
						RemoveScript(value.Machine);
						if (value.Event.Compleate != null)
							value.Event.Compleate(value.Event, EventArgs.Empty);
					}
				}
				Package.ScriptFacade.ScriptScene = null;
			}
		}

		private volatile bool _executingBackgroundTask;

		private bool ExecuteBackgroundAction()
		{
			// The dequeued action runs while the queue lock is held, so no other thread can
			// enqueue until it returns.
			lock (_backgroundActions)
			{
				if (_backgroundActions.Count == 0)
				{
					return false;
				}

				Action currentAction = _backgroundActions.Dequeue();
				currentAction();
				return true;
			}
		}

		/// <summary>
		/// Enqueues under the lock, then starts a task that runs one queued action and clears
		/// _executingBackgroundTask.
		/// </summary>
		private void AddBackGroundAction(Action a)
		{
			lock (_backgroundActions)
			{
				_backgroundActions.Enqueue(a);
			}
			if (!_executingBackgroundTask)
			{
				new Task(() =>
					{
						ExecuteBackgroundAction();
						_executingBackgroundTask = false;
					}).Start();
			}
		}

		private void DoInvokeScripts()
		{
			if (_sync)
			{
				InvokeScripts();
			} else
			{
				AddBackGroundAction(InvokeScripts);
			}
		}

		private List<PostAction> Actions = new List<PostAction>();

		public override void Update(float time)
		{
			OnUpdate(new UpdateArgs {Time = time});
			DoInvokeScripts();

			// Decrementing i after RemoveAt keeps the index on the item that moved into the
			// removed slot. Count is re-read on each pass, so an action posted from a callback is
			// checked in the same loop.
			for (var i = 0; i < Actions.Count; i++)
			{
				var action = Actions[i];
				if (action.Update(time))
				{
					Actions.RemoveAt(i);
					i--;
				}
			}

			// Iterating a copy lets objects add or remove update objects from inside their own
			// Update.
			var collection = _updateObjects.ToArray();
			foreach (var collectionAction in collection)
			{
				collectionAction.Update(time);
			}
			
			// Iterating a copy means one-time actions added while these run wait until the next
			// Update.
			foreach (Action action in _oneTimeActions.ToArray())
			{
				action();
				_oneTimeActions.Remove(action);
			}
		}
		/// <summary>
		/// Posted actions and running scripts are left in place.
		/// </summary>
		public void ClearAction()
		{
			_oneTimeActions.Clear();
			_updateObjects.Clear();
		}

		public void AddOneTimeAction(Action a)
		{
			// Delegate equality means the same method on the same target is queued only once until
			// it runs.
			if (!_oneTimeActions.Contains(a))
			{
				_oneTimeActions.Add(a);
			}
		}

		public virtual void SetAsCurrent()
		{
			OwnerPackage.SetCurrentScene(this);
		}

		public override string ToString()
		{
			return Name;
		}

		public void ClearUpdates()
		{
			_updateObjects.Clear();
		}

		public override BasicObject Clone()
		{
			// OwnerPackage is null only while base.Clone runs. It is then restored, and the copy
			// is given the same package.
			DataPackage package = OwnerPackage;
			OwnerPackage = null;
			BasicScene output = base.Clone() as BasicScene;
			OwnerPackage = package;
			if (output == null)
			{
				return null;
			}

			output.OwnerPackage = package;
			return output;
		}

		/// <summary>
		/// Example: with delay 0.5 and Update times of 0.2, the accumulated time goes 0.2, 0.4,
		/// 0.6, so the action runs on the third Update and is then dropped.
		/// </summary>
		public void Post(Action action, float delay)
		{
			Actions.Add(new PostAction(action, delay));
		}
	}

	public class PostAction
	{
		public float Time;
		public float Delay;
		public Action Action ;
		public PostAction(Action action, float delay)
		{
			this.Action = action;
			this.Delay = delay;
		}

		/// <summary>
		/// Adds the frame time and fires once it strictly exceeds Delay; returning true tells
		/// Update to remove this entry.
		/// </summary>
		public bool Update(float timeDelta)
		{
			Time += timeDelta;
			if (Time > Delay)
			{
				this.Action();
			
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Its State object is the one AddScript returns, so callers see IsExecuting change when the
	/// script finishes.
	/// </summary>
	public class ScriptMachineContainer
	{
		public Event Event;
		public ScriptMachine Machine;
		public ScriptCommandState State;
	}

	public class UpdateArgs : EventArgs
	{
		public float Time;
	}
}
