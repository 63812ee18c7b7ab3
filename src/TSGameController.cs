using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The battle levels' controller: engage countdown, enemy waves, score and kills, power-up drops,
/// the continue pop-up and the game-over screen. The game is paused while either of them shows.
/// </summary>
public class TSGameController : MonoBehaviour {
    public static TSGameController s_Instance;
    /// <summary>
    /// Number of power-up types; TSPlayer sizes its power-up arrays with it.
    /// </summary>
    public static int nPowerUps = 4;

    public GameObject redShip;
    public GameObject blueShip;
    public GameObject redShipBase;
    public GameObject blueShipBase;
    public GameObject redFragate;
    public GameObject blueFragate;
    public float asteroidAlignToPlaneSpeed = 2.0f;
    public bool showingCountdownToEngage;
    public bool bossFrigateDestroyed;
    public int loosingCondition;
    /// <summary>
    /// originatorId of the ship lost last: 0 the red ship, 1 the blue one.
    /// </summary>
    public int loosingCondition2Player;
    public int enemyCounter;

    public TSWave[] waves;
    /// <summary>
    /// Enemy prefabs, weighted by each wave's enemyProb.
    /// </summary>
    public TSEnemy[] enemies;
    public Transform[] spawnPoints;
    public TSPickup pickup;
    public GameObject continuePopUp;
    public GameObject gameOverScreen;
    public float timeToEngage = 3.0f;
    /// <summary>
    /// A wave that has not ended after this many seconds gives way to the next one.
    /// </summary>
    public float antiBlockTime = 60.0f;
    public int score;
    /// <summary>
    /// Kills by originator.
    /// </summary>
    public int[] kills = new int[4];
    [HideInInspector]
    public List<TSBullet> frigateBullets = new List<TSBullet>();

    private int currentWave;
    private IEnumerator waveRoutine;
    private float antiBlockTimer;
    private float lastPowerUpTime = -TSCommons.PWRUP_COLDDOWN;
    private bool anotherTry = true;

    void Awake() {
        s_Instance = this;
    }

    void Start() {
        StartCoroutine(CountdownToEngage());
    }

    IEnumerator CountdownToEngage() {
        showingCountdownToEngage = true;
        yield return new WaitForSeconds(timeToEngage);
        showingCountdownToEngage = false;
        redShip.GetComponent<TSPlayer>().InitShootingSystem();
        blueShip.GetComponent<TSPlayer>().InitShootingSystem();
        StartWave(0);
    }

    /// <summary>
    /// Past the last wave, the last one repeats.
    /// </summary>
    void StartWave(int waveIndex) {
        if (waveRoutine != null) {
            StopCoroutine(waveRoutine);
        }
        currentWave = Mathf.Min(waveIndex, waves.Length - 1);
        ResetAntiBlockSystem();
        waveRoutine = SpawnWave(waves[currentWave]);
        StartCoroutine(waveRoutine);
    }

    IEnumerator SpawnWave(TSWave wave) {
        yield return new WaitForSeconds(wave.timeToWaitFirstSpawn);
        for (int i = 0; i < wave.nEnemies; i++) {
            while (GameInPause()) {
                yield return null;
            }
            SpawnEnemy(wave);
            yield return new WaitForSeconds(Random.Range(wave.spawnEnemyRateMin, wave.spawnEnemyRateMax));
        }
        while (FindObjectsOfType<TSEnemy>().Length > 0) {
            yield return null;
        }
        StartWave(currentWave + 1);
    }

    /// <summary>
    /// The prefab is drawn by the wave's enemyProb weights, one per prefab; the spawn point at random.
    /// </summary>
    void SpawnEnemy(TSWave wave) {
        int total = 0;
        for (int i = 0; i < wave.enemyProb.Length; i++) {
            total += wave.enemyProb[i];
        }
        int pick = Random.Range(0, total);
        int prefab = 0;
        while (pick >= wave.enemyProb[prefab]) {
            pick -= wave.enemyProb[prefab];
            prefab++;
        }
        Transform spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)];
        Instantiate(enemies[prefab], spawnPoint.position, spawnPoint.rotation);
    }

    void Update() {
        if (waveRoutine == null || GameInPause()) {
            return;
        }
        antiBlockTimer += Time.deltaTime;
        if (antiBlockTimer > antiBlockTime) {
            StartWave(currentWave + 1);
        }
    }

    public int GetCurrentWave() {
        return waves[currentWave].nWave;
    }

    public bool GameInPause() {
        return continuePopUp.activeSelf || gameOverScreen.activeSelf;
    }

    public void AddPoints(int points) {
        score += points;
    }

    /// <summary>
    /// -1 credits nobody; every kill counts in TSCommons' total.
    /// </summary>
    public void IncrementNumberOfKills(int originator) {
        if (originator >= 0 && originator < kills.Length) {
            kills[originator]++;
        }
        TSCommons.instance.IncrementTotalKills();
    }

    /// <summary>
    /// At most one drop every TSCommons.PWRUP_COLDDOWN seconds; the type is drawn at random.
    /// </summary>
    public void DropPowerUp(Vector3 position, Quaternion rotation, int direction) {
        if (Time.time - lastPowerUpTime < TSCommons.PWRUP_COLDDOWN) {
            return;
        }
        lastPowerUpTime = Time.time;
        TSPickup newPickup = (TSPickup)Instantiate(pickup, position, rotation);
        newPickup.InitPowerUpContent(Random.Range(0, nPowerUps), TSPickup.DEFAULT_LEVEL, direction);
    }

    public void SetCameraShakePower(float power) {
        Camera.main.GetComponent<TSCameraShake>().shake = power;
    }

    public void DestroyAllEnemies() {
        foreach (TSEnemy enemy in FindObjectsOfType<TSEnemy>()) {
            enemy.ForceDestroyEnemy();
        }
    }

    /// <summary>
    /// Destroys the bullets the frigate's turrets fired, and no others.
    /// </summary>
    public void DestroyFrigateBullets() {
        foreach (TSBullet frigateBullet in frigateBullets) {
            if (frigateBullet) {
                Destroy(frigateBullet.gameObject);
            }
        }
        frigateBullets.Clear();
    }

    public void ResetAntiBlockSystem() {
        antiBlockTimer = 0.0f;
    }

    /// <summary>
    /// One continue a game.
    /// </summary>
    public bool WeHaveAnotherTry() {
        return anotherTry;
    }

    public void ShowContinuePopUp() {
        continuePopUp.SetActive(true);
    }

    /// <summary>
    /// The continue pop-up's Continue button: uses the try and brings the lost ship back firing.
    /// </summary>
    public void ContinueGame() {
        anotherTry = false;
        continuePopUp.SetActive(false);
        TSPlayer ship = (loosingCondition2Player == 0 ? redShip : blueShip).GetComponent<TSPlayer>();
        ship.ResetShip();
        ship.SetInvunerable(false);
        ship.StartShooting();
    }

    /// <summary>
    /// Also the continue pop-up's other button. In the two-player level the side that did not lose
    /// wins.
    /// </summary>
    public void ShowGameOverScreen() {
        continuePopUp.SetActive(false);
        gameOverScreen.SetActive(true);
        TSCommons.instance.IncrementTheNumberOfPlays();
        if (Application.loadedLevelName == "TSTwoPlayers") {
            if (loosingCondition2Player == 0) {
                TSCommons.instance.IncrementBlueVictories();
            }
            else {
                TSCommons.instance.IncrementRedVictories();
            }
        }
    }
}
