/// <summary>
/// Inherits Scene unchanged; also the fallback when no scene type matches the starting level.
/// </summary>
public class Scene_Game : Scene
{
}
