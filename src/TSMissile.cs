/*
 * A homing missile that flies toward a target and damages whatever it strikes. Start plays a birth
 * sound, turns the yaw by a fixed offset plus a random offset, and schedules destruction after
 * missileLifeTime. The launcher is expected to call SetMissileTarget right after spawning it. Each
 * unpaused frame the missile moves toward its target and turns to face it. A collision spawns an
 * explosion, disables the trail and collider, subtracts missilePower from an asteroid, enemy or
 * frigate, and on high-end devices flashes a force-field hit at the contact point.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TSMissile : MonoBehaviour {
    public ParticleSystem explosion;
    public ParticleSystem trail;
    public float rotationOffset;
    public float RandomRotationOffset;
    public AudioClip audioBirth;
    public AudioClip audioDeath;
    /// <summary>
    /// When no target is given, 0 makes the missile chase blueFragate and any other value chases
    /// redFragate; the value is also stamped on enemies it hits.
    /// </summary>
    public int originator;

    public float fireRate = 0.5f;
    public float spreadDelay = 0.25f;
    public float spreadAmount = 0.5f;

    public float missilePower = 2.0f;
    public float missileLifeTime = 4.0f;
 
    public float missileSpeed = 3.0f;

    public Vector2 pitchRandom = new Vector2(0.5f, 1.5f);

    /// <summary>
    /// Set by Spread after spreadDelay; UndefinedMovement only eases toward rotTarget once this is
    /// true.
    /// </summary>
    private bool spread;
    private Quaternion rotTarget;
    private GameObject missileTarget;
    /// <summary>
    /// Cached every frame the target exists, so the missile keeps flying to the spot where the
    /// target vanished; it stays the zero vector if no target was ever set.
    /// </summary>
    private Vector3 lastTargetPos;

    void Start() {
        if (audioBirth) {
            TSSoundController.instance.Play(audioBirth, 0.15f, 1.0f, transform.position);
        }

        // The euler angles are edited on a copy and written back as a whole rotation. For example,
        // rotationOffset 10 and RandomRotationOffset 5 give a yaw change between 5 and 15 degrees.
        Vector3 angles = rigidbody.rotation.eulerAngles;

        angles.y += rotationOffset + UnityEngine.Random.Range(-RandomRotationOffset, RandomRotationOffset);
        Quaternion q = rigidbody.rotation;
        q.eulerAngles = angles;
        
        rigidbody.rotation = q;

        // Seeding rotTarget with the final start rotation makes any Lerp toward it a no-op until
        // Spread picks a random rotation.
        rotTarget = rigidbody.rotation;

        StartCoroutine(DestroyMissile());
    }

    /// <summary>
    /// A null argument falls back to the opposing frigate chosen by originator, so the missile
    /// always gets some target as long as that frigate exists.
    /// </summary>
    public void SetMissileTarget(GameObject newMissileTarget) {
        if (newMissileTarget != null) {
            missileTarget = newMissileTarget;
        }
        else {
            switch (originator) {
                case 0:
                    missileTarget = TSGameController.s_Instance.blueFragate;
                break;
                default:
                    missileTarget = TSGameController.s_Instance.redFragate;
                break;
            }            
        }
    }

    public void FailShoot() {
        StartCoroutine(Spread());
    }

	private void RandomRot() {
        rotTarget = UnityEngine.Random.rotation;
    }

    IEnumerator Spread() {
        yield return new WaitForSeconds(spreadDelay);
        RandomRot();
		spread = true;
    }

    IEnumerator DestroyMissile() {
        yield return new WaitForSeconds(missileLifeTime);
        Destroy(gameObject);
	}

    void HomingMissileMovement() {
        Vector3 targetPos;
        // The step is 10 units per second and ignores missileSpeed; at 60 fps it is about 0.17
        // units per frame.
        float step = 10.0f * Time.deltaTime;
        if (missileTarget != null) {
            lastTargetPos = missileTarget.transform.position;
            targetPos = missileTarget.transform.position;
        }
        else {
            targetPos = lastTargetPos;
        }
        transform.position = Vector3.MoveTowards(transform.position, targetPos, step);        
      
        // Calculate a rotation a step closer to the target and applies rotation to this object
        Quaternion targetRotation = Quaternion.LookRotation(targetPos - transform.position, Vector3.up);
        // A factor of Time.deltaTime * 2 closes about 3.3% of the remaining angle per frame at 60
        // fps, so the nose lags behind the straight-line movement above.
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 2.0f);
    }

    void UndefinedMovement() {        
        // Drives the body at missileSpeed along its current facing; during a spread, its heading
        // eases toward the random rotTarget at a rate of spreadAmount per second.
        rigidbody.velocity = transform.forward* missileSpeed;

        if (spread) {
            rigidbody.rotation = Quaternion.Lerp(rigidbody.rotation, rotTarget, Time.deltaTime * spreadAmount);
        }
    }

    void Update() {
        if (TSGameController.s_Instance.GameInPause()) {
            return;
        }
        HomingMissileMovement();
    }

    void OnCollisionEnter(Collision col) {
        bool bWasFragate = false;
        // A drag zone only turns off the collider, with no explosion or damage, so the missile
        // passes through and keeps flying.
        if (col.transform.tag == "DragZone") {
            collider.enabled = false;
            return;
        }

        ParticleSystem explosion_clone = Instantiate(explosion, transform.position, rigidbody.rotation) as ParticleSystem;
        // The clone is removed after the prefab's duration, so the effect lasts exactly one cycle
        // of the particle system.
        Destroy(explosion_clone.gameObject, explosion.duration);

        // The missile is hidden from collisions but not destroyed here; its object lives on until
        // the lifetime coroutine removes it.
        trail.gameObject.SetActive(false);
        transform.collider.enabled = false;

        if (audioDeath) {            
        }

        if (col.transform.tag == "Asteroid") {
            col.transform.GetComponent<TSAsteroid>().hitpoints -= missilePower;
        }
        else if (col.transform.tag == "Enemy") {
            // Enemy-tagged objects without TSEnemy are treated as frigates; the flag below picks
            // the frigate's own force-field effect.
            TSEnemy enemy = col.transform.GetComponent<TSEnemy>();
            if (enemy != null) {
                enemy.hitpoints -= missilePower;
                enemy.lastHitOriginator = originator;
            }
            else {
                col.transform.GetComponent<TSFrigate>().ReduceHitPoints(missilePower);                
                bWasFragate = true;
            }
        }
        else if (col.transform.tag == "Bullet") {
        }    

        // The contact effect uses the first contact point; frigates get a 0.1 hit size, while any
        // other object with a Forcefield gets 0.5.
        if (TSUtils.IsHighEndDevice()) {
            ContactPoint contact = col.contacts[0];
            Quaternion rot = Quaternion.FromToRotation(Vector3.up, contact.normal);
            Vector3 pos = contact.point;
            if (bWasFragate) {
                col.transform.GetComponent<TSFrigate>().forceFieldEffect.OnHit(pos, 0.1f, 1f);
            }
            else {
                Forcefield forceField = col.transform.gameObject.GetComponent<Forcefield>();
                if (forceField != null) {
                    forceField.OnHit(pos, 0.5f, 1f);
                }
            }  
        }
    }
}
