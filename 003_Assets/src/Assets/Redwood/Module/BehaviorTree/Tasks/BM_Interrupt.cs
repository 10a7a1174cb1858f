/*
 * A serializable composite task type that adds no members of its own to BM_Composite.
 */
namespace BehaviorDesigner.Runtime.Tasks
{
[System.Serializable]
public class BM_Interrupt : BM_Composite
{
}
}
