/// <summary>
/// Empty MonoBehaviour with no members, so attaching it adds no behaviour.
/// </summary>
public class UnitButton : UnityEngine.MonoBehaviour {
}
