using UnityEngine;

namespace Game.Unit
{
    /// <summary>
    /// The body model's animation; the hangar preview removes it.
    /// </summary>
    public class BodyAnimator : MonoBehaviour
    {
    }
}
