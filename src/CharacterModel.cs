/// <summary>
/// Declares a serializable model type with no members beyond BaseModel's.
/// </summary>
[System.Serializable]
public class CharacterModel : BaseModel<CharacterModel>
{
}
