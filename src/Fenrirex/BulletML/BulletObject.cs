using System;
using BulletMLLib;
using UnityEngine;

namespace Fenrirex.BulletML {

	/// <summary>
	/// BulletML bullet instance.
	/// </summary>
	public class BulletObject : Bullet
	{
		/// <summary>
		/// Occurs when on bullet spawned.
		/// </summary>
		public event Action<BulletObject, string> OnBulletSpawned;

		/// <summary>
		/// Triggered when the bullet is instanciated through the BulletManager.
		/// </summary>
		public override void InitBullet(){
			// Spawning with no subscriber is allowed. Label comes from the Bullet base.
			if(OnBulletSpawned != null) {
				OnBulletSpawned(this, Label);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Fenrirex.BulletML.BulletObject"/> class.
		/// </summary>
			/// <param name="bulletManager">Bullet manager. Needed for BulletMLLib.</param>
			/// <param name="parent">Bullet source.</param>
		public BulletObject(IBulletManager bulletManager, GameObject parent): base(bulletManager)
		{
			Parent = parent;
		}

		/// <summary>
		/// Gets the bullet source.
		/// </summary>
		/// <value>The parent.</value>
		public GameObject Parent {
			get;
			set;
		}

		/// <summary>
		/// X and Y read and write this field, so moves made through the Bullet base land here.
		/// </summary>
		public Vector2 position;

		public override float X {
			get {
				return position.x;
			}
			set
			{
				position.x = value;
			}
		}

		public override float Y {
			get {
				return position.y;
			}
			set {
				position.y = value;
			}
		}
	}

	/// <summary>
	/// Another type of bullet
	/// </summary>
	public class TopBullet : Bullet
	{

		public Vector2 position;

		/// <summary>
		/// Starts at the origin. Parent can only be set here.
		/// </summary>
		public TopBullet(IBulletManager bulletManager, BulletSourceScript parent): base(bulletManager){
			position = Vector2.zero;

			Parent = parent;
		}

		/// <summary>
		/// Raises nothing on spawn, unlike BulletObject.
		/// </summary>
		public override void InitBullet()
		{

		}

		public BulletSourceScript Parent {
			get;
			private set;
		}

		public override float X {
			get {
				return position.x;
			}
			set
			{
				position.x = value;
			}
		}
		
		public override float Y {
			get {
				return position.y;
			}
			set {
				position.y = value;
			}
		}
	}

}
