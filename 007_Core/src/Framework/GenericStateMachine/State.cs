/*
 * Base for machine states, with two shared singletons. Error handles each input by naming itself
 * as Next, so a machine that reaches it stays there. Complete does nothing, so Machine.Process
 * finds Next null and moves on to Error.
 */
namespace Core.Framework.GenericStateMachine
{
    public abstract class State
    {
        public static readonly State Error = new ErrorState();
        public static readonly State Complete = new CompleteState();
        private sealed class ErrorState : State
        {
            public override void Handle(IContext context)
            {
                context.Next = this;
            }

            public override int GetHashCode()
            {
                return GetType().GetHashCode();
            }

            public override bool Equals(object obj)
            {
                return obj is ErrorState;
            }

        }

        private sealed class CompleteState : State
        {
            public override void Handle(IContext context)
            {

            }
        }

        public abstract void Handle(IContext context);

        protected State()
        { }
    }
}
