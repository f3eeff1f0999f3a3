/*
 * Holds one serializable set of enemy spawn settings: prefabs, spawn effects and points, delay
 * range, enemy count limits, starting count and rate, and the waypoint groups they use.
 */
using System;
using UnityEngine;


[System.Serializable]
public class RandomMassEnemy
{
  public GameObject[] enemyPrefab;
  public GameObject respawnEffect;
  public AudioClip respawnSound;
  public float respawnVolume = 1.0f;
  public GameObject[] respawnPoint;
  public GameObject[] invSpawnPoint;
  public float respawnDelayMin;
  public float respawnDelayMax;
  public int minNumberOfEnemies = 12;
  public int maxNumberOfEnemies = 12;
  public int startRateEnemies = 6;
  public float respawnRate = 3.0f;
  
  // Let's order these to make multiple AutoWayPoint groups being used for enemies.
  public string[] waypointsGroupName = new string[]{"Shared"};

}
