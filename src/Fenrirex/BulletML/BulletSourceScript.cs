using UnityEngine;

namespace Fenrirex.BulletML {

	/// <summary>
	/// The component a TopBullet comes from.
	/// </summary>
	public class BulletSourceScript : MonoBehaviour {
	}
}
