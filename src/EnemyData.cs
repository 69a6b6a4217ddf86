/*
 * Enemy asset: display name, starting health, speed and prefab to spawn.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FILENAME", menuName = "EnemyData", order = 0)]
public class EnemyData : ScriptableObject
{
    public string enemyName;
    public int health;
    public float speed;
    public GameObject enemyPrefab;

}
