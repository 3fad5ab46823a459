/*
 * Run states of a generic state machine; Idle is explicitly zero.
 */
namespace Core.Framework.Threading
{
    public enum GenericStateMachineCondition
    {
        Idle = 0,
        Complete,
        Abort,
        Continuing
    }
}
