// The engine's part that the scene files would hold: the objects kept across levels and a builder
// for each level the code loads, with the objects and field values the scripts read.
using System;
using System.Collections;
using System.Reflection;
using Batch;
using ca.HenrySoftware.CoverFlow;
using Core;
using TS.InAppPurchase;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each builder fills the fields the level's scripts read. The numbers below are world units, with
/// y up and the play plane at y 0.
/// </summary>
public static class Levels
{
    // Physics layers: the ships, their bullets and missiles, enemies and the frigate, pick-ups, enemy fire.
    const int SHIPS = 8, SHOTS = 9, ENEMIES = 10, PICKUPS = 11, ENEMY_FIRE = 13;

    /// <summary>Resets the engine, builds the objects kept across levels, then loads the level.</summary>
    public static void Start(string level, string prefsPath = null)
    {
        // Reset comes first, then the level builders are registered and Boot is handed to Build,
        // all before LoadLevel is called with the requested name.
        Host.Reset(prefsPath);
        Host.Register("TSHangar", Hangar);
        Host.Register("TSLoading", Loading);
        // TSMain and TSTwoPlayers share one builder; TSGameController.ShowGameOverScreen tells
        // them apart by Application.loadedLevelName when it counts victories.
        Host.Register("TSMain", Battle);
        Host.Register("TSTwoPlayers", Battle);
        Host.Register("TSMenu", Menu);
        Host.Build(Boot);
        Host.LoadLevel(level);
    }

    static void Boot()
    {
        // The boot objects hold the state the levels share: TSCommons with the fleet, and the
        // store, sound, notification, social and analytics managers.
        TSCommons commons = Obj("TSCommons").AddComponent<TSCommons>();
        commons.spaceships = new TSSpaceship[TSCommons.FLEET_SIZE];
        // The ship stats come from the index alone. For example, i = 7 gives shootType 7 / 5 + 1 =
        // 2, powerupType 7 % 4 = 3 and price 3500. Ship 0 costs 0, and powerupType stays in 0..3,
        // which matches the hangar's four power-up icons.
        for (int i = 0; i < commons.spaceships.Length; i++)
            commons.spaceships[i] = new TSSpaceship { shootType = i / 5 + 1, powerupType = i % 4, price = i * 500 };
        commons.BatchPlugin = Obj("Batch").AddComponent<BatchPlugin>();
        Obj("SoundController").AddComponent<TSSoundController>();

        LocalNotificationManager notifications = Obj("LocalNotifications").AddComponent<LocalNotificationManager>();
        // The NotificationManager is a child of the LocalNotifications object, so it moves with
        // its parent.
        notifications.notifications = Obj("NotificationManager", notifications.gameObject).AddComponent<NotificationManager>();
        // The element type comes from the collection's generic argument, so that field has to hold
        // a generic collection. CreateInstance with true also accepts a non-public parameterless
        // constructor.
        IList list = (IList)Host.Get(notifications.notifications, "notifications");
        list.Add(Activator.CreateInstance(list.GetType().GetGenericArguments()[0], true));
        // The manager is switched off only after its list has one entry.
        notifications.notifications.gameObject.SetActive(false);

        Obj("Facebook").AddComponent<TSFacebookManager>();
        GameObject analytics = Obj("Analytics");
        // Other code can reach the analytics object by this tag as well as by its name.
        analytics.tag = "Analytics";
        analytics.AddComponent<GoogleAnalyticsV3>();
        Obj("PurchaseManager").AddComponent<PurchaseManager>();
        Obj("SocialManager").AddComponent<SocialManager>();
        // The plug-ins keep themselves across levels, as the scripts do.
        foreach (string plugin in new[] { "Batch", "Analytics", "SocialManager" })
            UnityEngine.Object.DontDestroyOnLoad(GameObject.Find(plugin));
    }

    static void Hangar()
    {
        GameObject canvas = Obj("Canvas");
        TSHangar hangar = Obj("Hangar").AddComponent<TSHangar>();
        // Every panel, button and label the hangar reads is an object named as its field.
        foreach (FieldInfo f in typeof(TSHangar).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
            // Fields of any other type are skipped here. The icon and star arrays below are filled
            // one by one.
            if (f.FieldType == typeof(GameObject))
                f.SetValue(hangar, Obj(f.Name, canvas));
            else if (f.FieldType == typeof(Text))
                f.SetValue(hangar, Obj(f.Name, canvas).AddComponent<Text>());
            else if (f.FieldType == typeof(ParticleSystem))
                f.SetValue(hangar, Obj(f.Name, canvas).AddComponent<ParticleSystem>());
        }
        // The rate-us panels open on demand.
        foreach (string panel in new[] { "rateUsPanel", "reasonPanel", "rewardPanel" })
            ((GameObject)Host.Get(hangar, panel)).SetActive(false);
        // Row names children with an index, so these become shootingIcon0 to shootingIcon2. The
        // four power-up icons match powerupType 0..3 from Boot.
        Host.Set(hangar, "shootingIcons", Row("shootingIcon", 3, canvas));
        Host.Set(hangar, "powerUpsIcons", Row("powerUpsIcon", 4, canvas));
        Host.Set(hangar, "starsOff", Row("starOff", 5, canvas));
        Host.Set(hangar, "starsOn", Row("starOn", 5, canvas));
        // Clip gives each sound a named clip one second long.
        hangar.fxBtn = Clip("fxBtn");
        hangar.fxError = Clip("fxError");
        hangar.hangarMusic = Clip("hangarMusic");
        hangar.soundFxUnlock = Clip("soundFxUnlock");

        FlowView flow = Obj("FlowView").AddComponent<FlowView>();
        // items and padlocks have the same length, so padlock i belongs to ship i when
        // FlowView.CheckIfWeMustShowPadLock switches it. FlowView.Layout places item i at (i −
        // current) × spacing. With current 2 and spacing 3, item 0 sits at x −6.
        flow.items = Row("ship", TSCommons.FLEET_SIZE, flow.gameObject);
        flow.padlocks = Row("padlock", TSCommons.FLEET_SIZE, flow.gameObject);
        // The pedestal is a root object one unit above the plane, not a child of the canvas.
        TSPedestal pedestal = Obj("Pedestal", null, 0, 1, 0).AddComponent<TSPedestal>();
        pedestal.allowRotation = true;
        pedestal.floating = true;
    }

    static void Loading()
    {
        Obj("Logo").AddComponent<TSLogo>();
    }

    static void Menu()
    {
        ImageSwap title = Obj("Title").AddComponent<ImageSwap>();
        title.time = 0.5f;
        // The title only gets named sprites and a swap time of half a second.
        Host.Set(title, "m_Sprites", new[] { new Sprite { name = "title0" }, new Sprite { name = "title1" }, new Sprite { name = "title2" } });
    }

    /// <summary>
    /// TSMain and TSTwoPlayers: the red ship at x -8 facing the blue one at x 8, their bases behind
    /// them, the frigate between, the camera 20 above looking down (screen x is world x, screen y
    /// world z), and a ground collider for the touch ray below the play plane.
    /// </summary>
    static void Battle()
    {
        // With these ignores, enemy shots pass through enemies (and the frigate, which is on the
        // enemy layer). Enemies don't collide with each other. A pick-up meets none of shots,
        // enemies or enemy fire, so of the layers set here it can still touch only the ships.
        Physics.IgnoreLayerCollision(ENEMY_FIRE, ENEMY_FIRE);
        Physics.IgnoreLayerCollision(ENEMY_FIRE, ENEMIES);
        Physics.IgnoreLayerCollision(ENEMIES, ENEMIES);
        foreach (int layer in new[] { SHOTS, ENEMIES, ENEMY_FIRE })
            Physics.IgnoreLayerCollision(PICKUPS, layer);

        TSGameController game = Obj("GameController").AddComponent<TSGameController>();
        // Each base sits two units behind its ship: the red base at −10 behind x −8, the blue base
        // at 10 behind x 8.
        game.redShipBase = Obj("RedBase", null, -10, 0, 0);
        game.blueShipBase = Obj("BlueBase", null, 10, 0, 0);
        game.redShip = Ship("RedShip", 0, -8, 90);
        game.blueShip = Ship("BlueShip", 1, 8, -90);
        // Both frigate fields hold the same object.
        game.redFragate = game.blueFragate = Frigate();
        game.waves = new TSWave[5];
        // Wave i has nWave i + 1 and 3 + i enemies, so the fifth wave has 7. StartWave clamps to
        // the last index, so wave 5 repeats. enemyProb {3, 1} with the enemies array below gives a
        // total of 4 in SpawnEnemy: picks 0 to 2 give the straight-line enemy and pick 3 gives the
        // zigzag one.
        for (int i = 0; i < game.waves.Length; i++)
            game.waves[i] = new TSWave { nWave = i + 1, nEnemies = 3 + i, spawnEnemyRateMin = 1, spawnEnemyRateMax = 2, timeToWaitFirstSpawn = 2, enemyProb = new[] { 3, 1 } };
        game.enemies = new[] { Enemy("Enemy", TSEnemy.MovementType.StraightLine), Enemy("ZigZagEnemy", TSEnemy.MovementType.ZigZag) };
        game.spawnPoints = new[] { Obj("SpawnRed", null, -3, 0, 0).transform, Obj("SpawnBlue", null, 3, 0, 0).transform };
        game.pickup = Pickup();
        // GameInPause reads these two objects' activeSelf, so they start off; otherwise no wave
        // would spawn.
        game.continuePopUp = Obj("ContinuePopUp");
        game.continuePopUp.SetActive(false);
        game.gameOverScreen = Obj("GameOverScreen");
        game.gameOverScreen.SetActive(false);

        GameObject camera = Obj("MainCamera", null, 0, 20, 0);
        // The MainCamera tag lets Camera.main find this object, which is how SetCameraShakePower
        // reaches its TSCameraShake.
        camera.tag = "MainCamera";
        // A 90° turn about x points the camera straight down from y 20.
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        camera.AddComponent<Camera>();
        camera.AddComponent<TSCameraShake>();

        TSInput input = Obj("TouchInput").AddComponent<TSInput>();
        input.redShip = game.redShip;
        input.blueShip = game.blueShip;
        // The box spans x −20..20 and z −12..12 at y −2, which covers both bases at ±10.
        Obj("Ground", null, 0, -2, 0).AddComponent<BoxCollider>().size = new Vector3(40, 1, 24);
        Obj("Pads").AddComponent<PadController>();
        TSMotherShip mother = Obj("MotherShip", null, 0, -5, 14).AddComponent<TSMotherShip>();
        // The mothership sits at z 14, past the ground's edge at 12, and follows only the red
        // ship.
        mother.targetToFollow = game.redShip;

        // TSAsteroid starts with 3 hitpoints. When they reach 0 it spawns this explosion, removes
        // the explosion after 2 seconds, and destroys itself.
        TSAsteroid asteroid = Body("Asteroid", null, 0, 0, 6, 0.6f).AddComponent<TSAsteroid>();
        asteroid.tag = "Asteroid";
        asteroid.explosion = Prefab("AsteroidExplosion");
    }

    static GameObject Ship(string name, int originatorId, float x, float yaw)
    {
        // A ship's components all sit on one root. Its children are placed in its local space.
        GameObject ship = Body(name, null, x, 0, 0, 0.5f);
        ship.tag = "Player";
        ship.layer = SHIPS;
        // Yaw 90 turns the red ship's forward (z) toward +x and the blue ship; −90 turns the blue
        // ship back toward the red one.
        ship.transform.rotation = Quaternion.Euler(0, yaw, 0);
        TSPlayer player = ship.AddComponent<TSPlayer>();
        // originatorId 0 for red and 1 for blue is the value TSGameController.ContinueGame
        // compares with loosingCondition2Player to pick the ship to bring back.
        player.originatorId = originatorId;
        player.inControl = true;
        player.speed = 6.0f;
        player.shipModel = Obj("Model", ship);
        player.shield = Obj("Shield", ship);
        player.engines = new[] { Obj("Engine", ship) };
        // Only this child carries the ship's name; Model, Shield and the others have the same
        // names under both ships.
        player.moveTo = Obj(name + "MoveTo", ship);
        // Local z 1 is the ship's forward. On the red ship, turned 90°, this lands at world (−7,
        // 0, 0).
        player.bulletPoint = Obj("BulletPoint", ship, 0, 0, 1);
        player.missileBay01 = Obj("MissileBay01", ship, 0.5f, 0, 0.5f);
        player.missileBay02 = Obj("MissileBay02", ship, -0.5f, 0, 0.5f);
        player.explosion = Prefab("ShipExplosion");
        // Each call builds a separate bullet prefab, so each ship gets its own normal and special
        // bullets.
        player.bullet = Bullet("Bullet", SHOTS, 6, 2);
        player.specialBullet = Bullet("SpecialBullet", SHOTS, 6, 2);
        player.specialBullet.special = true;
        // Only the normal bullet goes into the bullets array.
        player.bullets = new[] { player.bullet };
        player.missilePrefab = Missile();
        player.audioDeath = Clip("audioDeath");
        player.fxShield = Clip("fxShield");
        return ship;
    }

    static GameObject Frigate()
    {
        GameObject frigate = Obj("Frigate");
        frigate.tag = "Enemy";
        frigate.layer = ENEMIES;
        frigate.AddComponent<SphereCollider>().radius = 1.5f;
        TSFrigate boss = frigate.AddComponent<TSFrigate>();
        boss.model = Obj("FrigateModel", frigate);
        // The turret positions follow the index. i < 3 puts a turret on the left at x −2 and
        // otherwise on the right at x 2. i % 3 of 0, 1 and 2 gives z 0, 1 and −1. For example, i =
        // 4 (upperR) sits at (2, 0, 1).
        boss.model.AddComponent<Renderer>();
        boss.frigateMaterials = new[] { new Material { name = "HullGrey" }, new Material { name = "HullRed" } };
        boss.explosion = Prefab("FrigateExplosion");
        boss.forceFieldEffect = frigate.AddComponent<Forcefield>();
        boss.damageEffects = Row("DamageEffect", 5, frigate);
        // All six turrets share this one prefab. On the enemy-fire layer it passes through the
        // frigate and the enemies.
        TSBullet shot = Bullet("FrigateBullet", ENEMY_FIRE, 3, 1);
        string[] turrets = { "middleL", "upperL", "lowerL", "middleR", "upperR", "lowerR" };
        for (int i = 0; i < turrets.Length; i++) {
            // The left turrets face the red side, the right ones the blue side.
            GameObject turret = Obj(turrets[i], frigate, i < 3 ? -2 : 2, 0, i % 3 == 0 ? 0 : i % 3 == 1 ? 1 : -1);
            // −90 points the left turrets' forward toward −x, the red ship's side; 90 points the
            // right ones toward +x.
            turret.transform.rotation = Quaternion.Euler(0, i < 3 ? -90 : 90, 0);
            turret.AddComponent<Renderer>();
            TSTurret gun = turret.AddComponent<TSTurret>();
            gun.bullet = shot;
            // The turret goes into the frigate field that has the turret's name, such as middleL.
            Host.Set(boss, turrets[i], gun);
        }
        // The debris particle system is a root object, not a child of the frigate.
        Obj("DebrisPS").AddComponent<ParticleSystem>();
        return frigate;
    }

    static TSEnemy Enemy(string name, TSEnemy.MovementType pattern)
    {
        // Children are added after MakePrefab is called, under the object it returns.
        GameObject enemy = Host.MakePrefab(Body(name, null, 0, 0, 0, 0.5f));
        enemy.tag = "Enemy";
        enemy.layer = ENEMIES;
        TSEnemy script = enemy.AddComponent<TSEnemy>();
        script.movementPattern = pattern;
        script.shield = Obj("Shield", enemy);
        // The shield starts off.
        script.shield.SetActive(false);
        script.model = Obj("Model", enemy);
        script.bulletPoint = Obj("BulletPoint", enemy, 0, 0, 0.8f);
        script.explosion = Prefab("EnemyExplosion");
        script.bullet = Bullet("EnemyBullet", ENEMY_FIRE, 3, 1);
        // bulletPrefab is the transform of the same prefab as bullet.
        script.bulletPrefab = script.bullet.transform;
        script.audioDeath = Clip("enemyDeath");
        return script;
    }

    static TSBullet Bullet(string name, int layer, float speed, float lifeTime)
    {
        // The layer decides what the shot passes through. The ships fire on SHOTS (speed 6, life
        // 2); enemies and the frigate fire on ENEMY_FIRE (speed 3, life 1).
        GameObject bullet = Host.MakePrefab(Body(name, null, 0, 0, 0, 0.2f));
        bullet.tag = "Bullet";
        bullet.layer = layer;
        TSBullet script = bullet.AddComponent<TSBullet>();
        script.bulletSpeed = speed;
        script.bulletLifeTime = lifeTime;
        // Each bullet gets its own explosion prefab named after it, such as BulletExplosion or
        // FrigateBulletExplosion.
        script.explosion = Host.MakePrefab(Obj(name + "Explosion")).AddComponent<ParticleSystem>();
        script.rocket = Obj("Rocket", bullet).AddComponent<ParticleSystem>();
        return script;
    }

    static TSMissile Missile()
    {
        GameObject missile = Host.MakePrefab(Body("Missile", null, 0, 0, 0, 0.2f));
        missile.tag = "Missile";
        missile.layer = SHOTS;
        TSMissile script = missile.AddComponent<TSMissile>();
        script.explosion = Host.MakePrefab(Obj("MissileExplosion")).AddComponent<ParticleSystem>();
        script.trail = Obj("Trail", missile).AddComponent<ParticleSystem>();
        return script;
    }

    static TSPickup Pickup()
    {
        GameObject pickup = Host.MakePrefab(Body("Pickup", null, 0, 0, 0, 0.4f));
        pickup.tag = "Pickup";
        pickup.layer = PICKUPS;
        pickup.AddComponent<Renderer>();
        TSPickup script = pickup.AddComponent<TSPickup>();
        // In TSPickup.PickupType order: bullet time, shield, bomb, missile.
        script.powerUpContent = Row("Content", 4, pickup);
        foreach (GameObject content in script.powerUpContent)
            content.SetActive(false);
        script.powerUpExplosions = new[] { Prefab("BulletTimeExplosion"), Prefab("ShieldExplosion"), Prefab("BombExplosion"), Prefab("MissilePickupExplosion") };
        return script;
    }

    /// <summary>An object with a sphere collider and a rigidbody.</summary>
    static GameObject Body(string name, GameObject parent, float x, float y, float z, float radius)
    {
        GameObject body = Obj(name, parent, x, y, z);
        body.AddComponent<SphereCollider>().radius = radius;
        body.AddComponent<Rigidbody>();
        return body;
    }

    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject g = new GameObject(name);
        // With a parent, the position is in the parent's space; without one, the local position is
        // the world position.
        if (parent != null)
            g.transform.parent = parent.transform;
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static GameObject Prefab(string name) { return Host.MakePrefab(Obj(name)); }

    static GameObject[] Row(string name, int count, GameObject parent)
    {
        GameObject[] row = new GameObject[count];
        // The index is appended to the name, as in starOn0 to starOn4.
        for (int i = 0; i < count; i++)
            row[i] = Obj(name + i, parent);
        return row;
    }

    static AudioClip Clip(string name) { return new AudioClip { name = name, length = 1 }; }
}
