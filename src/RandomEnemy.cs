/*
 * Serializable settings record of enemy prefabs, spawn effects, spawn points, delays and grid
 * layout; it holds no logic of its own.
 */
using UnityEngine;

/// <summary>
/// Lets Unity serialize these fields and show them in the Inspector when this class is a field of a
/// component.
/// </summary>
[System.Serializable]
public class RandomEnemy
{
    public GameObject[] enemyPrefab;
    public GameObject respawnEffect;
    public AudioClip respawnSound;
    public float respawnVolume = 1f;
    public GameObject[] respawnPoint;
    public GameObject[] invSpawnPoint;

    public float respawnDelayMin;
    public float respawnDelayMax;
    public float radius = 5f;
    public bool spawnInGrid;
    public int gridX = 3;
    public int gridY = 2;
    public float spacing = 5f;
    public string[] waypointsGroupName = { "Shared" };
}
