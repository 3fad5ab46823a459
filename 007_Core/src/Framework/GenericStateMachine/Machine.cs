/*
 * Runs a state machine one input at a time. Each Process call clears Next and Output, lets the
 * current state handle the shared Context, and then moves to the state it named in Next, or to
 * State.Error when none was named. Reset returns to Initial and replaces the Context, dropping any
 * stored entries.
 */
namespace Core.Framework.GenericStateMachine
{
    public abstract class Machine<T, T1>
    {
        protected Context Context;

        public State Initial
        {
            get;
            private set;
        }

        public State Current
        {
            get;
            private set;
        }

        public Machine(State initial)
        {
            Initial = initial;
            Reset();
        }

        public void Reset()
        {
            Current = Initial;
            Context = new Context();
        }

        public virtual T1 Process(T input)
        {
            Context.Input = input;
            Context.Next = null;
            Context.Output = null;
            Current.Handle(Context);
            Current = Context.Next ?? State.Error;
            return (T1)Context.Output;
        }

        public virtual T1 Process(object input)
        {
            Context.Input = input;
            Context.Next = null;
            Context.Output = null;
            Current.Handle(Context);
            Current = Context.Next ?? State.Error;
            return (T1)Context.Output;
        }

        public abstract object GetResult(T input);
    }
}
