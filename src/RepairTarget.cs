/// <summary>
/// What a repair card restores: the robot's integrity or its speed.
/// </summary>
public enum RepairTarget
{
    INTEGRITY,
    SPEED
}
