/// <summary>
/// Inherits Scene unchanged; SceneMgr sets its additive field to the scene loaded next.
/// </summary>
public class Scene_Loading : Scene
{
}
