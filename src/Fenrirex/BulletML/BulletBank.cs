using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.BulletML {

	[System.Serializable]
	public class BulletBankEntry
	{
		public GameObject prefab;
		public Sprite sprite;
		public string name = "new bullet";
		public float TimeToLiveInSeconds = 10;
		public bool DestroyWhenOutOfScreen = true;
	}

	/// <summary>
	/// Asset holding the list of bullet prefabs and each one's default lifetime and off-screen
	/// behaviour.
	/// </summary>
	public class BulletBank : ScriptableObject {
	
		/*
		 * liste des prefabs de bullets
		 * comportement par defaut d un bullet
		 */

		public List<BulletBankEntry> bullets;

		public void CreateBullet()
		{
			// New entries start with a 10-second lifetime and off-screen destruction on.
			bullets.Add(new BulletBankEntry());
		}
	}
}
