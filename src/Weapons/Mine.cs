/*
 * Weapon subtype that adds no members; only its type distinguishes it.
 */
namespace Weapons
{
    [System.Serializable]
    public class Mine : Weapon
    {
        
    }
}
