/*
 * Drives one enemy ship. On Start it registers with TSGameController, randomly picks the red or
 * blue side as its target and direction, sets up its movement pattern and starts a repeating,
 * chance-based Shoot. Update moves it by that pattern unless the game is paused, freezing and
 * restoring the rigidbody around each pause. FixedUpdate caps its speed, and LateUpdate eases it
 * back up to y = 0. A collision with anything other than GameLimits either destroys it or raises
 * its shield, and destruction runs once, awarding kills, points and a possible power-up.
 */
using UnityEngine;
using System.Collections;

public class TSEnemy : MonoBehaviour {
    public GameObject shield;
    public GameObject explosion;
    public GameObject model;
    public GameObject bulletPoint;
    public GameObject[] engines;
    public TSBullet bullet;
    public bool rotateAlongX;
    /// <summary>
    /// Values below 1 mean the first collision with anything other than GameLimits destroys the
    /// enemy; at 1 or more, a collision only raises the shield.
    /// </summary>
    public float hitpoints = 0.85f;
	/// <summary>
	/// Stays -1 unless a Bullet or Missile hit records its originator; DestroyEnemy passes it to
	/// IncrementNumberOfKills.
	/// </summary>
	public int lastHitOriginator = -1;
    public float maxSpeed = 2.0f;
    public float tWaitFirstShoot = 0.25f;
    public float shootEverySecond = 2.0f;
    public float shootChance = 0.5f;
    public int points = 1000;
    public float rotateBackForce = 300.0f;
    public bool dropPickupOnHit = true;
    public float dropChance = 1.0f;
    public float enginePower = 100.0f;
    public bool finalExplosion;
    public Transform bulletPrefab;
    private Vector3 originalPos;
    private float origZPos;
    private float shieldCounter;
    private Vector3 force;
    private bool dead;
    private GameObject target;
    private Vector3 lookDir;
    private int nEngines;
    private GameObject targetToDestroy;
    private int flyingDir;
    #region NewMovement
    public float movSpeedZ;
    public float movSpeedX;
    public float movAmplitude;
    private int zigzagDir;
    private float offset;
    private float lifeTime;
    public MovementType movementPattern;
    public enum MovementType
    {
        StraightLine,
        ZigZag,
        Curves,
        Homing,
        Free
    }
#endregion
    public AudioClip audioDeath;
    public AudioClip audioAppear;
    private bool inPause;
    private Vector3 savedVelocity;
    private Vector3 savedAngularVelocity;

    void Start() {
        TSGameController.s_Instance.enemyCounter++;
        AssignEnemyTarget();
        collider.enabled = true;
        if (engines != null)
        {
            nEngines = engines.Length;
        }
        else
        {
            nEngines = 0;
        }

        // Must run after AssignEnemyTarget, because the force and facing built here use the signed
        // enginePower and flyingDir.
        InitEnemyBehaviour();
        // Shoot first runs tWaitFirstShoot seconds in, then every shootEverySecond seconds until
        // CancelInvoke in DestroyEnemy.
        InvokeRepeating("Shoot", tWaitFirstShoot, shootEverySecond);
    }
    private void InitEnemyBehaviour()
    {
        lifeTime = 0;
        switch (movementPattern)
        {
            case MovementType.StraightLine:
                // With enginePower 100 and the red side, force is (-100, 0, 0) and the ship faces
                // -x.
                force = new Vector3(enginePower, 0, 0);
                transform.forward = new Vector3(1 * flyingDir, 0, 0);
                break;
            case MovementType.ZigZag:
                originalPos = transform.position;
                origZPos = originalPos.z;
                if (origZPos < 0)
                {
                    zigzagDir = 1;
                }
                else
                {
                    zigzagDir = -1;
                }
                offset = Random.Range(2f,4f);
                break;
            case MovementType.Curves:
                offset = Random.Range(0f,90f);
                break;
            case MovementType.Homing:
                force = new Vector3(enginePower, 0, 0);
                transform.forward = new Vector3(1 * flyingDir, 0, 0);
                break;
            case MovementType.Free:
                break;
        }
    }
    void AssignEnemyTarget() {
        if (Random.value < 0.5f) {
            target = TSGameController.s_Instance.redShip;
            targetToDestroy = TSGameController.s_Instance.redShipBase;
            flyingDir = -1;
        } else {
            target = TSGameController.s_Instance.blueShip;
            targetToDestroy = TSGameController.s_Instance.blueShipBase;
            flyingDir = 1;
        }
        enginePower *= flyingDir;
    }
    public void Shoot() {
        if (Random.value < shootChance) {
            Quaternion rot = Quaternion.identity;
            rot.SetLookRotation(target.transform.position - transform.position);
            TSBullet bull = (TSBullet)(Instantiate(bullet, bulletPoint.transform.position, transform.rotation));
            bull.originator = 3;
        }           
    }

    void MovementInStraightLine()
    {
        rigidbody.AddForce(force);
    }
    void MovementInZigZag()
    {
        Vector3 pos;
        float dist;
        dist = 3f * Time.deltaTime;
        pos = Vector3.MoveTowards(transform.position, targetToDestroy.transform.position, dist);
        // x and y close on the target base at 3 units per second, while z is overwritten:
        // PingPong(Time.time*2, 4) swings from 0 to 4 and back every 4 seconds. For example, a
        // start z of -3, offset 3 and zigzagDir 1 give z between 0 and 4.
        pos = new Vector3(pos.x, pos.y, originalPos.z + offset + zigzagDir * Mathf.PingPong(Time.time*2,4));
        transform.position = pos;
        transform.forward = new Vector3( 1 * flyingDir, 0, 0);
    }
    void MovementInCurves()
    {
        Vector3 pos;
        float dist;
        dist = movSpeedX * Time.deltaTime;
        pos = Vector3.MoveTowards(transform.position, targetToDestroy.transform.position, dist);
        // The sine term is added to the current z each frame rather than to a fixed base, while
        // MoveTowards keeps pulling z toward the base, so movAmplitude is an offset per frame.
        pos.z = pos.z + Mathf.Sin(lifeTime+offset) * movAmplitude;
        transform.position = pos;
        transform.forward = new Vector3( 1 * flyingDir, 0, 0);
    }
    void MovementInHoming()
    {
        float dist;
        dist = 6.5f * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, target.transform.position, dist);
        // Rolls the ship 40 degrees about its own z axis each frame; the Slerp below then turns it
        // toward the target by a fraction of twice the frame time.
        transform.Rotate(Vector3.forward, 40);
        Quaternion rot = Quaternion.LookRotation(target.transform.position-transform.position, Vector3.up);
        transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime*2f);
    }
    void MovementInFreeMode()
    {
        
    }
    void OnPauseGame() {
        savedVelocity = rigidbody.velocity;
        savedAngularVelocity = rigidbody.angularVelocity;
        rigidbody.isKinematic = true;
    }
    void OnResumeGame() {
        // Turned non-kinematic first, because forces on a kinematic body have no effect;
        // VelocityChange then restores the saved speeds regardless of mass.
        rigidbody.isKinematic = false;
        rigidbody.AddForce(savedVelocity, ForceMode.VelocityChange);
        rigidbody.AddTorque(savedAngularVelocity, ForceMode.VelocityChange);
    }
    void Update() {

        if (TSGameController.s_Instance.GameInPause()) {
            // inPause turns the pause state into single edges, so OnPauseGame and OnResumeGame run
            // once per pause rather than every frame.
            if (!inPause) {
                inPause = true;
                OnPauseGame();
            }
            return;
        } else {
            if (inPause) {
                inPause = false;
                OnResumeGame();
            }
        }
        lifeTime += Time.deltaTime;
        switch (movementPattern)
        {
            case MovementType.StraightLine:
                MovementInStraightLine();
                break;
            case MovementType.ZigZag:
                MovementInZigZag();
                break;
            case MovementType.Curves:
                MovementInCurves();
                break;
            case MovementType.Homing:
                MovementInHoming();
                break;
            case MovementType.Free:
                MovementInFreeMode();
                break;
        }
    }

    void FixedUpdate() {
        if (TSGameController.s_Instance.GameInPause()) {
            return;
        }
        
        // Compares the squared speed with maxSpeed, so the cap is its square root: maxSpeed 2 and
        // velocity (3, 0, 0) give 9 > 2 and a new velocity of about (1.41, 0, 0).
        if (rigidbody.velocity.sqrMagnitude > maxSpeed) {
            rigidbody.velocity = rigidbody.velocity.normalized * Mathf.Sqrt(maxSpeed);
        }
    }

    void OnCollisionEnter(Collision col) {
        string tag = col.gameObject.tag;

        if (tag == "GameLimits") {
            return;
        }
        
        if (tag == "Bullet") {
            // A Bullet without a TSBullet component leaves lastHitOriginator unchanged but still
            // reaches the hitpoints check below.
            if (col.gameObject.GetComponent<TSBullet>())
				lastHitOriginator = col.gameObject.GetComponent<TSBullet>().originator;
		}
		if (tag == "Missile") {
			lastHitOriginator = col.gameObject.GetComponent<TSMissile>().originator;
        }

        if (hitpoints < 1.0f) {
            Debug.Log("OnCollisionEnter 1 - Enemy");
            StartCoroutine(DestroyEnemy());
        } else {
            Debug.Log("OnCollisionEnter 2 - Enemy");
            ActivateShield();
        }
    }


    public void ForceDestroyEnemy() {
        StartCoroutine(DestroyEnemy());
    }
    IEnumerator DestroyEnemy() {
        // The dead flag makes later collisions or ForceDestroyEnemy calls do nothing.
        if (!dead) {
            GameObject explo = Instantiate(explosion, model.transform.position, rigidbody.rotation) as GameObject;
            Destroy(explo, 2.0f);
            dead = true;
            model.SetActive(false);
            collider.enabled = false;
            TSGameController.s_Instance.IncrementNumberOfKills(lastHitOriginator);
            if (audioDeath) {
                TSSoundController.instance.Play(audioDeath, 0.75f, 1.0f, transform.position);
            }
            if (nEngines > 0) {
                for (int i = 0; i < nEngines; i++) {
                    if (engines[i] != null) {
                        engines[i].SetActive(false);
                    }
                }
            }
            CancelInvoke();
            rigidbody.isKinematic = false;
            rigidbody.velocity *= 0.1f;
            TSGameController.s_Instance.AddPoints(points);
			// The power-up roll uses TSCommons.PROB_PWRUP, and the drop is passed this enemy's
			// flyingDir.
			if (Random.value < TSCommons.PROB_PWRUP) {
				TSGameController.s_Instance.DropPowerUp (transform.position, transform.rotation, flyingDir);
			}
            if (finalExplosion) {
                StartDefaultExplosionPattern();
            }
            // The one-second wait lets the death sound and explosion trail play before the object
            // goes; a final explosion keeps it for the ten seconds of its flower pattern.
            yield return new WaitForSeconds(finalExplosion ? 10.0f : 1);
            Destroy(gameObject);
        }

    }
    void DeActivateShield() {
        if (shield) {
            shield.SetActive(false);
        }
    }
    void ActivateShield() {
        if (shield) {
            shieldCounter = 0;
            shield.SetActive(true);
        }
    }
    void LateUpdate() {
        // Only pulls the ship up when it sinks below the play plane. For example, y = -1,
        // deltaTime 0.02 and an align speed of 5 give y = -0.9 this frame.
        if (transform.position.y < -0.01f) {
            Vector3 pos = transform.position;
            pos.y = Mathf.Lerp(transform.position.y, 0, Time.deltaTime*  TSGameController.s_Instance.asteroidAlignToPlaneSpeed);
            transform.position = pos;
        }
    }

    public void RandomDirection() {
        // The int overload returns -100 to 99; only force and target change, so flyingDir and
        // targetToDestroy keep their old side.
        force = new Vector3(Random.Range(-100, 100), 0, 0);

        if (Random.value < 0.5f) {
            target = TSGameController.s_Instance.redShip;
        } else {
            target = TSGameController.s_Instance.blueShip;
        }
    }

    #region ExplosionTrails
    public void StartDefaultExplosionPattern() {
        if (TSGameController.s_Instance.GameInPause()) {
            StopAllCoroutines();
            return;
        }
        StartCoroutine(StartExplosionPattern());
    }

    IEnumerator StartExplosionPattern() {
        // Flower runs as its own coroutine: 10 seconds of 6-way volleys from the hidden model's
        // position, turning 5 degrees every 0.2 seconds.
        StartCoroutine(Flower(model.transform, bulletPrefab, 10.0f, 6, 5.0f, 0.2f));
        yield return new WaitForSeconds(0.5f);
    }
    
    IEnumerator Flower(Transform shooter, Transform bulletTrans, float flowerTime, int directions, float rotTime, float waitTime) {

        float bulletRot = 0.0f;

        // A pause or the engage countdown only delays the pattern once, by 0.5 seconds; neither is
        // checked again inside the loop.
        if (TSGameController.s_Instance.GameInPause() || TSGameController.s_Instance.showingCountdownToEngage){
            yield return new WaitForSeconds(0.5f);
        }
        while (flowerTime> 0) {
            for (int i = 0; i < directions; i++) {
                Instantiate(bulletTrans, shooter.position, Quaternion.Euler(0, bulletRot, 0));
                bulletRot += 360.0f / directions;
            }
            // For example, bulletRot 0 reaches 360 after the six 60-degree steps and 365 after the
            // turn, then wraps to 5, so each volley is offset 5 degrees from the last.
            bulletRot += rotTime;
            if (bulletRot > 360.0f) {
                bulletRot -= 360.0f;
            } else if (bulletRot < 0.0f) {
                bulletRot += 360.0f;
            }
            // With flowerTime 10 and waitTime 0.2, the loop runs about 50 times, for about 300
            // bullets in all.
            flowerTime -= waitTime;
            yield return new WaitForSeconds(waitTime);
        }
    }
    #endregion
}
