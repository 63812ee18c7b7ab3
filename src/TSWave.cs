/*
 * Serializable record of one wave's number, enemy count, spawn-rate range, first-spawn delay and
 * probabilities.
 */
using UnityEngine;

[System.Serializable]
public class TSWave  {
    public int nWave;
    public int nEnemies;
    public float spawnEnemyRateMin;
    public float spawnEnemyRateMax;
    public float timeToWaitFirstSpawn;
    public int[] enemyProb;
}
