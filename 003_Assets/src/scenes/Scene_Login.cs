/// <summary>
/// Inherits Scene unchanged; its name must equal its SCENE_ID member for reflection.
/// </summary>
public class Scene_Login : Scene
{
}
