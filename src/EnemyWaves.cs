using UnityEngine;

/// <summary>
/// An enemy pool is a group of enemies that will be used in later waves
/// </summary>
[System.Serializable]
public class EnemyPool
{
    public string poolID;
    /// <summary>
    /// Entries are enemy identifiers drawn from when a wave uses this pool.
    /// </summary>
    public string[] enemies;
}

[System.Serializable]
public class WaveSetup
{
    public float delayBetweenEnemySpawns;
    /// <summary>
    /// Each entry should match a poolID in EnemyWaves.pools.
    /// </summary>
    public string[] poolIDs;
}

[System.Serializable]
public class EnemyWaves
{
    public EnemyPool[] pools;
    public WaveSetup[] waves;
}
