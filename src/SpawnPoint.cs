/// <summary>
/// A path whose first point is where a wave's enemies appear.
/// </summary>
public class SpawnPoint : Path
{
}
