/*
 * Collects per-frame counters and timings in one shared object that holds rendering, graphics,
 * update and profiling groups, each shown as an expandable node in a property grid. Average turns
 * a stream of integer samples into a block average that is refreshed every eleven samples. Profile
 * times nested sections between Start and Finish: Push and Pop pair a name with a tick stamp, Pop
 * adds the elapsed time to a per-name total, and Finish feeds the RenderFrame and UpdateFrame
 * totals into their averages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Branonia.Framework.Utilities
{
    public class Statistics
    {
        #region Instance

        static readonly Lazy<Statistics> _instance = new Lazy<Statistics>(() => new Statistics());

        public static Statistics Instance
        {
            get { return _instance.Value; }
        }

        #endregion

        Statistics()
        {
            Rendering = new RenderingStatistics();
            Graphics = new GraphicsStatistics();
            Profile = new Profile();
            Update = new UpdateStatistics();
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public RenderingStatistics Rendering { get; set; }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public GraphicsStatistics Graphics { get; set; }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public UpdateStatistics Update { get; set; }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public Profile Profile { get; set; }
    }

    public class GraphicsStatistics
    {
        public int TexturesCount { get; set; }
    }

    public class UpdateStatistics
    {
        public int OneTimeLayerObjectsUpdating { get; set; }

        public int LayerObjectsUpdating { get; set; }

        public Average Ups = new Average();

        public Average UpdateTime = new Average();

        public int ObjectsUpdating { get; set; }

        public int ScriptsExecuting { get; set; }

        public int ObjectsChangeTransform { get; set; }

        public int ObjectsChanged { get; set; }
    }

    public class RenderingStatistics
    {
        public int EffectsSetCount { get; set; }

        public int BatchBuffersCount { get; set; }

        public int DrawCalls { get; set; }
        
        public int VertexBuffersRendered { get; set; }

        public int VertexBuffersPoolSize { get; set; }

        public int IndexBuffersPoolSize { get; set; }

        public int VertexBuffersConstructed { get; set; }

        public int IndexBuffersConstructed { get; set; }

        public Average Fps = new Average();

        public Average Batching = new Average();
    }
    
    /// <summary>
    /// Value sums the samples of the current block and Count counts them, while AValue is the
    /// average of the last finished block.
    /// </summary>
    public class Average
    {
        public int Count;
        public int Value;
        public int AValue;

        public void AddValue(int value)
        {
            // A block closes on the call after its eleventh sample: the eleven summed samples are
            // averaged with integer division, and the new sample starts the next block. For
            // example, eleven samples of 10 followed by one of 20 give AValue 10, Value 20 and
            // Count 1.
            if (Count > 10)
            {
                AValue = Value / Count;
                Value = value;
                Count = 1;
            }
            else
            {
                Value += value;
                Count++;
            }
        }

        public int GetValue()
        {
            // Count is 0 only before any sample, when Value is also 0. After that AValue is
            // returned, and it stays 0 until the first block closes.
            if (Count == 0)
                return Value;
            else
                return AValue;
        }
    }

    public class Profile
    {
        /// <summary>
        /// _time and _stack are pushed, popped and cleared together, so their tops always belong to
        /// the same open section.
        /// </summary>
        private readonly Stack<int> _time = new Stack<int>();
        public Dictionary<string, int> MethodsInfo = new Dictionary<string, int>();

        private readonly Average _renderFrame = new Average();
        public int RenderFrame
        {
            get { return _renderFrame.GetValue(); }
        }

        /// <summary>
        /// Start clears the name and time stacks and the totals, so a Push left open from a
        /// previous frame is dropped.
        /// </summary>
        public void Start()
        {
            _stack.Clear();
            _time.Clear();
            MethodsInfo.Clear();
        }

        private readonly Stack<string> _stack = new Stack<string>();
        private Average _updateFrame = new Average();

        public int UpdateFrame
        {
            get { return _updateFrame.GetValue(); }
        }

        public void Push(string methodName)
        {
            _time.Push(Environment.TickCount);
            _stack.Push(methodName);
        }

        public void Pop()
        {
            // A Pop without a matching Push is ignored.
            if (_stack.Count == 0)
                return;

            var methodName = _stack.Pop();
            int tick = Environment.TickCount;
            // TickCount is in milliseconds, so a 3 ms section adds 3000. A nested section's time
            // is also included in its parent's total.
            int microseconds = (tick - _time.Pop()) * 1000;

            if (MethodsInfo.ContainsKey(methodName))
                MethodsInfo[methodName] = MethodsInfo[methodName] + microseconds;
            else
                MethodsInfo.Add(methodName, microseconds);
        }

        public void Finish()
        {
            int microseconds;
            // Missing keys leave zero, and zero totals are skipped so that frames without these
            // sections do not pull the averages down.
            MethodsInfo.TryGetValue("RenderFrame", out microseconds);

            int update;
            MethodsInfo.TryGetValue("UpdateFrame", out update);

            if(microseconds != 0)
                _renderFrame.AddValue(microseconds);
            if(update != 0)
                _updateFrame.AddValue(update);
        }
    }
}
