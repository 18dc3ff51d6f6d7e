/*
 * A scene object that raises its Time event repeatedly at Interval seconds while enabled. It runs
 * by adding itself to the scene's update list. The Enabled setter and GotLayer both call
 * ApplyEnable, which adds or removes the timer from that list and resets the elapsed time. Update
 * checks the elapsed time before adding the new frame's delta, and the modulo keeps the overshoot.
 * Its collider is a fixed 100 by 100 box at the object's position and rotation, and it reports no
 * resources.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Branonia.Framework.Localization;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Events;
using Branonia.Framework.Objects.Models.Resources;

namespace Branonia.Framework.Objects.Models
{
    public class Timer : VisualObject
    {
        /// <summary>
        /// Seconds gathered since the last firing; reset by ApplyEnable and reduced modulo Interval
        /// after each firing.
        /// </summary>
        private float _actualTime;

        /// <summary>
        /// Interval description
        /// </summary>
        [Browsable(true)]
        [PropertyEditorCategory("Timer Information")]
        [PropertyEditorDisplayName("Interval")]
        [PropertyEditorDescription("Interval description")]
        public float Interval { get; set; }

        /// <summary>
        /// Time description
        /// </summary>
        [Browsable(true)]
        [PropertyEditorCategory("Timer Information")]
        [PropertyEditorDisplayName("Time")]
        [PropertyEditorDescription("Time description")]
        public Event Time { get; set; }

        readonly BoxCollider _collider = new BoxCollider();

        /// <summary>
        /// Only this constructor sets the default Interval of 1; the layer constructor leaves
        /// Interval at the float default.
        /// </summary>
        public Timer()
        {
            Interval = 1;
        }

        public Timer(Layer layer, string name) : base(layer, name)
        {
        }

        protected override Collider GetCollider()
        {
            return _collider;
        }

        public override void UpdateCollider()
        {
            _collider.SetVertexes(Transform.Position, new Vector(100, 100), Transform.Rotation);
        }

        public override void OnRemoveResource(Resource resource)
        {
        }

        public override void OnUpdateResource(Resource resource)
        {
        }

        /// <summary>
        /// Enabled description
        /// </summary>
        [Browsable(true)]
        [PropertyEditorCategory("Timer Information")]
        [PropertyEditorDisplayName("Enabled")]
        [PropertyEditorDescription("Enabled description")]
        public override bool Enabled 
        {
         get { return base.Enabled; }
            set 
            {
                base.Enabled = value;
                ApplyEnable();
            }
        }

        /// <summary>
        /// StartImmediately description
        /// </summary>
        [Browsable(true)]
        [PropertyEditorCategory("Timer Information")]
        [PropertyEditorDisplayName("StartImmediately")]
        [PropertyEditorDescription("StartImmediately description")]
        public bool StartImmediately { get; set; }

        public override void GotLayer()
        {
            base.GotLayer();
            ApplyEnable();
        }

        public void ApplyEnable()
        {
            // With no scene yet, only the time reset below happens; GotLayer calls this again once
            // the object is placed.
            if (ActualScene != null)
            {
                if (Enabled)
                {
                    ActualScene.AddUpdateObject(this);
                }
                else
                {
                    ActualScene.RemoveUpdateObject(this);
                }
            }

            // With StartImmediately and Interval 1, time starts at 1. The first Update sees 1 > 1
            // as false and adds its delta, so the event fires on the second Update.
            _actualTime = StartImmediately ? _actualTime = Interval : 0;
        }

        public override void Update(float time)
        {
            base.Update(time);

            // With Interval 1 and 1.25 gathered, the event fires and 0.25 is kept before this
            // frame's time is added.
            if (_actualTime > Interval)
            {
                if (Time != null)
                {
                    Time.Rise(this);
                }
                
                _actualTime = _actualTime % Interval;
            }

            _actualTime += time;
        }

        public override IEnumerable<Resource> GetResources()
        {
            return new Resource[0];
        }
    }
}
