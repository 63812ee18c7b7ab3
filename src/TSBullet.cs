/*
 * Drives one projectile: Start turns it by a fixed yaw offset plus a random one, plays the birth
 * sound and starts a lifetime countdown that destroys it. Each physics step sets its velocity
 * along its forward direction, except while the game is paused. FailShoot makes it, after a delay,
 * ease toward a random rotation. On contact it spawns an explosion, takes hit points from
 * asteroids, enemies or frigates, and usually hides its rocket visual and disables its own
 * collider so it hits nothing more.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class TSBullet : MonoBehaviour 
{
	
	public ParticleSystem 	explosion;
	public ParticleSystem 	rocket;
	public float fireRate = 0.5f;
	public bool special = false;
	public float rotationOffset = 0.0f;
	public float RandomRotationOffset = 0.0f;
	public bool diagonalComponentUp = false;
	public bool diagonalComponentDown = false;
	
	public float	spreadDelay	 = 0.25f;
	public float	spreadAmount = 0.5f;
	private	bool	spread		 = false;
	private Quaternion 	rotTarget;

	public AudioClip	audioBirth;
	public AudioClip	audioDeath;

	public Vector2 pitchRandom = new Vector2 (0.5f, 1.5f);

	public float bulletPower = 1.0f;
	public float bulletLifeTime = 2.0f;
	public float bulletSpeed = 3.0f;

	public int originator;				//	0 for player 1, 1 for player 2, 2 for player 1 ufo, 3 for player 2 ufo

	void Start ()
	{
		if( audioBirth )
			TSSoundController.instance.Play(audioBirth, 0.2f, 1.0f, transform.position);

		// Yaw only changes: with rotationOffset 10 and RandomRotationOffset 5 the heading turns by
		// between 5 and 15 degrees.
		Vector3 angles = rigidbody.rotation.eulerAngles;
		angles.y +=  rotationOffset + UnityEngine.Random.Range (-RandomRotationOffset, RandomRotationOffset);
		Quaternion q = rigidbody.rotation;
		q.eulerAngles = angles;
		rigidbody.rotation = q;

		rotTarget = rigidbody.rotation;

		// The lifetime runs from spawn whatever the bullet hits, so a bullet whose collider was
		// disabled keeps existing until bulletLifeTime ends.
		StartCoroutine ("DestroyBullet");
	}

	void Update ()
	{
		
	}

	public void FailShoot()
	{
		StartCoroutine ("Spread");
	}

	/// <summary>
	/// Picks the random target only after spreadDelay and sets spread last, so FixedUpdate starts
	/// easing only once rotTarget holds the random rotation.
	/// </summary>
	IEnumerator Spread ()
	{
		yield return new WaitForSeconds (spreadDelay);
		
		RandomRot ();
		
		spread = true;
	}

	

	IEnumerator DestroyBullet ()
	{
		yield return new WaitForSeconds (bulletLifeTime);
		Destroy (gameObject);
	}

	void OnCollisionEnter (Collision col)
	{
		bool shouldShowForceField = false;
		// Drag zones disable the collider and return before any explosion or damage.
		if(col.transform.tag == "DragZone" )
		{
			collider.enabled = false;
			return;
		}
		ParticleSystem explosion_clone = Instantiate (explosion, transform.position, rigidbody.rotation) as ParticleSystem;
		// The clone is destroyed after the prefab's duration, so each hit leaves no lasting
		// particle objects.
		Destroy (explosion_clone.gameObject, explosion.duration);

		if (col.transform.tag == "Asteroid")
		{
			TSAsteroid asteroid = col.transform.GetComponent<TSAsteroid>();
            asteroid.hitpoints -= bulletPower;

			// Special bullets keep their collider after an asteroid hit and can strike again;
			// asteroids take plain bulletPower even from special bullets.
			if( !special )
			{
				rocket.gameObject.SetActive (false);
				transform.collider.enabled = false;
			}
			
		}
		else if(col.transform.tag == "Enemy")
		{
			TSEnemy enemyScript = col.transform.GetComponent<TSEnemy>();

			// A target tagged Enemy without TSEnemy is handled as a frigate. Special shots deal
			// four times the power, e.g. 1.5 power takes 6 points.
			if(enemyScript != null)
			{
				if( special )
					enemyScript.hitpoints -= bulletPower * 4;
				else
					enemyScript.hitpoints -= bulletPower;

				enemyScript.lastHitOriginator = originator;
			}
			else
			{
				TSFrigate frigate = col.transform.GetComponent<TSFrigate>();
				if( special )
				{
					frigate.ReduceHitPoints(bulletPower * 4 );
				}
				else
				{
					frigate.ReduceHitPoints(bulletPower);
				}
				shouldShowForceField = true;
			}
			
			
			// Frigate hits stop even special bullets; other enemies stop only non-special ones.
			if(shouldShowForceField) 
			{
				rocket.gameObject.SetActive (false);
				transform.collider.enabled = false;
			}
			else
			{
				if( !special )
				{
					rocket.gameObject.SetActive (false);
					transform.collider.enabled = false;
				}
			}
			
		}
		else if(col.transform.tag == "Bullet" )
		{
			rocket.gameObject.SetActive (false);
			transform.collider.enabled = false;
			// A bullet-on-bullet hit is added to the shared cancellation count.
			TSCommons.instance.IncrementBulletsCancelled();
			
		}
		else
		{
			rocket.gameObject.SetActive (false);
			transform.collider.enabled = false;
		}

		// Impact effects run only on high-end devices; frigates get a 0.1 hit effect, other
		// targets with a Forcefield a 0.5 one.
		if(TSUtils.IsHighEndDevice())
		{
			ContactPoint contact	= col.contacts[0];
			Quaternion rot	 		= Quaternion.FromToRotation(Vector3.up, contact.normal);
			Vector3 pos 			= contact.point;
			if(shouldShowForceField) 
			{
				TSFrigate frigate = col.transform.GetComponent<TSFrigate>();
				frigate.forceFieldEffect.OnHit(pos, 0.1f, 1f );
			}
			else
			{
				Forcefield forceField = col.transform.gameObject.GetComponent<Forcefield>();
				if( forceField != null )
				{
					forceField.OnHit(pos, 0.5f, 1f );
				}
			}
		}
	}

	void FixedUpdate ()
	{
		if (TSGameController.s_Instance.GameInPause ())
						return;
		
		// Velocity is reassigned every step, so any rotation change steers the bullet at constant
		// speed.
		rigidbody.velocity = transform.forward * bulletSpeed;
		
		if (spread) 
		{
			// With spreadAmount 0.5 and a 0.02 s step, t is 0.01, so each step covers 1% of the
			// remaining angle.
			rigidbody.rotation = Quaternion.Lerp (rigidbody.rotation, rotTarget, Time.deltaTime * spreadAmount);
		}
	}

	void RandomRot ()
	{
		rotTarget = UnityEngine.Random.rotation;
	}
	
}
