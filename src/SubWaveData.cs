/// <summary>
/// One part of a wave: which enemy and how many of it.
/// </summary>
[System.Serializable]
public class SubWaveData
{
    public EnemyData enemyData;
    public int amount;
}
