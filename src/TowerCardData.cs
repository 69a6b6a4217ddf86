using UnityEngine;

[CreateAssetMenu(fileName = "FILENAME", menuName = "TowerCard", order = 0)]
public class TowerCardData : CardData
{
    public int damage;
    public float range;
    /// <summary>
    /// 0 for a tower that does not slow; otherwise the factor passed to Enemy.SlowDown.
    /// </summary>
    public float slowDown;
    public GameObject towerPrefab;
}
