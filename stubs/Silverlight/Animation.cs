// Stand-in for Silverlight 4's System.Windows.Media.Animation: storyboards jump to their final values (headless, no frames).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;

namespace System.Windows.Media.Animation
{
    /// <summary>
    /// Imitates Silverlight animation without a clock. Begin sets each targeted property straight
    /// to its animation's final value and remembers the first old value per property so Stop can
    /// put it back. It raises Completed on a later dispatcher pass unless Begin or Stop ran again
    /// meanwhile.
    /// </summary>
    public enum EasingMode { EaseOut, EaseIn, EaseInOut }

    public interface IEasingFunction
    {
        double Ease(double normalizedTime);
    }

    public abstract class EasingFunctionBase : DependencyObject, IEasingFunction
    {
        protected EasingFunctionBase() { EasingMode = EasingMode.EaseOut; }
        public EasingMode EasingMode { get; set; }
        /// <summary>
        /// Silverlight eases along a curve that depends on the subclass and EasingMode, but here
        /// every easing function returns its input unchanged.
        /// </summary>
        public double Ease(double normalizedTime) { return normalizedTime; }
    }

    public class ElasticEase : EasingFunctionBase
    {
        public ElasticEase() { Oscillations = 3; Springiness = 3; }
        public int Oscillations { get; set; }
        public double Springiness { get; set; }
    }

    public struct KeyTime
    {
        private KeyTime(TimeSpan t) : this() { TimeSpan = t; }
        public TimeSpan TimeSpan { get; private set; }
        public static KeyTime FromTimeSpan(TimeSpan timeSpan) { return new KeyTime(timeSpan); }
        public static implicit operator KeyTime(TimeSpan timeSpan) { return new KeyTime(timeSpan); }
    }

    public struct RepeatBehavior
    {
        private readonly double count;
        private readonly TimeSpan? duration;
        private bool forever;
        public RepeatBehavior(double count) : this() { this.count = count; }
        public RepeatBehavior(TimeSpan duration) : this() { this.duration = duration; }
        public static RepeatBehavior Forever { get { return new RepeatBehavior { forever = true }; } }
        internal bool IsForever { get { return forever; } }
    }

    public abstract class Timeline : DependencyObject
    {
        protected Timeline() { BeginTime = TimeSpan.Zero; Duration = Duration.Automatic; RepeatBehavior = new RepeatBehavior(1); }
        public bool AutoReverse { get; set; }
        public TimeSpan? BeginTime { get; set; }
        public Duration Duration { get; set; }
        public RepeatBehavior RepeatBehavior { get; set; }
        public event EventHandler Completed;
        internal void RaiseCompleted() { if (Completed != null) Completed(this, EventArgs.Empty); }
        internal virtual bool FinalValue(object current, out object value) { value = null; return false; }
    }

    public sealed class TimelineCollection : PresentationFrameworkCollection<Timeline> { }

    [ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        private readonly Dictionary<Tuple<object, string>, Action> restore = new Dictionary<Tuple<object, string>, Action>();
        private int run;

        public Storyboard() { Children = new TimelineCollection(); }
        public TimelineCollection Children { get; private set; }

        public static void SetTarget(Timeline timeline, DependencyObject target) { timeline.SetAttached("Storyboard.Target", target); }
        public static void SetTargetName(Timeline element, string name) { element.SetAttached("Storyboard.TargetName", name); }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.SetAttached("Storyboard.TargetProperty", path); }

        public void Begin()
        {
            int me = ++run;
            // A storyboard that repeats forever sets no values here, where Silverlight would
            // animate it. Other storyboards ignore BeginTime and Duration.
            if (RepeatBehavior.IsForever) return;
            foreach (Timeline child in Children) Apply(child, this);
            Dispatcher.BeginInvoke(() =>
            {
                if (me == run) RaiseCompleted();
            });
        }

        public void Stop()
        {
            run++;
            Restore();
        }

        private void Restore()
        {
            foreach (Action a in restore.Values.ToList()) a();
            restore.Clear();
        }

        private void Apply(Timeline child, Storyboard parent)
        {
            Storyboard nested = child as Storyboard;
            if (nested != null)
            {
                if (!nested.RepeatBehavior.IsForever) foreach (Timeline t in nested.Children) Apply(t, nested);
                return;
            }
            object target = child.GetAttached("Storyboard.Target", null) ?? parent.GetAttached("Storyboard.Target", null);
            string name = (string)(child.GetAttached("Storyboard.TargetName", null) ?? parent.GetAttached("Storyboard.TargetName", null));
            PropertyPath path = (PropertyPath)(child.GetAttached("Storyboard.TargetProperty", null) ?? parent.GetAttached("Storyboard.TargetProperty", null));
            if (target == null && name != null) target = Resolve(name);
            if (target == null) throw new InvalidOperationException("Cannot resolve TargetName " + name + ".");
            if (path == null) throw new InvalidOperationException("Cannot resolve TargetProperty.");
            XamlMember member = XamlMember.Resolve(target, path.Path);
            object current = member.Get(), value;
            // Children that auto-reverse or repeat forever are skipped, so their targets keep
            // their current values.
            if (child.AutoReverse || child.RepeatBehavior.IsForever || !child.FinalValue(current, out value)) return;
            Tuple<object, string> key = Tuple.Create(member.Owner, member.Key);
            if (!restore.ContainsKey(key)) restore[key] = () => member.Set(current);
            if (value is string && member.Type != typeof(string) && member.Type != typeof(object)) value = XamlReader.Convert((string)value, member.Type, 0);
            member.Set(value);
        }

        private object Resolve(string name)
        {
            object found;
            return Scope != null && Scope.TryGetValue(name, out found) ? found : null;
        }
    }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public double? By { get; set; }
        public IEasingFunction EasingFunction { get; set; }

        internal override bool FinalValue(object current, out object value)
        {
            double start = From ?? Convert.ToDouble(current);
            value = To ?? (By.HasValue ? start + By.Value : start);
            return true;
        }
    }

    public abstract class DoubleKeyFrame : DependencyObject
    {
        public KeyTime KeyTime { get; set; }
        public double Value { get; set; }
    }

    public sealed class EasingDoubleKeyFrame : DoubleKeyFrame
    {
        public IEasingFunction EasingFunction { get; set; }
    }

    public sealed class DoubleKeyFrameCollection : PresentationFrameworkCollection<DoubleKeyFrame> { }

    [ContentProperty("KeyFrames")]
    public sealed class DoubleAnimationUsingKeyFrames : Timeline
    {
        public DoubleAnimationUsingKeyFrames() { KeyFrames = new DoubleKeyFrameCollection(); }
        public DoubleKeyFrameCollection KeyFrames { get; private set; }

        internal override bool FinalValue(object current, out object value)
        {
            DoubleKeyFrame last = KeyFrames.OrderBy(k => k.KeyTime.TimeSpan).LastOrDefault();
            value = last == null ? null : (object)last.Value;
            return last != null;
        }
    }

    public abstract class ObjectKeyFrame : DependencyObject
    {
        public KeyTime KeyTime { get; set; }
        public object Value { get; set; }
    }

    public sealed class DiscreteObjectKeyFrame : ObjectKeyFrame { }

    public sealed class ObjectKeyFrameCollection : PresentationFrameworkCollection<ObjectKeyFrame> { }

    [ContentProperty("KeyFrames")]
    public sealed class ObjectAnimationUsingKeyFrames : Timeline
    {
        public ObjectAnimationUsingKeyFrames() { KeyFrames = new ObjectKeyFrameCollection(); }
        public ObjectKeyFrameCollection KeyFrames { get; private set; }

        internal override bool FinalValue(object current, out object value)
        {
            ObjectKeyFrame last = KeyFrames.OrderBy(k => k.KeyTime.TimeSpan).LastOrDefault();
            value = last == null ? null : last.Value;
            return last != null;
        }
    }
}
