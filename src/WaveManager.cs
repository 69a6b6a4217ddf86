/*
 * Singleton that schedules enemy waves from Clock ticks. StartGame creates the first wave and
 * subscribes Tick, which creates another wave every waveTickAmount ticks counted from the start.
 * Each wave runs its sub-waves one at a time: ContinueWave spawns a wavePrefab carrying the next
 * sub-wave's enemy data and count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WaveManager : MonoBehaviour
{
    public GameObject enemyPrefab;
    public GameObject wavePrefab;
    public List<GameObject> spawnPoints;
    public List<WaveData> waves;
    public int startGameTick;
    public int waveCounter;
    public int subWaveCounter;
    private int waveTickAmount = 50;

    public static WaveManager Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        else
        {
            Instance = this;
            // Starts at -1 so that the first CreateWave uses waves[0].
            waveCounter = -1;
        }
    }

    public void StartGame()
    {
        Instance.CreateWave(true);
        startGameTick = Clock.TicksElapsed;
        Clock.onTick += Tick;
    }

    private void OnDestroy()
    {
        Clock.onTick -= Tick;
    }

    private void Tick()
    {
        // Example: with a start at tick 100 and an interval of 50, waves come at ticks 150, 200
        // and so on. After the interval changes to 65, the next wave comes at the next multiple of
        // 65 past 100.
        if ((Clock.TicksElapsed - startGameTick) % waveTickAmount == 0)
        {
            CreateWave();
        }
    }

    public void CreateWave(bool noDraw = false)
    {
        subWaveCounter = 0;
        waveCounter++;
        if (!noDraw)
        {
            CardManager.Instance.Draw(3);
        }

        if (waveCounter == 5)
        {
            waveTickAmount = 65;
        }

        if (waveCounter == 6)
        {
            waveTickAmount = 35;
        }

        // When waveCounter reaches 10, Tick is unsubscribed and no more timed waves are made.
        if (waveCounter == 10)
        {
            Clock.onTick -= Tick;
        }

        ContinueWave();
    }

    public void ContinueWave()
    {
        // Past the last sub-wave this returns without spawning anything.
        if (subWaveCounter > waves[waveCounter].subWaves.Count - 1)
        {
            return;
        }
        var wave = Instantiate(wavePrefab, transform);
        var subWaveData = waves[waveCounter].subWaves[subWaveCounter];
        wave.GetComponent<Wave>().FillData(subWaveData.enemyData, subWaveData.amount);
        subWaveCounter += 1;
    }

    public GameObject GetRandomSpawnPoint()
    {
        var random = new System.Random();
        var randomIndex = random.Next(spawnPoints.Count);
        return spawnPoints[randomIndex];
    }
}
