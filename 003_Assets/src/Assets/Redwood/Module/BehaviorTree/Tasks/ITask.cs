/*
 * A contract for a task that reports whether it succeeded and can get or set its parent Task.
 */
namespace BehaviorDesigner.Runtime.Tasks
{
public interface ITask
{
    Task GetParent();
    void SetParent(Task parent);
    bool IsSuccess();
}
}
