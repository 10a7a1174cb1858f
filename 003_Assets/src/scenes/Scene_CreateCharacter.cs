/// <summary>
/// Inherits Scene unchanged; renaming it breaks the lookup from SCENE_ID.Scene_CreateCharacter.
/// </summary>
public class Scene_CreateCharacter : Scene
{
}
