/*
 * Base for keyframe animations on a visual object. Frames are kept sorted by time. Start registers
 * the component with the scene's update list, and each Update adds its time step to ActualTime
 * after applying the frame for the time reached so far. ApplyFrame finds the frames on either side
 * of a time and passes blend weights to the subclass's InterpolateFrame. A single
 * ScriptCommandState is shared by every start: Start marks it executing, and finishing or stopping
 * clears it and releases the interaction lock. Frame edits are wrapped in package before and after
 * events, and entering a new frame fires its sound and CloseIn script once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Branonia.Framework.Localization;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Script;
using Branonia.Framework.Engine.Serialization.Attributes;

namespace Branonia.Framework.Objects.Models.Components.Animations
{
    public abstract class BasicAnimation: ObjectComponent<VisualObject>
    {
        #region Селекция фрейма

        /// <summary>
        /// Обработчик события изменения выбранного фрейма
        /// </summary>
        public EventHandler SelectionChanged;
        /// <summary>
        /// The setter raises SelectionChanged on every assignment, even when the same frame is
        /// assigned again.
        /// </summary>
        private BasicAnimationFrame _selected;

        /// <summary>
        /// Выбранный фрейм
        /// </summary>
        [Browsable(false)]
        public BasicAnimationFrame Selected
        {
            get => _selected;

            set
            {
                _selected = value;
                if (SelectionChanged != null) {
                    SelectionChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Выбрать фрейм переопределяемый метод
        /// </summary>
        /// <param name="newSelection">Выбранный фрейм</param>
        public virtual void DoSelectFrame(BasicAnimationFrame newSelection) {
        }

        /// <summary>
        /// Выбрать фрейм
        /// </summary>
        public void SelectFrame(BasicAnimationFrame newSelection) {
            // Order: the field and event are set first, then the subclass hook runs, then the
            // source object is marked changed.
            Selected = newSelection;
            DoSelectFrame(newSelection);
            Source.RiseChanged();
        }

        #endregion

        #region Фреймы

        /// <summary>
        /// Добавить фрейм
        /// </summary>
        /// <param name="time">Время фрейма, если не указано время, то оно расчитывется автоматически</param>
        public BasicAnimationFrame AddFrame(float time = Single.NaN)
        {
            if (Frames == null) {
                Frames = new List<BasicAnimationFrame>();
            }

            // With no explicit time, a frame is placed 0.1 after the current last frame, which is
            // the latest one because the list is kept sorted. Example: last frame at 0.4 gives
            // 0.5; an empty list gives 0.
            if (float.IsNaN(time)) {
                var lastFrame = Frames.LastOrDefault();
                if (lastFrame == null) {
                    time = 0;
                }
                else {
                    time = lastFrame.Time + 0.1f;
                }
            }

            var result = DoCreateFrame(time);
            // The new frame copies its initial values from the animated object before listeners
            // are told it is being added.
            result.Update(Source);
            Package.RiseEvents<object>(this, result, Package.Delegate.Others.Add, Package.Delegate.Others.AddOrRemove);
            Frames.Add(result);
            // Re-sorting assigns a new list instance to Frames, so references to the old list go
            // stale after each add or remove.
            FillFramesDictionary();
            Package.RiseEvents<object>(this, result, Package.Delegate.Others.Added, Package.Delegate.Others.AddedOrRemoved);
            return result;
        }

        /// <summary>
        /// Обновить поля фрейма
        /// </summary>
        public void UpdateFrame(BasicAnimationFrame frame)
        {
            Package.RiseEvents<object>(this, frame, Package.Delegate.Others.Change);
            frame.Update(Source);
            Package.RiseEvents<object>(this, frame, Package.Delegate.Others.Changed);
        }

        /// <summary>
        /// Удалить фрейм
        /// </summary>
        public void RemoveFrame(BasicAnimationFrame frame)
        {
            Package.RiseEvents<object>(this, frame, Package.Delegate.Others.Remove, Package.Delegate.Others.AddOrRemove);
            // Frames has no Equals override, so removal matches by reference. If the frame is not
            // in the list, nothing is removed, but both events are still raised.
            Frames.Remove(frame);
            FillFramesDictionary();
            Package.RiseEvents<object>(this, frame, Package.Delegate.Others.Removed, Package.Delegate.Others.AddedOrRemoved);
        }
        /// <summary>
        /// Кадры анимации
        /// </summary>
        public List<BasicAnimationFrame> Frames = new List<BasicAnimationFrame>();

        #endregion
        #region Ресурсы

        public override IEnumerable<Resource> GetResources() {
            var result = new List<Resource>();
            foreach (BasicAnimationFrame frame in Frames) {
                if (frame.Sound != null) {
                    // Renew may replace SoundInternal, so the frame's Sound is read again
                    // afterwards and the renewed resource is the one returned.
                    Resource.Renew(ref frame.SoundInternal, Source.Package);
                    result.Add(frame.Sound);
                }
            }
            return result;
        }

        #endregion

        #region События

        /// <summary>
        /// Объект изменился
        /// </summary>
        public virtual void Change()
        {
            // With RiseEvents false, playback still interpolates, but the source is not notified
            // of changes.
            if (RiseEvents)
                Source.RiseChanged();
        }

        private bool _riseEvents = true;

        [BranoniaPropertyIgnore]
        public bool RiseEvents
        {
            get => _riseEvents;
            set
            {
                _riseEvents = value;
            }
        }

        #endregion

        #region Выполнение анимации

        /// <summary>
        /// Start allways performed
        /// </summary>
        public virtual void OnStart() {
            // Clearing the last event frame lets the first frame reached after a start fire its
            // sound and script again.
            _lastFrame = null;
        }

        /// <summary>
        /// Stop allways performed
        /// </summary>
        public virtual void OnFinish()
        {
            // Called on natural end and on every Stop, so listeners polling the state returned by
            // StartAsync see IsExecuting turn false.
            _startState.IsExecuting = false;
            Source.InteractionsLock = false;
        }

        /// <summary>
        /// Frame whose sound and script fired most recently; ApplyFrame compares against it so each
        /// frame fires once per entry.
        /// </summary>
        private BasicAnimationFrame _lastFrame;
        public bool StaticTime = false;

        #region Задать кадр

        /// <summary>
        /// Применить анимацию
        /// </summary>
        /// <param name="time">Какое время анимации показать</param>
        public void ApplyFrame(float time, bool playsScriptsAndSounds = true) {
            // Frames must be sorted by time. The loop keeps the last frame with Time <= time and
            // the frame after it, or that same frame if it is the last. Example with frames at 0,
            // 1 and 2: time 1.5 gives 1 and 2; time 3 gives 2 and 2; time -1 breaks at once and
            // falls back to the first frame.
            BasicAnimationFrame lastFrame = null;
            BasicAnimationFrame nextFrame = null;

            for (var i = 0; i < Frames.Count; i++) {
                BasicAnimationFrame frame = Frames[i];
                if (frame.Time > time)
                    break;
                lastFrame = frame;
                nextFrame = i == Frames.Count - 1 ? frame : Frames[i + 1];
            }

            if (lastFrame == null || nextFrame == null) {
                lastFrame = nextFrame = Frames.FirstOrDefault();
            }

            // An empty animation uses the shared Empty frame, so subclasses still receive a call
            // with both frames non-null.
            if (lastFrame == null) {
                lastFrame = nextFrame = BasicAnimationFrame.Empty;
            }

            var deltaTime = nextFrame.Time - lastFrame.Time;

            float stepTo = 1f;
            var stepFrom = 0f;
            // Between two distinct frames, progress is (time - last.Time) / deltaTime, for example
            // (1.5 - 1) / 1 = 0.5, eased by the last frame's interpolator.
            if (!MathF.Equal(deltaTime, 0f, MathF.EqualEpsilon)) {
                stepTo = lastFrame.Interpolator.Interpolate((time - lastFrame.Time) / deltaTime);
                stepFrom = 1f - stepTo;
            }
            else {
                // When both frames coincide, progress comes from OverrideDuration instead. This is
                // how frameless animations such as the alpha fade advance. If that duration is
                // zero too, stepTo stays 1 and the frame is applied fully.
                var duration = OverrideDuration;
                if (!MathF.Equal(duration, 0f, MathF.EqualEpsilon)) {
                    stepTo = lastFrame.Interpolator.Interpolate(time / duration);
                    stepFrom = 1f - stepTo;
                }
            }

            InterpolateFrame(time, lastFrame, nextFrame, stepFrom, stepTo);
            Change();
            // When reversed, time runs backwards, so the frame being entered is the upper one of
            // the pair.
            BasicAnimationFrame eventFrame = Reversed ? nextFrame : lastFrame;
            if (eventFrame != _lastFrame) {
                if (eventFrame.Sound != null && playsScriptsAndSounds)
                    Package.SoundPlayer.PlayEffect(eventFrame.Sound, false);
                if (eventFrame.CloseIn != null && playsScriptsAndSounds) {
                    ((EventAnimationFrame) eventFrame.CloseIn).Rise(Source);
                }
            }
            // Recorded even when playsScriptsAndSounds is false, so a frame that was passed
            // silently does not fire on the next call.
            _lastFrame = eventFrame;
        }

        public abstract
            BasicAnimationFrame DoCreateFrame(float time);

        public abstract
            void InterpolateFrame(float time, BasicAnimationFrame from, BasicAnimationFrame to, float fromK, float toK);

        #endregion

        [Browsable(false)]
        public float ActualTime { get; private set; }

        /// <summary>
        /// Вычисляет продолжительность 
        /// анимации в секундах исходя из таймингов ключевых кадров.
        /// </summary>
        public float GetFillTime()
        {
            // A positive OverrideDuration takes precedence over the last frame's time; with
            // neither, the result is 0.
            var time = 0f;
            if (OverrideDuration > 0)
            {
                time = OverrideDuration;
            }
            else if (Frames.Count > 0)
            {
                var f = Frames.Last();
                time = f.Time;
            }
            return time;
        }

        [Browsable(true)]
        [PropertyEditorCategory("Basic animation")]
        [PropertyEditorDescription("UpdateInvisible description")]
        [PropertyEditorDisplayName("UpdateInvisible")]
        public bool UpdateInvisible { get; set; }

        /// <summary>
        /// time is the step since the previous call. The frame applied is for the ActualTime
        /// reached before this step is added.
        /// </summary>
        public override void Update(float time)
        {
            // Hidden objects are not advanced unless UpdateInvisible is set; their ActualTime
            // simply waits.
            if (!UpdateInvisible) {
                var visualObject = Object as VisualObject;
                if (visualObject != null && (!visualObject.IsVisible))
                    return;
            }

            var duration = 0f;
            if (Frames.Count > 0) {
                BasicAnimationFrame f = Frames.Last();
                duration = f.Time;
            }
            if (OverrideDuration > 0)
                duration = OverrideDuration;

            // Past the end, a looping animation wraps: duration 2 and ActualTime 2.3 continue from
            // 0.3. A non-looping one unregisters, shows its final frame (frame 0 when reversed)
            // and finishes.
            if (ActualTime > duration) {
                if (Circled) {
                    ActualTime %= duration;
                }
                else {
                    RemoveUpdateObject();
                    ActualTime = duration;
                    if (Reversed)
                        ActualTime = 0f;
                    ApplyFrame(ActualTime);
                    OnFinish();
                    return;
                }
            }

            // Reversal maps time only for this ApplyFrame call, and the forward value is restored
            // so the end check keeps working. Example: duration 2 and ActualTime 0.5 apply time
            // 1.5.
            var realTime = ActualTime;
            if (Reversed)
                ActualTime = duration - ActualTime;
            ApplyFrame(ActualTime);
            ActualTime = realTime;
            ActualTime += time;
        }

        private void AddUpdateObject()
        {
            Source.Scene.AddUpdateObject(this);
        }

        private void RemoveUpdateObject()
        {
            Source.Scene.RemoveUpdateObject(this);
        }

        [Browsable(false)]
        public bool Executing => _startState.IsExecuting;

        /// <summary>
        /// One state object is reused across starts, so StartAsync and GetState return the same
        /// instance each time.
        /// </summary>
        private readonly ScriptCommandState _startState = new ScriptCommandState();

        /// <summary>
        /// Сортировка фреймов
        /// </summary>
        private void FillFramesDictionary()
        {
            // OrderBy is stable, so frames with equal times keep their relative order.
            // ApplyFrame's search depends on this ascending order.
            Frames = Frames.OrderBy(f => f.Time).ToList();
        }

        /// <summary>
        /// Старт воспроизведения анимации
        /// </summary>
        [Browsable(true)]
        public ScriptCommandState StartAsync()
        {
            Start();
            return _startState;
        }

        /// <summary>
        /// Старт воспроизведения анимации с нуля
        /// </summary>
        [Browsable(true)]
        public void Start()
        {
            // The state is marked executing and the lock set before registering; OnStart runs last
            // so subclasses see the reset time and sorted frames.
            _startState.IsExecuting = true;
            Source.InteractionsLock = BlockInteractions;
            FillFramesDictionary();
            ActualTime = 0f;
            AddUpdateObject();
            OnStart();
        }

        /// <summary>
        /// Получить состояние анимации
        /// </summary>
        public ScriptCommandState GetState()
        {
            return _startState;
        }

        /// <summary>
        /// Остановка воспроизведения анимации
        /// </summary>
        [Browsable(true)]
        public void Stop()
        {
            // No frame is applied, so the object keeps whatever look it had when stopped.
            ActualTime = 0f;
            RemoveUpdateObject();
            OnFinish();
        }

        /// <summary>
        /// Remove animation from sync updates list and to do OnFinish event
        /// </summary>
        [Browsable(true)]
        public void Stop(bool rollToFirstFrame)
        {
            // Rolling back applies frame 0 after OnFinish and can fire that frame's sound and
            // CloseIn script.
            ActualTime = 0f;
            RemoveUpdateObject();
            OnFinish();
            if (rollToFirstFrame)
                ApplyFrame(0);
        }

        /// <summary>
        /// Пауза анимации
        /// </summary>
        [Browsable(true)]
        public void Pause()
        {
            // ActualTime and the executing state are kept, so Resume continues from the same
            // point.
            RemoveUpdateObject();
        }

        /// <summary>
        /// Возобновить анимацию с остановки
        /// </summary>
        [Browsable(true)]
        public void Resume()
        {
            AddUpdateObject();
        }

        /// <summary>
        /// Старт воспроизведения анимации с указанного времени
        /// </summary>
        [Browsable(true)]
        public void StartFrom(float time)
        {
            // Unlike Start, this does not sort frames, set the executing state or the interaction
            // lock, or clear the last event frame.
            ActualTime = time;
            AddUpdateObject();
        }

        public void Build()
        {
        }
        #endregion

        #region Circled

        /// <summary>
        /// Циклическое воспроизведение анимации.
        /// </summary>
        [Browsable(true)]
        [PropertyEditorCategory("Basic animation")]
        [PropertyEditorDisplayName("Circled")]
        [PropertyEditorDescription("Circled description")]
        public bool Circled { get; set; }

        #endregion

        #region Reversed

        /// <summary>
        /// В обратном порядке
        /// </summary>
        [Browsable(true)]
        [PropertyEditorCategory("Basic animation")]
        [PropertyEditorDisplayName("Reversed")]
        [PropertyEditorDescription("Reversed description")]
        public bool Reversed { get; set; }

        #endregion
        #region Interactions - рабоыают перекрывая друг друга

        /// <summary>
        /// Блокировать взаимодействия с объектом
        /// </summary>
        [Browsable(true)]
        [PropertyEditorCategory("Basic animation")]
        [PropertyEditorDisplayName("BlockInteractions")]
        [PropertyEditorDescription("BlockInteractions description")]
        public bool BlockInteractions { get; set; }

        #endregion

        /// <summary>
        /// Zero means the length comes from the frames; subclasses return a positive value to set a
        /// fixed length.
        /// </summary>
        [Browsable(false)]
        public virtual float OverrideDuration => 0f;

        [Browsable(false)]
        public float Length => 0f;
    }
}
