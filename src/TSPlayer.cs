/*
 * Controls the player ship: movement, firing, power-ups, damage and death. Start picks a firing
 * pattern from the selected aircraft, detaches the moveTo marker and sizes the per-power-up timer
 * arrays from TSGameController.nPowerUps. Each frame the ship moves toward hit.point, which
 * UpdateDestinationPoint sets. The ship is kept within z -8..8 and power-up timers advance. Firing
 * and missiles run on InvokeRepeating, so every start call first cancels the matching schedule.
 * Hits from asteroids, bullets or enemies spend nImpacts or destroy the ship, while a shield
 * absorbs one hit. DestroyShip leads to a continue or game-over screen, and ResetShip brings the
 * ship back under control.
 */
using UnityEngine;
using System.Collections;

public class TSPlayer : MonoBehaviour {
    /// <summary>
    /// Chosen once in Start from the selected aircraft and read by Shoot and by the start and
    /// cancel methods for firing.
    /// </summary>
    public enum ShootingType {
        SingleShoot = 0,
        DualShoot = 1,
        TripleShoot = 2
	};
    public TSBullet bullet;
    public TSBullet specialBullet;

    public int lives = 1;
    public int maxLives = 3;
    public float speed = 0.5f;
    public float rotateSpeed = 3.0f;
    public float bulletDelay = 0.5f;
    public float delayFirstShoot = 0.5f;
    public bool clickToPickup;
    public GameObject lookAtTarget;
    public GameObject shipModel;
    public GameObject shield;
    public GameObject explosion;
    public GameObject[] engines;
    public GameObject moveTo;
    public GameObject moveLook;
    public int originatorId;
    /// <summary>
    /// The number of extra hits the ship can absorb; each one spent turns the collider off for two
    /// seconds, and the ship is destroyed only when this is 0 or less.
    /// </summary>
    public int nImpacts;

    public GameObject bulletPoint;
    public TSBullet[] bullets;
    /// <summary>
    /// Index into bullets used by ResetWeapon to choose the regular bullet prefab.
    /// </summary>
    public int currentBullet;

    public AudioClip audioDeath;
    public AudioClip fxShield;
    public AudioClip fxPickupPwrUp;
    public AudioClip fxBulletTimeOn;
    public AudioClip fxBulletTimeOff;

    [HideInInspector]
    public RaycastHit hit;

    /// <summary>
    /// While this is true, a collision with anything except a pickup only drops the shield and does
    /// no damage.
    /// </summary>
    private bool invunerable;
    public bool inControl;
    public bool invertMovement = false;
    private bool shooting;
    private int nDifferentBullets;

    private Vector3 pos;

    /// <summary>
    /// Cleared whenever a contact ends; no shown code sets it.
    /// </summary>
    public bool gameLimitsReached;
    /// <summary>
    /// The last position with z inside -8..8; Update snaps back to it when the ship leaves that
    /// range.
    /// </summary>
    Vector3 previousPos;

    public float missileDelay = 5.0f;
    /// <summary>
    /// These four arrays are indexed by PickupType values; a power-up expires once tPowerUp -
    /// tInitPowerUp exceeds its tDurationPowerUp.
    /// </summary>
    private bool[] activePowerUps;
    private float[] tInitPowerUp;
    private float[] tPowerUp; 
    private float[] tDurationPowerUp;
    public TSMissile missilePrefab;
    public GameObject missileBay01;
    public GameObject missileBay02;    
    /// <summary>
    /// Alternates 0 and 1 so that consecutive missiles leave from missileBay01 and missileBay02 in
    /// turn.
    /// </summary>
    private int missileSide;
    private ShootingType typeOfShoot = ShootingType.SingleShoot;


    private bool alreadyShooting;
    
    void Start () {
        DetermineShootingType();

        collider.enabled = true;
        // Detaching the marker lets Update place it in world space at the destination without it
        // moving along with the ship.
        moveTo.transform.parent = null;
        // The ship holds its place until TSInput gives it a destination.
        hit.point = transform.position;
        // The arrays must exist before the first Update, because UpdatePowerUp indexes them every
        // frame.
        InitPowerUpInfo();

        if (explosion != null) {
        }

        bulletPoint.SetActive(true);

        // Spawning this way hides the shield and turns the collider off for one second, giving a
        // short grace period.
        SetInvunerable(false);      
	}

    void DetermineShootingType() {
        int selectedAircraft = TSCommons.instance.GetSelectedAircraft();
        
        // Aircraft are grouped in blocks of five: for example, 7 gives DualShoot, 12 gives
        // TripleShoot, and anything outside 0-14 falls back to SingleShoot.
        switch (selectedAircraft) {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
                typeOfShoot = ShootingType.SingleShoot;
            break;
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
                typeOfShoot = ShootingType.DualShoot;
            break;
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
                typeOfShoot = ShootingType.TripleShoot;
            break;
            default:
                typeOfShoot = ShootingType.SingleShoot;
                break;
        }
    }

    private void InitPowerUpInfo () {
        activePowerUps = new bool[TSGameController.nPowerUps];
        tInitPowerUp = new float [TSGameController.nPowerUps];
        tPowerUp = new float[TSGameController.nPowerUps];
        tDurationPowerUp = new float[TSGameController.nPowerUps];        
    }

    public void InitShootingSystem() {
        Debug.Log("InitShootingSystem");
       
        // Cancelling first keeps repeated calls from stacking extra InvokeRepeating schedules.
        CancelShootingSystem();

        if (typeOfShoot == ShootingType.TripleShoot) {
            // For TripleShoot, both calls repeat every 2 * bulletDelay, offset by half a period.
            // With 0.5 for both delays, Shoot fires at 0.5, 1.5 and 2.5 s, and the extra bullet at
            // 1.0, 2.0 and 3.0 s.
            InvokeRepeating("Shoot", delayFirstShoot, 2 * bulletDelay);
            InvokeRepeating("ShootAdditionalBullet", delayFirstShoot + bulletDelay, 2 * bulletDelay);
        }
        else {
            InvokeRepeating("Shoot", delayFirstShoot, bulletDelay);
        }
       
        alreadyShooting = true;
    }

    /// <summary>
    /// Timers use scaled Time.deltaTime and freeze during pause, so under bullet time (timeScale
    /// 0.5) the 5 s duration lasts about 10 real seconds.
    /// </summary>
    public void UpdatePowerUp() {
		if (TSGameController.s_Instance.GameInPause()) {
            return;
        }
      
        for (int i = 0; i < TSGameController.nPowerUps; i++) {
			if (activePowerUps[i] == true) {
				tPowerUp[i] += Time.deltaTime;
				if (tPowerUp[i] - tInitPowerUp[i] > tDurationPowerUp[i]) {
					DisablePowerUp(i);
				}
			}
		}		
	}
    
    /// <summary>
    /// powerUpId must be a valid PickupType index. Picking up the same type again resets its timers
    /// to zero, which restarts its full duration.
    /// </summary>
    public void ActivatePowerUp (int powerUpId) {
        if (fxPickupPwrUp) {
            TSSoundController.instance.Play(fxPickupPwrUp, 1.0f, 1.0f, transform.position);
        }

        activePowerUps[powerUpId] = true;
		tInitPowerUp[powerUpId] = 0.0f;
		tPowerUp[powerUpId] = 0.0f;

        switch (powerUpId) {
			case (int) TSPickup.PickupType.PickupShield:
                ActivateShield();
                // Shield and bomb are one-shot effects marked inactive at once, so the timer never
                // expires them; the shield lasts until something hits it.
                tDurationPowerUp[powerUpId] = 0.0f;
                activePowerUps[powerUpId] = false;
			break;
			case (int) TSPickup.PickupType.PickupMissile:
                // After 21 s of game time, UpdatePowerUp calls DisablePowerUp, which stops the
                // missile schedule.
                tDurationPowerUp[powerUpId] = 21.0f;
                ActivateMissiles();
				break;
			case (int) TSPickup.PickupType.PickupBulletTime:
                tDurationPowerUp[powerUpId] = 5.0f;
                if (fxBulletTimeOn) {
                    TSSoundController.instance.Play(fxBulletTimeOn, 0.55f, 1.0f, transform.position);
                }
                ActivateBulletTime();
				break;
			case (int) TSPickup.PickupType.PickupBomb:
                ActivateMegaBomb();
                tDurationPowerUp[powerUpId] = 0.0f;
                activePowerUps[powerUpId] = false;
            break;            
        }
	}

    private void ActivateShield() {
        SetInvunerable(true);        
    }

    private void ActivateMissiles () {
        StopLaunchingMissiles();
        // The first missile fires after half the delay and then one fires every delay. With 5 s
        // that gives launches at 2.5, 7.5, 12.5 and 17.5 s, so four within the 21 s duration.
        InvokeRepeating("LaunchMissile", missileDelay * 0.5f, missileDelay);
	}

    private void ActivateBulletTime() {
        // The time scale is global, so bullet time slows the whole game, including Invoke
        // schedules and this ship's own timers.
        Time.timeScale = 0.5f;
    }

    private void ActivateMegaBomb() {
        TSGameController.s_Instance.SetCameraShakePower(1.0f);
        TSGameController.s_Instance.DestroyAllEnemies();
    }
	
    /// <summary>
    /// Shield and bomb take no cleanup here; the missile and bullet-time branches undo what
    /// ActivatePowerUp started.
    /// </summary>
    private void DisablePowerUp (int powerUpId) {
        activePowerUps[powerUpId] = false;
		tPowerUp[powerUpId] = 0.0f;
		tInitPowerUp[powerUpId] = 0.0f;
		
		switch (powerUpId) {
			case (int) TSPickup.PickupType.PickupShield:
                DisableShield();	                
			break;			
			case (int) TSPickup.PickupType.PickupBulletTime:
                if (fxBulletTimeOff) {
                    TSSoundController.instance.Play(fxBulletTimeOff, 0.55f, 1.0f, transform.position);
                }
                DisableBulletTime();																	
			break;	
			case (int) TSPickup.PickupType.PickupMissile:
                DisableMissiles();
			break;
			case (int) TSPickup.PickupType.PickupBomb:

			break;
		}
	}	

    /// <summary>
    /// Run on death, so bullet time restores the normal time scale and missile launches stop.
    /// </summary>
    private void DisableAllPowerups() {
        for (int i = 0; i < TSGameController.nPowerUps; i++) {
            if (activePowerUps[i] == true) {
                DisablePowerUp(i);
            }
        }
    }
	
    private void DisableShield() {
	
	}
	
    private void DisableBulletTime() {
        Time.timeScale = 1.0f;
	}

	private void DisableMissiles () {
        StopLaunchingMissiles();
	}

    /// <summary>
    /// Passing false hides the shield and turns off the collider, and the coroutine clears the flag
    /// and restores the collider after one second. Passing true shows the shield and sets the flag
    /// while leaving the collider as it is.
    /// </summary>
    public void SetInvunerable(bool aValue) {
        if (shield != null) {
            shield.SetActive(aValue);
        }

        if (aValue == false) {                      
            collider.enabled = false;
            StartCoroutine(Invunerable(1.0f));
        }
        else {
            invunerable = aValue;
        }
    }

    void ResetPlayer() {    
        if (bullets != null) {
            nDifferentBullets = bullets.Length;
        }
        else {
            Debug.LogError("Invalid bullets array");
        }
    }

    void OnApplicationQuit() {
    }    		

	void OnCollisionExit(Collision col){
		gameLimitsReached = false;
	}

    /// <summary>
    /// Spends one impact and disables collisions for two seconds; afterwards the coroutine clears
    /// invunerable and restores the collider.
    /// </summary>
    void DecrementRemainingImpacts() {
        Debug.Log("DecrementRemainingImpacts");
        collider.enabled = false;        
        nImpacts--;        
        StartCoroutine(Invunerable(2.0f));        
    }

    void OnCollisionEnter(Collision col) {
        string tag = col.gameObject.tag;
        
        if (!invunerable) {
            if (tag == "Asteroid") {
                // The asteroid's hitpoints are set to -1 whether or not the ship survives the hit.
                col.gameObject.GetComponent<TSAsteroid>().hitpoints = -1.0f; // destroy it!
                if (nImpacts > 0) {
                    DecrementRemainingImpacts();
                }
                else {
                    DestroyShip();
                }
            }
            else if (tag == "Bullet") {
                // Layer 13 records loosingCondition 2 and any other layer records 0; the same
                // hit-or-destroy rule follows in both cases.
                if (col.gameObject.layer != 13)  {
                    TSGameController.s_Instance.loosingCondition = 0;
                }
                else {
                    TSGameController.s_Instance.loosingCondition = 2;
                }

                if (nImpacts > 0) {
                    DecrementRemainingImpacts();
                }
                else {
                    DestroyShip();
                }
            }
            else if (tag == "Enemy") { 
			    TSGameController.s_Instance.loosingCondition = 2;
                if (nImpacts > 0) {
                    DecrementRemainingImpacts();
                }
                else {
                    DestroyShip();
                }
            }
            else if (tag == "Pickup") {
                TSPickup pickup = col.gameObject.GetComponent<TSPickup>();
                if (pickup != null) {
                    // The power-up itself is applied by TSPickup's own collision handler, which
                    // calls ActivatePowerUp.
                    return;
                }
            }
        }
        else {
            // The shield absorbs this hit: the other object takes no damage from the ship, and
            // SetInvunerable(false) gives one second without collisions.
            if (tag != "Pickup") {                
                Debug.Log("REMOVE INVUNERABLE");
                
                if (fxShield) {
                    TSSoundController.instance.Play(fxShield, 0.35f, 1.0f, transform.position);
                }

                SetInvunerable(false);
            }
        }
    }

    IEnumerator Invunerable (float seconds) {
        yield return new WaitForSeconds(seconds);
        invunerable = false;
        collider.enabled = true;
    }

    /// <summary>
    /// The flag, collider and control changes below make the dead ship ignore further hits and
    /// input. The continue pop-up appears only when the wave reached is at least
    /// MIN_WAVE_REACHED_TO_SHOW_CONTINUE and another try remains; every other case ends in the
    /// game-over screen.
    /// </summary>
    public void DestroyShip() {
        Debug.Log("DESTROY PLAYER SHIP");
        GameObject explo = Instantiate(explosion, shipModel.transform.position, rigidbody.rotation) as GameObject;
        Destroy(explo, 2);

        TSGameController.s_Instance.SetCameraShakePower(1.0f);
        TSGameController.s_Instance.loosingCondition2Player = originatorId;

        // here to avoid the problem with forcefield
        if (shield != null) {
            shield.SetActive(false);
        }
        CancelShootingSystem();
        if (audioDeath) {
            TSSoundController.instance.Play(audioDeath, 0.75f, 1.0f, transform.position);
        }

        invunerable = true;
        collider.enabled = false;
        inControl = false;
        shipModel.SetActive(false);
        DisableAllPowerups();

        if (TSGameController.s_Instance.GetCurrentWave() >= TSCommons.MIN_WAVE_REACHED_TO_SHOW_CONTINUE) {
            if (TSGameController.s_Instance.WeHaveAnotherTry()) {
                TSGameController.s_Instance.ShowContinuePopUp();
            }
            else {
                TSGameController.s_Instance.ShowGameOverScreen();
            }
        }
        else {
            TSGameController.s_Instance.ShowGameOverScreen();
        }
    }

    /// <summary>
    /// Firing stays cancelled; it resumes only after StartShooting or InitShootingSystem is called.
    /// </summary>
    public void ResetShip() {
        Debug.Log("Reset Ship");
        CancelShootingSystem();
        shipModel.SetActive(true);
        collider.enabled = true;
        // Clears the flag DestroyShip set, so the next hit is not taken as a shield hit.
        invunerable = false;
        inControl = true;
    }

    public void StartShooting() {                
        CancelShootingSystem();

        if (typeOfShoot == ShootingType.TripleShoot) {
            InvokeRepeating("Shoot", delayFirstShoot, 2.0f * bulletDelay);
            InvokeRepeating("ShootAdditionalBullet", delayFirstShoot + bulletDelay, 2.0f * bulletDelay);
        }
        else {
            InvokeRepeating("Shoot", delayFirstShoot, bulletDelay);
        }

        alreadyShooting = true;        
    }

    public void ShootAdditionalBullet () {
        if (TSGameController.s_Instance.GameInPause()) {
            return;
        }
        // The special bullet always spawns at bulletPoint with the ship's rotation and carries
        // originatorId, so its hits are credited to this player.
        TSBullet firstBullet = (TSBullet)Instantiate(specialBullet, bulletPoint.transform.position, transform.rotation);
        firstBullet.originator = originatorId;    
    }
	
	public void Shoot () {
        if (TSGameController.s_Instance.GameInPause()) {
            return;
        }

        switch(typeOfShoot) {
            case ShootingType.SingleShoot:
                TSBullet firstBullet = (TSBullet)Instantiate(bullet, bulletPoint.transform.position, transform.rotation);
                firstBullet.originator = originatorId;
            break;
            case ShootingType.DualShoot:
            case ShootingType.TripleShoot:
                // Dual and triple both fire two regular bullets 0.6 units apart on each side along
                // z; triple adds the special bullet on the alternate beat.
                TSBullet upperBullet = (TSBullet)Instantiate(bullet, bulletPoint.transform.position + new Vector3(0, 0, 0.6f), transform.rotation);
                upperBullet.originator = originatorId;

                TSBullet lowerBullet = (TSBullet)Instantiate(bullet, bulletPoint.transform.position - new Vector3(0, 0, 0.6f), transform.rotation);
                lowerBullet.originator = originatorId;
            break;
        }
	}

    public void CancelShootingSystem() {
        CancelInvoke("Shoot");
        // Only TripleShoot schedules the extra bullet, so only it needs to cancel that schedule.
        if (typeOfShoot == ShootingType.TripleShoot) {
            CancelInvoke("ShootAdditionalBullet");
        }
        alreadyShooting = false;
    }

    public void LaunchMissile() {
        if (TSGameController.s_Instance.GameInPause()) {
            return;
        }

        // Takes whichever Enemy-tagged object Unity returns first; if none exists, the missile
        // falls back to the frigate chosen by originatorId.
        GameObject target = GameObject.FindGameObjectWithTag("Enemy");

        switch (missileSide) {
		    case 0:
                TSMissile firstFrontBay = (TSMissile)Instantiate(missilePrefab, missileBay01.transform.position, this.transform.rotation);        
                firstFrontBay.originator = originatorId;
                firstFrontBay.SetMissileTarget(target);
            break;
            default:
                TSMissile secondFrontBay = (TSMissile)Instantiate(missilePrefab, missileBay02.transform.position, this.transform.rotation);
                secondFrontBay.originator = originatorId;
                secondFrontBay.SetMissileTarget(target);
             break;
        }

        // Counting modulo 2 gives the bay sequence 0, 1, 0, 1.
        missileSide++;
		missileSide = missileSide % 2;
	}

    public void StopLaunchingMissiles() {
        CancelInvoke("LaunchMissile");
    }

    public bool AlreadyShooting() {
        return alreadyShooting;
    }
    
	public void UpgradeWeapon() {
    
	}    

	/// <summary>
	/// Requires at least one entry in bullets; afterwards the regular bullet is always the first
	/// prefab.
	/// </summary>
	public void ResetWeapon() {
        currentBullet = 0;
        bullet = bullets[currentBullet];
	}	

	void Update () {
        // Steering: the marker goes to the destination TSInput chose and the ship moves toward it.
        if (inControl && !TSGameController.s_Instance.GameInPause()) {
            moveTo.transform.position = hit.point;
            // speed is in units per second, so 0.5 covers half a unit per second until the ship
            // reaches hit.point.
            transform.position = Vector3.MoveTowards(transform.position, hit.point, speed * Time.deltaTime);
        }

		// This check runs even when the ship is not in control. A step from z 7.99 to 8.01 is
		// undone by returning to 7.99, and only positions inside the range update previousPos.
		if (transform.position.z > 8.0f) {
			transform.position = previousPos;
		} 
        else if (transform.position.z < -8.0f) {
			transform.position = previousPos;
		}
        else {
			previousPos = transform.position;
		}
        
        // Power-up timers advance after movement; UpdatePowerUp returns early during pause.
        UpdatePowerUp();
    }
    
    /// <summary>
    /// Only stores the new destination; Update moves the ship and the marker toward it on later
    /// frames.
    /// </summary>
    public void UpdateDestinationPoint(RaycastHit newDestination) {
        hit = newDestination;
    }
}
