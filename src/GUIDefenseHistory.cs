/// <summary>
/// GUI element type with no members of its own beyond GUIElement.
/// </summary>
public class GUIDefenseHistory : GUIElement
{
}
