/*
 * A drifting power-up that a ship can collect. After it is spawned, InitPowerUpContent sets its
 * type, level and direction; until then, type stays undefined and Update does nothing. While
 * active, it is pushed by a constant sideways force and spins. On pause it freezes its rigidbody
 * and saves its motion, and on resume it restores that motion. The first collision explodes it,
 * hands its type to TSPlayer when the other object is tagged Player, and hides it. It is destroyed
 * after lifetime seconds in any case, or one second after ForceDestroyPowerUp.
 */
using UnityEngine;
using System.Collections;

public class TSPickup : MonoBehaviour {
    /// <summary>
    /// The numeric values double as indices into powerUpContent, powerUpExplosions, powerUpSounds
    /// and TSPlayer's power-up arrays, which is why Undefined is -1 and outside that range.
    /// </summary>
    public enum PickupType {
	    PickupUndefined = -1,
        PickupBulletTime = 0,
	    PickupShield = 1,
	    PickupBomb = 2,
	    PickupMissile = 3
    }
    public const int   DEFAULT_LEVEL = 1;
    public GameObject[] powerUpContent;
    public GameObject[] powerUpExplosions;
    public AudioClip[] powerUpSounds;

    private int nContents;
    public float powerUpPower = 200.0f;

    public float lifetime = 10.0f;

    public float shieldDuration;
    public float missileDuration;
    public float bulletTimeDuration;

    /// <summary>
    /// Set once in InitPowerUpContent as (powerUpPower * direction, 0, 0) and applied every
    /// unpaused frame.
    /// </summary>
    Vector3 force;
    private int flyingDir;
    /// <summary>
    /// Tracks the pause state so that OnPauseGame and OnResumeGame each run once per transition
    /// instead of every frame.
    /// </summary>
    private bool inPause;
    private bool picked;
    Vector3 savedVelocity;
    Vector3 savedAngularVelocity;

    private int powerUpLvl = DEFAULT_LEVEL;
    private PickupType type = PickupType.PickupUndefined;

    private void DisablePowerUpContents() {
		for (int i=0; i<nContents; i++) {
			powerUpContent[i].SetActive(false);
		}	
	}

    /// <summary>
    /// Among the first nContents entries, only the one at powerUpId is switched on and all others
    /// are switched off.
    /// </summary>
    private void ActivatePowerUpContent(int powerUpId) {
		for (int i=0; i<nContents; i++) {
			if (i == powerUpId) {
				powerUpContent[i].SetActive(true);	
			}
			else {
				powerUpContent[i].SetActive(false);
			}				
		}	
	}

    void OnPauseGame () {
		savedVelocity = rigidbody.velocity;
		savedAngularVelocity = rigidbody.angularVelocity;
		// Making the body kinematic stops physics from moving it; the saved velocities are
		// reapplied by OnResumeGame.
		rigidbody.isKinematic = true;
	}

	void OnResumeGame () {
		rigidbody.isKinematic = false;
		// VelocityChange applies the saved motion instantly and ignores mass, so the pickup
		// continues as it moved before the pause.
		rigidbody.AddForce(savedVelocity, ForceMode.VelocityChange);
		rigidbody.AddTorque(savedAngularVelocity, ForceMode.VelocityChange);
	}

    public string PowerUpToString () {
		switch (type) {
			case PickupType.PickupShield:
				return "PickupType.PickupShield";		
			case PickupType.PickupMissile:
				return "PickupType.PickupMissile";		
			case PickupType.PickupBulletTime:
				return "PickupType.PickupBulletTime";
			case PickupType.PickupBomb:
				return "PickupType.PickupBomb";
		}
		return "PickupUndefined";
	}    
    
    /// <summary>
    /// An unmatched powerUpType leaves type undefined, which keeps Update from processing, but the
    /// content entry at that index is still activated below.
    /// </summary>
    public void InitPowerUpContent(int powerUpType, int level, int direction) {
        powerUpLvl = level;
        flyingDir = direction;

        switch (powerUpType) {
		    case (int) PickupType.PickupShield:
			    type = PickupType.PickupShield;
		    break;
		    case (int) PickupType.PickupMissile:
		    	type = PickupType.PickupMissile;
            break;
		    case (int) PickupType.PickupBulletTime:
			    type = PickupType.PickupBulletTime;
	        break;
		    case (int) PickupType.PickupBomb:
			    type = PickupType.PickupBomb;
		    break;  
        }
        // The field itself is multiplied, so power 200 with direction -1 becomes -200 and pushes
        // along negative x; a second call would apply the sign again.
        powerUpPower *= flyingDir;

		force = new Vector3 (powerUpPower, 0, 0);

		powerUpContent[powerUpType].SetActive(true);
	}

	void Start () {
        DisablePowerUpContents();
        StartCoroutine(DestroyPowerUp());
	}

    IEnumerator DestroyPowerUp() {
        yield return new WaitForSeconds(lifetime);
        Destroy(gameObject);
    }

	void Update () {
        if (type != PickupType.PickupUndefined) {
            processPowerUp();
        }
    }

    private void processPowerUp() {
        if (TSGameController.s_Instance.GameInPause()) {
            if (!inPause) {
                inPause = true;
                OnPauseGame();
            }
            return;
        }
        else {
            if (inPause) {
                inPause = false;
                OnResumeGame();
            }
        }

        MovementInStraightLine();
        transform.Rotate(Vector3.up * Time.deltaTime * 20.0f);
    }

    private void MovementInStraightLine () {
		// AddForce in its default mode is applied every frame, so the pickup keeps gaining speed
		// along x while it is unpaused.
		rigidbody.AddForce (force);
	}	

    void OnCollisionEnter(Collision col) {
		// The picked flag makes only the first collision count, even if more contacts arrive
		// before the collider shuts off.
		if (!picked) {			
            GameObject explosion = Instantiate(powerUpExplosions[(int)type], transform.position, Quaternion.identity) as GameObject;
            Destroy(explosion, 2);	

			picked = true;
			collider.enabled = false;			
			
			// Only a Player-tagged object receives the effect; any other collision still consumes
			// and hides the pickup.
			if (col.transform.tag == "Player") { // player
				col.gameObject.GetComponent<TSPlayer> ().ActivatePowerUp ((int)type);
			}
			
			powerUpContent[(int)type].SetActive(false);		
			// The object stays invisible and without a collider until the lifetime coroutine
			// destroys it.
			this.gameObject.renderer.enabled = false;
		}
	}

    public void ForceDestroyPowerUp() {
        StartCoroutine(DestroyPowerUpNow());
    }

    /// <summary>
    /// Hides the pickup at once, as a collection does, but destroys it after one second instead of
    /// waiting for lifetime.
    /// </summary>
    IEnumerator DestroyPowerUpNow() {
        GameObject explosion = Instantiate(powerUpExplosions[(int)type], transform.position, Quaternion.identity) as GameObject;
        Destroy(explosion, 2);	

        collider.enabled = false;			
        powerUpContent[(int)type].SetActive(false);		
        this.gameObject.renderer.enabled = false;
        yield return new WaitForSeconds(1.0f);
        Destroy(gameObject);
    }
}
