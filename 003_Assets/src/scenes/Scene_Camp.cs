/// <summary>
/// Empty Scene subclass, created by reflection from its matching SCENE_ID name.
/// </summary>
public class Scene_Camp : Scene
{
}
