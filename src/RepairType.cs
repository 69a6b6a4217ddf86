/// <summary>
/// Declares no named values, so its default value is just 0.
/// </summary>
public enum RepairType
{
}
