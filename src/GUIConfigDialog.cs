/// <summary>
/// Dialog content type that adds no members to GUIDialogContent.
/// </summary>
public class GUIConfigDialog : GUIDialogContent
{
}
