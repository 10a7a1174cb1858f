/*
 * Six comparison modes: equal, not equal, less, less or equal, bigger, and bigger or equal.
 */
namespace BehaviorDesigner.Runtime.Tasks
{
    public enum NeedsCompare
    {
        EQUAL,
        NOT_EQUAL,
        LESS,
        LESS_OR_EQUAL,
        BIGGER,
        BIGGER_OR_EQUAL,
    }
}
