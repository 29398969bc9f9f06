namespace Game.Unit
{
    /// <summary>
    /// What one Shoot call hands to each shot of its burst.
    /// </summary>
    public class ShootParams
    {
        public DestroyableObject sender;
        public int team;
        public int level;
        public float bulletSpeed;
        public float range;
    }
}
