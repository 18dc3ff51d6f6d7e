/*
 * Provides the common base for package objects: an id and name, a saved snapshot of properties
 * that can be restored, a deep clone, and change notifications routed through the owning Package.
 * SaveLocalState stores the serialized bytes and the objects source together, and Reset replays
 * them, so Reset does nothing until SaveLocalState has run once. Notifications look up a delegate
 * by the object's runtime type, so subclasses are routed to their own handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Branonia.Framework.Engine.Serialization;
using Branonia.Framework.Engine.Serialization.Attributes;
using Branonia.Framework.Localization;
using Branonia.Framework.Objects.Models.Resources;

namespace Branonia.Framework.Objects.Models.Abstracts
{
    public abstract class BasicObject : IResourceLinker
    {
        [Browsable(false)]
        [BranoniaPropertyIgnore]
        public object UIUserData { get; set; }

        #region Save & Load

        /// <summary>
        /// Both fields are written together by SaveLocalState, and a later save replaces both.
        /// </summary>
        protected IObjectsSource StateSource;
        protected byte[] StateBytes;

        public abstract DataPackage Package { get;  }

        public abstract IEnumerable<Resource> GetResources();

        /// <summary>
        /// Restores properties from the last SaveLocalState; with nothing saved it does nothing.
        /// </summary>
        public virtual void Reset()
        {
            if (StateBytes == null)
                return;

            using (MemoryStream mem = new MemoryStream(StateBytes))
            {
                // The objects source captured at save time is passed back so object references
                // resolve against the same set.
                BranoniaSerializer.Instance.DeserializePropertiesLite(this, mem, StateSource,false);
            }
        }

        public virtual void SaveLocalState()
        {
            using (MemoryStream mem = new MemoryStream())
            {
                StateSource = BranoniaSerializer.Instance.SerializePropertiesLite(this, mem);
                // The bytes are copied only after serialization has finished, so the snapshot
                // holds everything that was written.
                StateBytes = mem.ToArray();
            }
        }

        #endregion


        /// <summary>
        /// Every instance gets a fresh unique id at construction unless one is assigned later.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();
        /// <summary>
        /// Starts empty, so Name and ToString return an empty string until a name is assigned.
        /// </summary>
        private string _name = string.Empty;
        protected BasicObject()
        {
        }

        protected BasicObject(string name)
        {
            Name = name;
        }

        [Browsable(false)]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [PropertyEditorDisplayName("Name")]
        [PropertyEditorCategory("Global Information")]
        [PropertyEditorDescription("Name description")]
        [Browsable(true)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [PropertyEditorCategory("Global Information")]
        [PropertyEditorDescription("TypeName description")]
        [PropertyEditorDisplayName("TypeName")]
        [Browsable(true)]
        public string TypeName
        {
            // Read-only and evaluated on the most derived type, so a subclass reports its own
            // class name.
            get { return GetType().Name; }
        }

        /// <summary>
        /// Deep copy by serializing to bytes and reading them back; the result is null if
        /// deserialization yields no BasicObject.
        /// </summary>
        public virtual BasicObject Clone()
        {
            BranoniaSerializer serial = BranoniaSerializer.Instance;

            MemoryStream memFrom = new MemoryStream();
            serial.Serialize(this, memFrom);

            // A fresh stream over the copied bytes starts at position zero, whereas memFrom is
            // left at its end after writing.
            MemoryStream memTo = new MemoryStream(memFrom.ToArray());


            return serial.Deserialize(memTo,true) as BasicObject;
        }

        /// <summary>
        /// Unlike RiseChanged, this requires a non-null Package.
        /// </summary>
        public virtual void RiseChange()
        {
            // The delegate is chosen by runtime type, so each subclass gets its own change
            // handler.
            Package.Delegate.GetDelegate(GetType()).RiseChange(Package, this);
        }

        [Browsable(true)]
        public virtual void RiseChanged()
        {
            if (Package != null)
            {
                Package.Delegate.GetDelegate(GetType()).RiseChanged(Package,this);
            }
        }

        [Browsable(true)]
        public void RiseAdd()
        {
            // Like RiseChange, this has no null check on Package.
            Package.Delegate.GetDelegate(GetType()).RiseAdd(Package, this);
        }

        [Browsable(true)]
        public void RiseRemoved()
        {
            Package.Delegate.GetDelegate(GetType()).RiseRemoved(Package, this);
        }    

        /// <summary>
        /// The default does nothing, and subclasses override it to run per-update logic.
        /// </summary>
        public virtual void Update(float time)
        {
        }

        public virtual void UpdateOnce(float time)
        {
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
