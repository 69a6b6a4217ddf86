/*
 * Asset listing one wave's sub-waves, which WaveManager spawns in list order.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "FILENAME", menuName = "WaveData", order = 0)]
public class WaveData : ScriptableObject
{
    public List<SubWaveData> subWaves;
}
