/*
 * Runs a boss frigate with six turrets. On Start it gives the hull and all turrets one random
 * material, is invulnerable for a second, starts a looping turret volley sequence and picks a new
 * wander heading every 1.5 seconds. Update moves it along that heading within a small area around
 * its start. ReduceHitPoints lowers hitpoints and, on high-end devices, reveals damage stages with
 * debris and possible power-ups. A collision with anything other than GameLimits while hitpoints
 * are below 1 runs the one-time destruction, which stops the volleys and clears frigate bullets.
 */
using UnityEngine;
using System.Collections;

public class TSFrigate : MonoBehaviour{
    public TSTurret middleL;
    public TSTurret upperL;
    public TSTurret lowerL;
    public TSTurret middleR;
    public TSTurret upperR;
    public TSTurret lowerR;
    public float hitpoints = TSCommons.FRIGATE_BASE_HIT_POINTS;
    public int points = 6000;
    public GameObject[] damageEffects;
    private int nExplosions;
    private int lastExplosionId;
    private int explosionRate;
    public bool firstTime = true;
    public Material[] frigateMaterials;
    public GameObject explosion;
    public GameObject model;
    private float initialLife;
    public AudioClip audioDeath;
    public AudioClip audioAppear;
    public AudioClip audioImpact;
    public AudioClip audioFire;
    public Forcefield forceFieldEffect;
    private bool dead;
    private bool invunerable;
    public float speed = 2;
    private Vector3 direct = -Vector3.forward;
    private Vector3 orgPos;
    private IEnumerator shootingSequence;
    [HideInInspector]
    public int debrisMultiplier = 1;
    [HideInInspector]
    public ParticleSystem debrisPS;
    void Start() {
        if (damageEffects != null) {
            nExplosions = damageEffects.Length;
            lastExplosionId = 0;
            // Damage per stage. For example, 100 hitpoints and 4 effects give 25, so stages appear
            // after more than 25, 50, 75 and 100 damage.
            explosionRate = (int)(hitpoints / nExplosions);
            DisableDamageEffects();
        }
        if (!debrisPS) {
            debrisPS = GameObject.Find("DebrisPS").GetComponent<ParticleSystem>();
        }
        if (frigateMaterials.Length > 0) {
            model.renderer.sharedMaterial = frigateMaterials[Random.Range(0, frigateMaterials.Length)];
            middleL.gameObject.renderer.sharedMaterial = model.renderer.sharedMaterial;
            upperL.gameObject.renderer.sharedMaterial = model.renderer.sharedMaterial;
            lowerL.gameObject.renderer.sharedMaterial = model.renderer.sharedMaterial;
            middleR.gameObject.renderer.sharedMaterial = model.renderer.sharedMaterial;
            upperR.gameObject.renderer.sharedMaterial = model.renderer.sharedMaterial;
            lowerR.gameObject.renderer.sharedMaterial = model.renderer.sharedMaterial;
        }
        invunerable = true;
        initialLife = hitpoints;
        // ReduceHitPoints ignores hits until this clears invunerable one second after Start.
        StartCoroutine(Invunerable(1.0f));
        shootingSequence = StartShootingSequencePattern01();
        StartCoroutine(shootingSequence);
        InvokeRepeating("ChangeDirect", 0, 1.5f);
        orgPos = transform.position;
    }
    public void SetFrigateHitPoints(float newHitPoints) {
        hitpoints = newHitPoints;
    }

    private void DisableDamageEffects() {
        for (int i = 0; i < nExplosions; i++) {
            damageEffects[i].SetActive(false);
        }
    }
    IEnumerator Invunerable(float seconds) {
        yield return new WaitForSeconds(seconds);
        invunerable = false;
    }
    void Update() {
        Vector3 movedPos = transform.position + direct * speed * Time.deltaTime;
        // x is held to [-2, 2] and z to [-1, 1] in world space, and the next line keeps the ship
        // within 4 units of its start; at speed 2, each 1.5-second heading covers up to 3 units.
        movedPos.x = Mathf.Clamp(movedPos.x, -2, 2);
        movedPos.z = Mathf.Clamp(movedPos.z, -1, 1);
        
        movedPos = orgPos + Vector3.ClampMagnitude(movedPos - orgPos, 4);
        transform.position = movedPos;
        
    }

    void ChangeDirect()
    {
        direct = Quaternion.Euler (0, Random.Range (0f, 360f), 0) * Vector3.forward;
    }

    public void ReduceHitPoints(float bulletPower) {
        if (!invunerable) {
            // Hitpoints drop on every device; only the stage effects below depend on the device,
            // and this method does not destroy the frigate itself.
            hitpoints -= bulletPower;
            if (TSUtils.IsHighEndDevice()) {
                // At most one stage is revealed per hit, even if the damage crosses several
                // thresholds.
                if (lastExplosionId < nExplosions && initialLife - hitpoints > explosionRate * (lastExplosionId + 1)) {
                    damageEffects[lastExplosionId].SetActive(true);
                    TSGameController.s_Instance.SetCameraShakePower(0.25f);
                    if (audioFire) {
                        TSSoundController.instance.Play(audioFire, 0.5f, 1.0f, damageEffects[lastExplosionId].transform.position);
                    }
                    lastExplosionId++;
                    // 25 debris particles per debrisMultiplier, emitted at the stage's position
                    // after the power-up roll.
                    int nb = 25 * debrisMultiplier;
                    // The debris and the power-up come from the stage just shown.
                    debrisPS.transform.position = damageEffects[lastExplosionId - 1].transform.position;
                    // A 75% chance of a power-up, sent with direction -1 or 1 at even odds.
                    if (Random.value < 0.75f) {
                        Debug.Log ("GENERANDO FUCKING POWERUP");
                        if (Random.value < 0.5f) {
                            TSGameController.s_Instance.DropPowerUp (debrisPS.transform.position, transform.rotation, -1);
                        } else {
                            TSGameController.s_Instance.DropPowerUp (debrisPS.transform.position, transform.rotation, 1);
                        }
                    }

                    debrisPS.Emit(nb);
                }
            }
        }
    }

    public void StopShooting() {
        // Only the coroutine stored in shootingSequence is stopped, which is why each cycle stores
        // its successor there.
        StopCoroutine(shootingSequence);
        middleL.StopShooting();
        middleR.StopShooting();
        upperL.StopShooting();
        lowerL.StopShooting();
        upperR.StopShooting();
        lowerR.StopShooting();
    }
    public void StartShooting() {
        shootingSequence = StartShootingSequencePattern01();
        StartCoroutine(shootingSequence);
    }

    IEnumerator StartShootingSequencePattern01() {
        // firstTime is public and is set false after the 2-second opening wait, so later cycles
        // and StartShooting calls skip that wait.
        if (firstTime) {
            yield return new WaitForSeconds(2);
            firstTime = false;
        }
        float delayTime;
        
        // Wave 5 lengthens each of the four gaps from 3 to 5 seconds, making a cycle 20 seconds
        // instead of 12.
        if (TSGameController.s_Instance.GetCurrentWave() == 5) {
            delayTime = 2;
        }else{
            delayTime =0;
        }
        
        // The middle pair fires twice per cycle; the upper and lower pairs fire once on each side.
        middleL.StartDefaultShootingPattern();
        middleR.StartDefaultShootingPattern();
        yield return new WaitForSeconds(3+delayTime);
        upperL.StartDefaultShootingPattern();
        lowerL.StartDefaultShootingPattern();
        yield return new WaitForSeconds(3+delayTime);
        middleL.StartDefaultShootingPattern();
        middleR.StartDefaultShootingPattern();
        yield return new WaitForSeconds(3+delayTime);
        upperR.StartDefaultShootingPattern();
        lowerR.StartDefaultShootingPattern();
        yield return new WaitForSeconds(3+delayTime);
        // Replaces itself with a fresh cycle and records it, so StopShooting can stop the one now
        // running.
        shootingSequence = StartShootingSequencePattern01();
        StartCoroutine(shootingSequence);
    }
    
    void OnCollisionEnter(Collision col) {
        if (col.gameObject.tag == "GameLimits") {
            return;
        }
        // Only a hitpoints value already below 1 counts; the collision itself does no damage here.
        if (hitpoints < 1.0f) {
            Debug.Log("OnCollisionEnter 1 - Enemy");
            StartCoroutine(DestroyEnemy());
        } else {
            
        }
    }

    IEnumerator DestroyEnemy() {
        // The dead flag stops repeat collisions during the one-second wait from running this
        // again.
        if (!dead) {
            GameObject explo = Instantiate(explosion, model.transform.position, Quaternion.identity) as GameObject;
            Destroy(explo, 2.0f);
            TSGameController.s_Instance.SetCameraShakePower(1);
            dead = true;
            model.SetActive(false);
            collider.enabled = false;
            if (audioDeath) {
                TSSoundController.instance.Play(audioDeath, 0.5f, 1.0f, transform.position);
            }
            // Stops the running volley loop, so no turret starts firing after the bullets are
            // cleared.
            StopCoroutine(shootingSequence);
            TSGameController.s_Instance.DestroyFrigateBullets();
            TSGameController.s_Instance.AddPoints(points);
            TSGameController.s_Instance.bossFrigateDestroyed = true;
			TSGameController.s_Instance.ResetAntiBlockSystem();
			yield return new WaitForSeconds(1);
			// The kill is credited with originator -1 after the wait, just before the object is
			// destroyed.
			TSGameController.s_Instance.IncrementNumberOfKills(-1);
            Destroy(gameObject);
        }
    }
}
