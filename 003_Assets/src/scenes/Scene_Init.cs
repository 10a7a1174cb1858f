/// <summary>
/// Inherits Scene unchanged, so EndScene does nothing and LoadScene uses its ID.
/// </summary>
public class Scene_Init : Scene
{
}
