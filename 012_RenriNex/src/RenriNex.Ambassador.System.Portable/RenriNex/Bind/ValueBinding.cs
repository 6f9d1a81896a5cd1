/*
 * Keeps two value providers in step in both directions. The target first takes the source's value
 * and maximum length, and from then on a change on either side is written to the other. Two
 * counters stop each write from echoing back. The target is held only weakly, so once it has been
 * collected the next source event disposes the source.
 */
using System;

namespace RenriNex.Bind
{
	/**
	 * Eine bidirektionale 1:1 Bindung zwischen zwei WertProvibern
	 */
    public class ValueBinding
    {
        private readonly WeakReference weakTarget;
        private readonly ObjectAccess.IValueProvider source;
        private int suppressUpdateSource;
        private int suppressUpdateTarget;

        public ValueBinding(ObjectAccess.IValueProvider target, ObjectAccess.IValueProvider source)
        {
            target.Value = source.Value;
            target.MaxLength = source.MaxLength;

            weakTarget = new WeakReference(target);
            this.source = source;

            target.ValueChanged += (sender, e) =>
            {
                var t = (ObjectAccess.IValueProvider)weakTarget.Target;
                if (t != null)
                {
                    // Writing the source raises its ValueChanged. The raised counter makes that
                    // handler skip copying the same value back into the target.
                    if (suppressUpdateSource == 0 && source.Value != t.Value)
                    {
                        suppressUpdateTarget++;
                        source.Value = t.Value;
                        suppressUpdateTarget--;
                    }
                }
                else
                {
                    source.Dispose();
                }
            };

            source.ValueChanged += (sender, e) =>
            {
                var t = (ObjectAccess.IValueProvider)weakTarget.Target;
                if (t != null)
                {
                    if (suppressUpdateTarget == 0 && t.Value != source.Value)
                    {
                        suppressUpdateSource++;
                        t.Value = source.Value;
                        suppressUpdateSource--;
                    }
                }
                else
                {
                    source.Dispose();
                }
            };
        }
    }
}
