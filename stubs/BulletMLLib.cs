// Stand-in for the BulletML library (BulletMLLib): the bullet base class and manager interface that
// Fenrirex.BulletML builds on. A BulletML interpreter would outgrow its callers, so none is here.
namespace BulletMLLib
{
    public interface IBulletManager { }

    public abstract class Bullet
    {
        protected Bullet(IBulletManager myBulletManager) { }

        /// <summary>The label of the BulletML node the bullet comes from.</summary>
        public string Label { get; set; }

        public abstract float X { get; set; }
        public abstract float Y { get; set; }

        public virtual void InitBullet() { }
    }
}
