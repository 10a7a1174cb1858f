/// <summary>
/// Inherits Scene unchanged, loading by its SCENE_ID value as build index.
/// </summary>
public class Scene_Update : Scene
{
}
