using UnityEngine;

/// <summary>
/// Spawns one sub-wave: up to limit enemies, one on every odd clock tick, all from one random spawn
/// point chosen in Start.
/// </summary>
public class Wave : MonoBehaviour
{
    private int limit;
    private int amount;
    private EnemyData enemyData;
    private Transform spawnPos;
    private SpawnPoint spawnPoint;
    private int waveIndex;

    void Start()
    {
        Clock.onTick += SpawnEnemy;
        var randomPoint = WaveManager.Instance.GetRandomSpawnPoint();
        spawnPos = randomPoint.transform;
        spawnPoint = randomPoint.GetComponent<SpawnPoint>();
    }

    public void FillData(EnemyData enemyData, int limit)
    {
        this.enemyData = enemyData;
        this.limit = limit;
        waveIndex = WaveManager.Instance.waveCounter;
    }

    private void SpawnEnemy()
    {
        // Once limit is reached, the next tick starts the following sub-wave of this wave, unless a
        // newer wave has begun, and destroys this one. A limit of 0 ends the wave on its first tick.
        if (amount >= limit)
        {
            EndWave();
            return;
        }
        
        if (Clock.TicksElapsed %2 == 0)
        {
            return;
        }
        
        var obj = Instantiate(enemyData.enemyPrefab, spawnPos.position, Quaternion.identity);
        obj.GetComponent<Enemy>().FillData(enemyData, spawnPoint);
        amount++;
    }

    private void EndWave()
    {
        if (waveIndex == WaveManager.Instance.waveCounter)
        {
            WaveManager.Instance.ContinueWave();
        }
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // Clock.onTick is static, so without this a destroyed wave would keep receiving ticks.
        Clock.onTick -= SpawnEnemy;
    }
}
