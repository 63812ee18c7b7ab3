using UnityEngine;
using System.Collections;

/// <summary>
/// Frigate turret: fires nShots of its bullet prefab along its facing, timeBetweenShots apart. Its
/// bullets are the frigate's bullets that TSGameController.DestroyFrigateBullets clears.
/// </summary>
public class TSTurret : MonoBehaviour {
    public TSBullet bullet;
    public int nShots = 3;
    public float timeBetweenShots = 0.3f;

    public void StartDefaultShootingPattern() {
        StartCoroutine(DefaultShootingPattern());
    }

    public void StopShooting() {
        StopAllCoroutines();
    }

    IEnumerator DefaultShootingPattern() {
        for (int i = 0; i < nShots; i++) {
            // No shots while the game is paused.
            if (!TSGameController.s_Instance.GameInPause()) {
                TSBullet shot = (TSBullet)Instantiate(bullet, transform.position, transform.rotation);
                // Marked as enemy fire, like the enemies' bullets.
                shot.originator = 3;
                TSGameController.s_Instance.frigateBullets.Add(shot);
            }
            yield return new WaitForSeconds(timeBetweenShots);
        }
    }
}
