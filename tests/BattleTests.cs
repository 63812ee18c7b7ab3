/*
 * Plays the battle scenes TSMain and TSTwoPlayers frame by frame and checks game flow, ships,
 * bullets, missiles, enemies, frigate, asteroids, power-ups and touch steering. Start, Get,
 * Active, Host and prefs come from EngineTest: Start loads a scene, Host advances time, injects
 * touches and sets the device, and prefs is a file that Start reads. The helpers below place
 * prefab copies on the ground plane, count live bullets, and silence waves and drops. PlayerPrefs
 * persist across the Start calls within one test, so counters build up over several scenes. Times
 * passed to Host.Run add up from the last Start, which is how each window below is computed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The battle level TSMain (and TSTwoPlayers).</summary>
public class BattleTests : EngineTest
{
    /// <summary>
    /// Read afresh on every use, so after a second Start in the same test it gives the new scene's
    /// controller.
    /// </summary>
    static TSGameController Game { get { return TSGameController.s_Instance; } }

    static TSPlayer Ship(string name) { return Get<TSPlayer>(name); }

    /// <summary>
    /// Places a copy on the ground plane (y = 0), turned by yaw about the vertical axis; yaw 90
    /// points a bullet toward +x and -90 toward -x.
    /// </summary>
    static T Put<T>(T prefab, float x, float z, float yaw = 0) where T : Object
    {
        return (T)Object.Instantiate(prefab, new Vector3(x, 0, z), Quaternion.Euler(0, yaw, 0));
    }

    /// <summary>
    /// The first enemy prefab's bullet; placing a copy on a ship or enemy makes it hit at once.
    /// </summary>
    static TSBullet EnemyShot() { return Game.enemies[0].bullet; }

    /// <summary>
    /// Counts only bullets alive right now, so expired shots drop out; the asserts below use
    /// originator 0 and 1 for the two ships and 3 for enemy shots.
    /// </summary>
    static int Shots(string name, int originator)
    {
        return Object.FindObjectsOfType<TSBullet>().Count(b => b.name == name && b.originator == originator);
    }

    /// <summary>No enemy spawns and the frigate drops no power-up that a ship could pick up.</summary>
    static void Quiet()
    {
        // A 1000-second first wait is far beyond any test here, so waves can still advance but
        // spawn nothing.
        foreach (TSWave wave in Game.waves)
            wave.timeToWaitFirstSpawn = 1000;
        // Applied after Start, so it holds only from this point on.
        Host.Device("x", 512);
    }

    /// <summary>An enemy that stays where it is put.</summary>
    static TSEnemy Still(float x, float z)
    {
        TSEnemy enemy = Put(Game.enemies[0], x, z);
        // Free movement is what keeps the copy in place, as the tests that rely on Still show.
        enemy.movementPattern = TSEnemy.MovementType.Free;
        return enemy;
    }

    /// <summary>A finger on the screen point whose ray meets the ground below world (x, z).</summary>
    static void TouchAbove(float x, float z)
    {
        // 360 / (tan 30° × 21.5) ≈ 360 / 12.41 ≈ 29.0 pixels per world unit, and world (0, 0) is
        // pixel (640, 360); world (-4, -3) therefore becomes pixel (524, 273), with +z going up
        // the screen.
        float pixelsPerUnit = 360f / (Mathf.Tan(30 * Mathf.Deg2Rad) * 21.5f);
        Host.Touch(640 + x * pixelsPerUnit, 360 + z * pixelsPerUnit);
    }

    // ---- game flow ----

    [Fact]
    public void EngageCountdownThenBothShipsFireAndTheFirstWaveSpawns()
    {
        Start("TSMain");
        Assert.True(Game.showingCountdownToEngage);
        // Countdown is over by 3.4 s, the first volley comes between 3.4 and 3.6 s, and the first
        // enemy between 4.9 and 5.1 s.
        Host.Run(3.4f);
        Assert.False(Game.showingCountdownToEngage);
        Assert.Null(Host.Find("Bullet(Clone)"));
        Host.Run(0.2f);
        Assert.Equal(1, Shots("Bullet(Clone)", 0));
        Assert.Equal(1, Shots("Bullet(Clone)", 1));
        Host.Run(1.3f);
        Assert.Empty(Object.FindObjectsOfType<TSEnemy>());
        Host.Run(0.2f);
        Assert.Single(Object.FindObjectsOfType<TSEnemy>());
        Assert.Equal(1, Game.GetCurrentWave());
    }

    [Fact]
    public void LossBeforeWave3EndsTheGameWithoutContinueOffer()
    {
        Start("TSMain");
        Host.Run(1.1f);
        // (-8, 0) is where the red ship starts, as the touch tests show, so this shot hits it.
        Put(EnemyShot(), -8, 0);
        Host.Run(0.1f);
        Assert.False(Ship("RedShip").shipModel.activeSelf);
        Assert.False(Active("ContinuePopUp"));
        Assert.True(Active("GameOverScreen"));
        // Before the continue wave, a red loss is recorded as condition 2, one play is counted,
        // and no victory is stored.
        Assert.Equal(2, Game.loosingCondition);
        Assert.Equal(1, TSCommons.instance.GetNPlays());
        Assert.Equal(0, TSCommons.instance.GetRedVictories() + TSCommons.instance.GetBlueVictories());
    }

    [Fact]
    public void ContinueFromWave3IsOfferedOnceAndBringsTheShipBackFiring()
    {
        Start("TSMain");
        TSPlayer red = Ship("RedShip");
        // Waves advance every 0.5 s until the continue wave is reached, then 1000 s freezes the
        // count there.
        Game.antiBlockTime = 0.5f;
        Host.Run(4.2f);
        Game.antiBlockTime = 1000;
        Assert.Equal(TSCommons.MIN_WAVE_REACHED_TO_SHOW_CONTINUE, Game.GetCurrentWave());
        red.DestroyShip();
        Assert.True(Active("ContinuePopUp"));
        Assert.False(Active("GameOverScreen"));
        // Red's shots live under 2.1 s, so after 2.1 s of popup none remain and none were fired
        // while it showed.
        Host.Run(2.1f);
        Assert.Equal(0, Shots("Bullet(Clone)", 0));

        Game.ContinueGame();
        Assert.False(Game.GameInPause());
        Assert.True(red.shipModel.activeSelf && red.inControl);
        // The returned ship steers and fires but cannot be hit for roughly a second.
        Assert.False(red.collider.enabled);
        Host.Run(1.05f);
        Assert.True(red.collider.enabled);
        Assert.True(Shots("Bullet(Clone)", 0) > 0);

        // A second loss goes straight to the game-over screen; the popup is not offered again.
        Put(EnemyShot(), red.transform.position.x, red.transform.position.z);
        Host.Run(0.1f);
        Assert.False(Active("ContinuePopUp"));
        Assert.True(Active("GameOverScreen"));
    }

    [Fact]
    public void TwoPlayerGameOverGivesTheVictoryToTheSideThatDidNotLose()
    {
        Start("TSTwoPlayers");
        // In the two-player scene the side that did not lose gains a victory stored in
        // PlayerPrefs.
        Ship("RedShip").DestroyShip();
        Assert.True(Active("GameOverScreen"));
        Assert.Equal(1, PlayerPrefs.GetInt("BlueVictories"));
        Assert.Equal(0, PlayerPrefs.GetInt("RedVictories"));

        Start("TSTwoPlayers");
        Ship("BlueShip").DestroyShip();
        Assert.Equal(1, PlayerPrefs.GetInt("BlueVictories"));
        Assert.Equal(1, PlayerPrefs.GetInt("RedVictories"));

        // Red 1 + blue 1 = 2 before TSMain, and the sum stays 2 after it, so a one-player loss
        // adds no victory.
        Start("TSMain");
        Ship("BlueShip").DestroyShip();
        Assert.Equal(2, TSCommons.instance.GetRedVictories() + TSCommons.instance.GetBlueVictories());
    }

    [Fact]
    public void PowerUpDropsAreAtLeastTheCoolDownApart()
    {
        Start("TSMain");
        // Quiet keeps enemies and their drops from adding other TSPickups to the count.
        Quiet();
        Game.DropPowerUp(new Vector3(0, 0, -10), Quaternion.identity, 1);
        Game.DropPowerUp(new Vector3(0, 0, -10), Quaternion.identity, 1);
        Assert.Single(Object.FindObjectsOfType<TSPickup>());
        // A drop at cooldown - 0.1 s is refused; at cooldown + 0.1 s it is allowed.
        Host.Run(TSCommons.PWRUP_COLDDOWN - 0.1f);
        Game.DropPowerUp(new Vector3(0, 0, -10), Quaternion.identity, 1);
        Assert.Single(Object.FindObjectsOfType<TSPickup>());
        Host.Run(0.2f);
        Game.DropPowerUp(new Vector3(0, 0, -10), Quaternion.identity, 1);
        Assert.Equal(2, Object.FindObjectsOfType<TSPickup>().Length);
    }

    [Fact]
    public void DestroyFrigateBulletsRemovesOnlyTheTurretsShots()
    {
        Start("TSMain");
        // By 2.1 s the turrets have fired one pair, which is what the list of two holds; the ship
        // bullet and the enemy shot placed here are not in it.
        Host.Run(2.1f);
        TSBullet ours = Put(Ship("RedShip").bullet, -6, -6), enemys = Put(EnemyShot(), 6, -6);
        Assert.Equal(2, Game.frigateBullets.Count);
        Game.DestroyFrigateBullets();
        // Unity removes destroyed objects only at the end of a frame, so one frame must pass
        // before the find.
        Host.Frame();
        Assert.Null(Host.Find("FrigateBullet(Clone)"));
        Assert.Empty(Game.frigateBullets);
        // Unity's != null tells whether the placed shots still exist.
        Assert.True(ours != null && enemys != null);
    }

    [Fact]
    public void AntiBlockStartsTheNextWaveResetRestartsItsCountAndPauseHoldsIt()
    {
        Start("TSMain");
        Quiet();
        Game.antiBlockTime = 2;
        // At 4.5 s the reset restarts the 2-second count, so wave 2 arrives between 1.5 and 2.1 s
        // after it.
        Host.Run(4.5f);
        Game.ResetAntiBlockSystem();
        Host.Run(1.5f);
        Assert.Equal(1, Game.GetCurrentWave());
        Host.Run(0.6f);
        Assert.Equal(2, Game.GetCurrentWave());
        // Wave 2 began shortly before this; the 3 paused seconds do not count, so wave 3 comes
        // between 1.5 and 2.0 s after ContinueGame.
        Game.ShowContinuePopUp();
        Host.Run(3f);
        Game.ContinueGame();
        Host.Run(1.5f);
        Assert.Equal(2, Game.GetCurrentWave());
        Host.Run(0.5f);
        Assert.Equal(3, Game.GetCurrentWave());
    }

    [Fact]
    public void LastWaveRepeatsAndNoEnemySpawnsWhilePaused()
    {
        Start("TSMain");
        Game.antiBlockTime = 0.5f;
        // Waves advancing every half second reach 5 by 6.2 s with no error logged.
        Host.Run(6.2f);
        Assert.Equal(5, Game.GetCurrentWave());
        Assert.Empty(Host.errors);

        Start("TSMain");
        // The first enemy would otherwise spawn near 5 s; held by the pause, it appears on the
        // first frame after continuing.
        Game.ShowContinuePopUp();
        Host.Run(6f);
        Assert.Empty(Object.FindObjectsOfType<TSEnemy>());
        Game.ContinueGame();
        Host.Frame();
        Assert.Single(Object.FindObjectsOfType<TSEnemy>());
    }

    [Fact]
    public void WaveSpawnsItsEnemyCountFromThePrefabsItsWeightsAllow()
    {
        Start("TSMain");
        Quiet();
        // Replaced after Quiet, so this wave uses its own 2 s first wait; weights {0, 1} allow
        // only the second enemy prefab.
        Game.waves[0] = new TSWave { nWave = 1, nEnemies = 2, spawnEnemyRateMin = 0.5f, spawnEnemyRateMax = 0.5f, timeToWaitFirstSpawn = 2, enemyProb = new[] { 0, 1 } };
        HashSet<TSEnemy> spawned = new HashSet<TSEnemy>();
        // The set gathers every enemy seen up to 8 s, so ones already destroyed still count.
        while (Time.time < 8) {
            Host.Frame();
            spawned.UnionWith(Object.FindObjectsOfType<TSEnemy>());
        }
        Assert.Equal(2, spawned.Count);
        Assert.All(spawned, e => Assert.Equal("ZigZagEnemy(Clone)", e.name));
    }

    // ---- player ship ----

    [Fact]
    public void SelectedAircraftFiresSingleDualOrTripleShots()
    {
        // aircraft, normal bullets in the first volley, special bullets half a delay later
        foreach (int[] c in new[] { new[] { 4, 1, 0 }, new[] { 9, 2, 0 }, new[] { 10, 2, 1 }, new[] { 15, 1, 0 } }) {
            // Written before Start so the scene reads the chosen aircraft as it loads; each line
            // holds key, type and value separated by tabs.
            File.WriteAllText(prefs, "LastChoice\tint\t" + c[0]);
            Start("TSMain");
            Host.Run(3.6f);
            Assert.Equal(c[1], Shots("Bullet(Clone)", 0));
            Host.Run(0.5f);
            Assert.Equal(c[2], Shots("SpecialBullet(Clone)", 0));
        }
    }

    [Fact]
    public void ShieldTakesOneHitOnly()
    {
        Start("TSMain");
        Host.Run(1.1f);
        TSPlayer red = Ship("RedShip");
        // The shield takes the first shot; the ship survives and the game keeps running, and the
        // next shot ends the game.
        red.ActivatePowerUp((int)TSPickup.PickupType.PickupShield);
        Assert.True(red.shield.activeSelf);
        Put(EnemyShot(), -8, 0);
        Host.Run(0.1f);
        Assert.False(red.shield.activeSelf);
        Assert.True(red.shipModel.activeSelf);
        Assert.False(Game.GameInPause());
        Host.Run(1f);
        Put(EnemyShot(), -8, 0);
        Host.Run(0.1f);
        Assert.False(red.shipModel.activeSelf);
        Assert.True(Active("GameOverScreen"));
    }

    [Fact]
    public void SpareImpactSmashesTheAsteroidAndGivesTwoSecondsGrace()
    {
        Start("TSMain");
        Host.Run(1.1f);
        TSPlayer red = Ship("RedShip");
        // One spare impact lets the ship smash the asteroid, use the impact, and stay hit-proof
        // from about 1.9 to 2.1 s.
        red.nImpacts = 1;
        Host.Find("Asteroid").transform.position = red.transform.position;
        Host.Run(0.1f);
        Assert.Null(Host.Find("Asteroid"));
        Assert.Equal(0, red.nImpacts);
        Assert.True(red.shipModel.activeSelf);
        Assert.False(red.collider.enabled);
        Host.Run(1.8f);
        Assert.False(red.collider.enabled);
        Host.Run(0.2f);
        Assert.True(red.collider.enabled);
        Put(EnemyShot(), -8, 0);
        Host.Run(0.1f);
        Assert.True(Active("GameOverScreen"));
    }

    [Fact]
    public void BulletTimeHalvesTimeScaleForFiveGameSecondsAndEndsWithTheShip()
    {
        Start("TSMain");
        TSPlayer red = Ship("RedShip");
        red.ActivatePowerUp((int)TSPickup.PickupType.PickupBulletTime);
        // Time scale stays 0.5 at 9.8 s of Run time and is back to 1 by 10.2 s.
        Assert.Equal(0.5f, Time.timeScale);
        Host.Run(9.8f);
        Assert.Equal(0.5f, Time.timeScale);
        Host.Run(0.4f);
        Assert.Equal(1f, Time.timeScale);

        red.ActivatePowerUp((int)TSPickup.PickupType.PickupBulletTime);
        // Losing the ship resets the time scale at once.
        red.DestroyShip();
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void MegaBombDestroysEveryEnemyAndShakesTheCamera()
    {
        Start("TSMain");
        Put(Game.enemies[0], 0, -8);
        Put(Game.enemies[1], 0, -6);
        // One frame lets the placed enemies start before the bomb hits them.
        Host.Frame();
        Ship("BlueShip").ActivatePowerUp((int)TSPickup.PickupType.PickupBomb);
        Assert.Equal(1f, Get<TSCameraShake>("MainCamera").shake);
        // 1000 points per enemy, as the single-kill test shows, for the two placed here.
        Assert.Equal(2000, Game.score);
        Assert.All(Object.FindObjectsOfType<TSEnemy>(), e => Assert.False(e.model.activeSelf));
        Host.Run(1.1f);
        Assert.Empty(Object.FindObjectsOfType<TSEnemy>());
    }

    [Fact]
    public void ShipIsHeldInsideTheZBand()
    {
        Start("TSMain");
        TSPlayer red = Ship("RedShip");
        // A target past either edge stops the ship between 7.8 and 8 from the centre line.
        TouchAbove(-8, 11);
        Host.Run(2f);
        Assert.InRange(red.transform.position.z, 7.8f, 8f);
        TouchAbove(-10, -11);
        Host.Run(3.5f);
        Assert.InRange(red.transform.position.z, -8f, -7.8f);
    }

    // ---- bullets ----

    [Fact]
    public void BulletFliesAtItsSpeedDamagesAnEnemyAndGoesAfterItsLifetime()
    {
        Start("TSMain");
        TSEnemy enemy = Still(-4, -5);
        enemy.hitpoints = 5;
        // Yaw 90 sends the shot toward the enemy 2 units away along +x; originator is set here so
        // the hit is credited to 0.
        TSBullet shot = Put(Ship("RedShip").bullet, -6, -5, 90);
        shot.originator = 0;
        Host.Run(0.1f);
        // 0.5 to 0.7 units in 0.1 s, about 5 to 7 units per second.
        Assert.InRange(shot.transform.position.x, -5.5f, -5.3f);
        Host.Run(0.4f);
        // One hit takes 1 hitpoint, shows the enemy's shield, and switches off the bullet's
        // collider.
        Assert.Equal(4f, enemy.hitpoints);
        Assert.Equal(0, enemy.lastHitOriginator);
        Assert.True(enemy.shield.activeSelf);
        Assert.False(shot.collider.enabled);
        // The shot lasts past 1.9 s and is gone by 2.1 s.
        Host.Run(1.4f);
        Assert.True(shot != null);
        Host.Run(0.2f);
        Assert.True(shot == null);
    }

    [Fact]
    public void SpecialBulletFliesThroughEnemiesButStopsAtTheFrigate()
    {
        Start("TSMain");
        // Past the first second, when the frigate ignores hits; speed 0 stops its drift so
        // positions hold.
        Host.Run(1.1f);
        TSFrigate frigate = Get<TSFrigate>("Frigate");
        frigate.speed = 0;
        Vector3 f = frigate.transform.position;
        TSEnemy enemy = Put(Game.enemies[0], f.x, f.z - 3);
        enemy.hitpoints = 10;
        TSBullet special = Put(Ship("RedShip").specialBullet, f.x, f.z - 4.5f);
        Host.Run(0.2f);
        // The special shot takes 4 hitpoints from the enemy and flies on; it also takes 4 from the
        // frigate's 50, leaving 46, then its collider goes off.
        Assert.Equal(6f, enemy.hitpoints);
        Assert.True(special.collider.enabled && special.rocket.gameObject.activeSelf);
        Host.Run(0.3f);
        Assert.Equal(46f, frigate.hitpoints);
        Assert.False(special.collider.enabled);
    }

    [Fact]
    public void OpposingBulletsCancelEachOther()
    {
        Start("TSMain");
        // Two shots 6 units apart flying toward each other meet within 0.8 s.
        TSBullet a = Put(Ship("RedShip").bullet, -3, -6, 90), b = Put(EnemyShot(), 3, -6, -90);
        Host.Run(0.8f);
        Assert.False(a.collider.enabled || b.collider.enabled);
        // One meeting adds 2 to the stored count.
        Assert.Equal(2, TSCommons.instance.GetTimesBulletCancelled());
    }

    // ---- missiles ----

    [Fact]
    public void MissilePowerUpLaunchesMissilesThatHomeOnTheFrigate()
    {
        Start("TSMain");
        TSFrigate frigate = Get<TSFrigate>("Frigate");
        frigate.speed = 0;
        // A fixed target at (2, 0, 1) so arrival can be checked to within 0.01.
        frigate.transform.position = new Vector3(2, 0, 1);
        Ship("BlueShip").ActivatePowerUp((int)TSPickup.PickupType.PickupMissile);
        // The first missile comes between 2.4 and 2.6 s and belongs to the ship that took the
        // power-up.
        Host.Run(2.4f);
        Assert.Null(Host.Find("Missile(Clone)"));
        Host.Run(0.2f);
        TSMissile missile = Get<TSMissile>("Missile(Clone)");
        Assert.Equal(1, missile.originator);
        Host.Run(1f);
        Assert.True(Vector3.Distance(missile.transform.position, frigate.transform.position) < 0.01f);
    }

    [Fact]
    public void MissilesLaunchAfter2_5SecondsThenEvery5SecondsFor21Seconds()
    {
        Start("TSMain");
        Quiet();
        Ship("RedShip").ActivatePowerUp((int)TSPickup.PickupType.PickupMissile);
        HashSet<TSMissile> launched = new HashSet<TSMissile>();
        List<int> counts = new List<int>();
        // Launches near 2.5, 7.5, 12.5 and 17.5 s give counts 0, 1, 1, 2, 3, 4, and none follow by
        // 25 s; the set keeps missiles that have already hit.
        foreach (float t in new[] { 2.4f, 2.6f, 7.4f, 7.6f, 12.6f, 17.6f, 25f }) {
            while (Time.time < t) {
                Host.Frame();
                launched.UnionWith(Object.FindObjectsOfType<TSMissile>());
            }
            counts.Add(launched.Count);
        }
        Assert.Equal(new[] { 0, 1, 1, 2, 3, 4, 4 }, counts);
    }

    [Fact]
    public void MissileWithoutTargetGoesForTheOpposingFrigateAndKeepsALostTargetsPlace()
    {
        Start("TSMain");
        GameObject redFrigate = Host.Find("RedBase");
        // The RedBase object becomes the frigate that originator-1 missiles fall back to, apart
        // from the Frigate that originator 0 goes for.
        Game.redFragate = redFrigate;
        TSMissile fromRed = Put(Ship("RedShip").missilePrefab, 0, 8), fromBlue = Put(Ship("BlueShip").missilePrefab, 0, -8);
        fromRed.originator = 0;
        fromRed.SetMissileTarget(null);
        fromBlue.originator = 1;
        fromBlue.SetMissileTarget(null);
        TSEnemy enemy = Still(4, 8);
        TSMissile homing = Put(Ship("RedShip").missilePrefab, 8, 8);
        homing.SetMissileTarget(enemy.gameObject);
        Host.Run(0.1f);
        Vector3 lost = enemy.transform.position;
        // After 0.1 s of homing the target is destroyed; the missile then ends at the target's
        // last position.
        Object.Destroy(enemy.gameObject);
        Host.Run(0.5f);
        Assert.True(Vector3.Distance(fromRed.transform.position, Host.Find("Frigate").transform.position) < 3.5f);
        Assert.True(Vector3.Distance(fromBlue.transform.position, redFrigate.transform.position) < 8f);
        Assert.True(Vector3.Distance(homing.transform.position, lost) < 0.01f);
    }

    // ---- enemies ----

    [Fact]
    public void EnemyBelowOneHitpointDiesOnContactScoringForTheShooter()
    {
        Start("TSMain");
        TSEnemy enemy = Put(Game.enemies[0], -4.5f, -5);
        TSBullet shot = Put(Ship("BlueShip").bullet, -6, -5, 90);
        // Originator 1 gets the kill: kills index 1 goes to 1, score to 1000, and the TotalKills
        // pref to 1.
        shot.originator = 1;
        Host.Run(0.3f);
        Assert.False(enemy.model.activeSelf);
        Assert.NotNull(Host.Find("EnemyExplosion(Clone)"));
        Assert.Equal(1000, Game.score);
        Assert.Equal(new[] { 0, 1, 0, 0 }, Game.kills);
        Assert.Equal(1, PlayerPrefs.GetInt("TotalKills"));
        Host.Run(1f);
        Assert.True(enemy == null);
    }

    [Fact]
    public void EnemyWithAFinalExplosionStaysForItsTenSecondFlowerPattern()
    {
        Start("TSMain");
        Quiet();
        TSEnemy enemy = Still(0, -5);
        enemy.finalExplosion = true;
        // One frame lets the enemy start before it is forced down.
        Host.Frame();
        enemy.ForceDestroyEnemy();
        // Its flower-pattern shots are still out at 9.7 s and the enemy is gone by 10.2 s.
        Host.Run(9.7f);
        Assert.NotNull(Host.Find("EnemyBullet(Clone)"));
        Host.Run(0.5f);
        Assert.True(enemy == null);
    }

    [Fact]
    public void EnemyAtOneHitpointOnlyShowsItsShieldAndAnUncreditedKillCountsInTheTotal()
    {
        Start("TSMain");
        Vector3 rock = Host.Find("Asteroid").transform.position;
        // Both are placed on the asteroid, so contact is the only damage.
        TSEnemy tough = Put(Game.enemies[0], rock.x, rock.z), weak = Put(Game.enemies[0], rock.x, rock.z);
        tough.hitpoints = 1;
        // A kill without a shooter adds to the score and the total but to no entry of kills.
        weak.hitpoints = 0.99f;
        Host.Run(0.1f);
        Assert.True(tough.shield.activeSelf && tough.model.activeSelf);
        Assert.False(weak.model.activeSelf);
        Assert.Equal(1000, Game.score);
        Assert.Equal(new[] { 0, 0, 0, 0 }, Game.kills);
        Assert.Equal(1, TSCommons.instance.GetTotalKills());
    }

    [Fact]
    public void EnemyFliesToItsSideAtTheSpeedCapAndKeepsItsVelocityAcrossAPause()
    {
        Start("TSMain");
        TSEnemy[] enemies = { Put(Game.enemies[0], 0, -8), Put(Game.enemies[0], 0, -6), Put(Game.enemies[0], 0, -4) };
        Host.Run(1f);
        float[] from = enemies.Select(e => e.transform.position.x).ToArray();
        Host.Run(1f);
        for (int i = 0; i < enemies.Length; i++) {
            float moved = enemies[i].transform.position.x - from[i];
            // Over one second each moves at least 1.39 and at most the square root of maxSpeed
            // along x, in the direction its forward vector points.
            Assert.InRange(Mathf.Abs(moved), 1.39f, Mathf.Sqrt(enemies[i].maxSpeed) + 0.01f);
            Assert.True(moved * enemies[i].transform.forward.x > 0);
        }

        TSEnemy enemy = enemies[0];
        enemy.movementPattern = TSEnemy.MovementType.Free;
        Host.Frame();
        Vector3 velocity = enemy.rigidbody.velocity;
        // Paused, the enemy holds its place; ContinueGame then gives back the exact velocity it
        // had before.
        Game.ShowContinuePopUp();
        Host.Frame();
        Vector3 at = enemy.transform.position;
        Host.Run(1f);
        Assert.Equal(at, enemy.transform.position);
        Game.ContinueGame();
        Host.Frame();
        Assert.Equal(velocity, enemy.rigidbody.velocity);
    }

    [Fact]
    public void EnemyFiresOnItsTimerOnlyByChance()
    {
        Start("TSMain");
        Still(-3, -8).shootChance = 1;
        Still(3, -8).shootChance = 0;
        Host.Run(0.3f);
        // The shootChance 1 enemy fires once within 0.3 s, that shot is gone by 2.2 s, and the
        // next comes by 2.3 s; the shootChance 0 enemy never fires.
        Assert.Equal(1, Shots("EnemyBullet(Clone)", 3));
        Host.Run(1.9f);
        Assert.Equal(0, Shots("EnemyBullet(Clone)", 3));
        Host.Run(0.1f);
        Assert.Equal(1, Shots("EnemyBullet(Clone)", 3));
    }

    // ---- frigate ----

    [Fact]
    public void FrigateSharesOneMaterialIgnoresHitsForASecondAndFiresTurretPairs()
    {
        Start("TSMain");
        TSFrigate frigate = Get<TSFrigate>("Frigate");
        // Frigate and all six turrets share this one material, which is also in frigateMaterials.
        Material hull = frigate.model.renderer.sharedMaterial;
        Assert.Contains(hull, frigate.frigateMaterials);
        foreach (string turret in new[] { "middleL", "upperL", "lowerL", "middleR", "upperR", "lowerR" })
            Assert.Same(hull, Host.Find(turret).renderer.sharedMaterial);
        Host.Run(0.9f);
        // At 0.9 s the hit is ignored and the frigate keeps 50; at 1.1 s the same hit leaves 45.
        frigate.ReduceHitPoints(5);
        Assert.Equal(50f, frigate.hitpoints);
        Host.Run(0.2f);
        frigate.ReduceHitPoints(5);
        Assert.Equal(45f, frigate.hitpoints);
        Host.Run(1f);
        // Rounded forward x of the turret shots by 2.1 s is -1 and 1: one shot to each side.
        Assert.Equal(new[] { -1f, 1f }, Game.frigateBullets.Select(b => (float)System.Math.Round(b.transform.forward.x)).OrderBy(x => x));

        // StopShooting holds the volleys; StartShooting then runs one loop: four pairs of three shots in 12 s.
        frigate.SetFrigateHitPoints(1000);
        Host.Run(1.9f);
        frigate.StopShooting();
        int fired = Game.frigateBullets.Count;
        Host.Run(6f);
        Assert.Equal(fired, Game.frigateBullets.Count);
        frigate.StartShooting();
        Host.Run(11.9f);
        Assert.Equal(fired + 24, Game.frigateBullets.Count);
    }

    [Fact]
    public void FrigateDriftsInsideItsBox()
    {
        Start("TSMain");
        Transform frigate = Host.Find("Frigate").transform;
        float farthest = 0;
        while (Time.time < 12) {
            Host.Frame();
            Assert.InRange(frigate.position.x, -2f, 2f);
            Assert.InRange(frigate.position.z, -1f, 1f);
            farthest = Mathf.Max(farthest, Mathf.Abs(frigate.position.x));
        }
        Assert.True(farthest > 1.5f);
    }

    [Fact]
    public void FrigateDamageStagesOnlyOnHighEndDevices()
    {
        // Low setting (512): 11 damage switches on no damage stage.
        Start("TSMain");
        Host.Device("x", 512);
        Host.Run(1.1f);
        TSFrigate frigate = Get<TSFrigate>("Frigate");
        frigate.ReduceHitPoints(11);
        Assert.All(frigate.damageEffects, d => Assert.False(d.activeSelf));

        Start("TSMain");
        Host.Device("x", 2048);
        Host.Run(1.1f);
        frigate = Get<TSFrigate>("Frigate");
        // High setting (2048): 30 of 50 leaves 20 and shows stage one with a 0.25 shake; 1 more
        // shows stage two and 50 debris particles.
        frigate.ReduceHitPoints(30);
        Assert.Equal(new[] { true, false, false, false, false }, frigate.damageEffects.Select(d => d.activeSelf));
        Assert.Equal(0.25f, Get<TSCameraShake>("MainCamera").shake);
        frigate.ReduceHitPoints(1);
        Assert.True(frigate.damageEffects[1].activeSelf);
        Assert.Equal(50, Get<ParticleSystem>("DebrisPS").particleCount);
    }

    [Fact]
    public void FrigateBelowOneHitpointIsDestroyedOnContact()
    {
        Start("TSMain");
        Host.Device("x", 512);
        Host.Run(2.1f);
        TSFrigate frigate = Get<TSFrigate>("Frigate");
        // 49.5 of 50 leaves 0.5, so the ship bullet 2.5 units below finishes it.
        frigate.ReduceHitPoints(49.5f);
        TSBullet[] fired = Game.frigateBullets.ToArray();
        Vector3 f = frigate.transform.position;
        Put(Ship("RedShip").bullet, f.x, f.z - 2.5f);
        Host.Run(0.2f);
        Assert.True(Game.bossFrigateDestroyed);
        Assert.Equal(6000, Game.score);
        Assert.All(fired, b => Assert.True(b == null));
        // The total kill is counted only after the frigate's removal, between 0.2 and 1.2 s, and
        // credits no originator.
        Assert.Equal(0, TSCommons.instance.GetTotalKills());
        Host.Run(1f);
        Assert.Null(Host.Find("Frigate"));
        Assert.Equal(1, TSCommons.instance.GetTotalKills());
        Assert.Equal(new[] { 0, 0, 0, 0 }, Game.kills);

        // Destroyed just before a volley is due: no turret fires after the bullets are cleared.
        Start("TSMain");
        Host.Device("x", 512);
        Host.Run(4.3f);
        frigate = Get<TSFrigate>("Frigate");
        frigate.ReduceHitPoints(49.5f);
        f = frigate.transform.position;
        Put(Ship("RedShip").bullet, f.x, f.z - 2.5f);
        Host.Run(1.2f);
        Assert.Null(Host.Find("Frigate"));
        Assert.Empty(Game.frigateBullets);
    }

    // ---- asteroids ----

    [Fact]
    public void AsteroidLosesHitpointsToBulletsAndMissilesAndGoesAtZero()
    {
        Start("TSMain");
        TSAsteroid asteroid = Get<TSAsteroid>("Asteroid");
        // From (-2, 6) heading +x, the bullet takes the asteroid to 2 hitpoints; the missile aimed
        // at it then destroys it.
        Put(Ship("RedShip").bullet, -2, 6, 90);
        Host.Run(0.4f);
        Assert.Equal(2f, asteroid.hitpoints);
        Put(Ship("BlueShip").missilePrefab, 3, 6).SetMissileTarget(asteroid.gameObject);
        Host.Run(0.4f);
        Assert.True(asteroid == null);
        Assert.NotNull(Host.Find("AsteroidExplosion(Clone)"));
    }

    // ---- power-ups ----

    [Fact]
    public void PickupIsPushedToItsSideAndAShipContactActivatesItsType()
    {
        Start("TSMain");
        Host.Run(1.1f);
        TSPickup pickup = Put(Game.pickup, -5, 0);
        // Third argument -1 pushes the pickup toward -x, toward the red ship at (-8, 0), which it
        // reaches within 0.4 s.
        pickup.InitPowerUpContent((int)TSPickup.PickupType.PickupShield, TSPickup.DEFAULT_LEVEL, -1);
        Host.Frame();
        Assert.True(pickup.powerUpContent[1].activeSelf);
        Assert.True(pickup.rigidbody.velocity.x < 0);
        Host.Run(0.4f);
        Assert.True(Ship("RedShip").shield.activeSelf);
        Assert.False(pickup.collider.enabled || pickup.renderer.enabled || pickup.powerUpContent[1].activeSelf);
        Assert.NotNull(Host.Find("ShieldExplosion(Clone)"));
    }

    [Fact]
    public void PickupFreezesWhilePausedAndGoesAfterItsLifetimeOrWhenForced()
    {
        Start("TSMain");
        TSPickup drifting = Put(Game.pickup, 0, -10), forced = Put(Game.pickup, 0, -11);
        // Third argument 1 sends this one toward +x; its x velocity keeps rising after the pause.
        drifting.InitPowerUpContent((int)TSPickup.PickupType.PickupMissile, TSPickup.DEFAULT_LEVEL, 1);
        forced.InitPowerUpContent((int)TSPickup.PickupType.PickupBomb, TSPickup.DEFAULT_LEVEL, 1);
        Host.Run(0.2f);
        Vector3 velocity = drifting.rigidbody.velocity;
        Game.ShowContinuePopUp();
        Host.Frame();
        Vector3 at = drifting.transform.position;
        Host.Run(1f);
        Assert.Equal(at, drifting.transform.position);
        Game.ContinueGame();
        Host.Frame();
        Assert.True(drifting.rigidbody.velocity.x > velocity.x);

        // Forcing hides the pickup and plays its type's explosion at once; the object is gone
        // within 1 s.
        forced.ForceDestroyPowerUp();
        Assert.False(forced.collider.enabled || forced.renderer.enabled);
        Assert.NotNull(Host.Find("BombExplosion(Clone)"));
        Host.Run(1f);
        Assert.True(forced == null);
        // Counting the paused second, the drifting pickup lasts past about 9.85 s of Run time and
        // is gone by about 10.05 s.
        Host.Run(7.65f);
        Assert.True(drifting != null);
        Host.Run(0.2f);
        Assert.True(drifting == null);
    }

    // ---- touch steering ----

    [Fact]
    public void TouchSteersTheNearerShipAtItsSpeedAndTheDestinationStaysAfterRelease()
    {
        Start("TSMain");
        TSPlayer red = Ship("RedShip");
        // Red at (-8, 0) is nearer the target than blue at (8, 0), so only red moves.
        TouchAbove(-4, -3);
        Host.Run(0.5f);
        // 2.8 to 3.05 units in 0.5 s, about 6 units per second.
        Assert.InRange(Vector3.Distance(red.transform.position, new Vector3(-8, 0, 0)), 2.8f, 3.05f);
        Assert.Equal(new Vector3(8, 0, 0), Host.Find("BlueShip").transform.position);
        Host.Release();
        Host.Run(1f);
        // After release the ship keeps going to the target, and the RedShipMoveTo marker sits at
        // the ship.
        Assert.True(Vector3.Distance(red.transform.position, new Vector3(-4, 0, -3)) < 0.7f);
        Assert.Equal(red.transform.position, Host.Find("RedShipMoveTo").transform.position);
    }

    [Fact]
    public void TouchEquallyFarFromBothShipsSteersTheBlueOne()
    {
        Start("TSMain");
        // The screen centre is world (0, 0), 8 units from each ship; blue moves 2.7 to 3 units in
        // 0.5 s while red stays.
        Host.Touch(640, 360);
        Host.Run(0.5f);
        Assert.Equal(new Vector3(-8, 0, 0), Host.Find("RedShip").transform.position);
        Assert.InRange(Host.Find("BlueShip").transform.position.x, 5f, 5.3f);
    }
}
