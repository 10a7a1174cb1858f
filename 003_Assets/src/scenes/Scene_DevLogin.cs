/// <summary>
/// Inherits all behaviour from Scene_Login and adds no members of its own.
/// </summary>
public class Scene_DevLogin : Scene_Login
{
}
