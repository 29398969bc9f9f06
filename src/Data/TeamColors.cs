/*
 * Supplies the friendly or enemy team color from a TeamColors asset that is loaded from Resources
 * on first request.
 */
using UnityEngine;

namespace Data
{
    [CreateAssetMenu(fileName = "Assets/Resources/TeamColors", menuName = "GameConfigs/Base/TeamColors", order = 1)]
    public class TeamColors : ScriptableObject
    {
        private static TeamColors instance;

        public Color colorFriendly = Color.green;
        public Color colorEnemy = Color.red;

        private static void Init()
        {
            // Unity's implicit bool check on an object is false for both null and destroyed
            // objects, so either case triggers a reload.
            if (instance) {
                return;
            }
            instance = Resources.Load<TeamColors>("TeamColors");
        }
        
        public static Color GetColor(bool friendly) {
            Init();
            return friendly ? instance.colorFriendly : instance.colorEnemy;
        }
    }
}
