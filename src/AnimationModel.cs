using System;

/// <summary>
/// One row of the "animations" table: an animation of a unit, named "&lt;unit Name&gt;_&lt;anim&gt;"
/// (for example "Guardian_attack"). ExportName is the prefix of its sprite frames, ActionFrame the
/// frame at which the action (the hit of an attack) happens.
/// </summary>
[Serializable]
public class AnimationModel : BaseModel<AnimationModel>
{
    public string Name;
    public string ExportName;
    public int ActionFrame;
    public bool Looping;
}
