/*
 * Holds the player-level table as a ScriptableObject that is loaded lazily from Resources under
 * "PlayerLevelsList" and answers static queries about it. Entry i of levelInfos and of rewards
 * describes level i+2. Level 1 needs no experience and uses firstLevelFrame. Each static accessor
 * calls Init first, so the asset loads on first use.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class PlayerLevelInfo
    {
        public int ExpToLevel;
        public Sprite Frame;
    }

    [CreateAssetMenu(fileName = "Assets/Resources/PlayerLevelsList", menuName = "GameConfigs/Base/PlayerLevelsList", order = 1)]
    public class PlayerLevelsList : ScriptableObject
    {
        private static PlayerLevelsList instance;

        public PlayerLevelInfo[] levelInfos;
        public Sprite firstLevelFrame;
        
        public LevelReward[] rewards;

        public static void Init()
        {
            if (instance != null) {
                return;
            }
            instance = Resources.Load<PlayerLevelsList>("PlayerLevelsList");
        }

        /// <summary>
        /// Returns the experience threshold for reaching the level, which is 0 below level 2. Past
        /// the table, the gap between the last two entries repeats. With entries 100, 250 and 450,
        /// level 4 gives 450 and level 6 gives 450 + (6-1-3)*200 = 850.
        /// </summary>
        public static int ExpToLevel(int level)
        {
            if (level < 2) {
                return 0;
            }
            Init();
            if (level - 2 < instance.levelInfos.Length) {
                return instance.levelInfos[level-2].ExpToLevel;
            }
            
            var step = instance.levelInfos[instance.levelInfos.Length-1].ExpToLevel - instance.levelInfos[instance.levelInfos.Length-2].ExpToLevel;
            
            return instance.levelInfos[instance.levelInfos.Length-1].ExpToLevel + (level-1-instance.levelInfos.Length)*step;
        }

        /// <summary>
        /// Levels past the table keep the last entry's frame.
        /// </summary>
        public static Sprite GetFrame(int level)
        {
            Init();
            if (level < 2) {
                return instance.firstLevelFrame;
            }
            if (level - 2 < instance.levelInfos.Length) {
                return instance.levelInfos[level-2].Frame;
            }
            return instance.levelInfos[instance.levelInfos.Length-1].Frame;
        }

        /// <summary>
        /// Returns null for levels below 2 or beyond the level table; otherwise the reward for
        /// level L is rewards[L-2].
        /// </summary>
        public static LevelReward GetReward(int level)
        {
            Init();
            if (level >=2 && level - 2 < instance.levelInfos.Length) {
                return instance.rewards[level-2];
            }
            return null;
        }

        public static LevelReward[] GetAllRewards()
        {
            Init();
            return instance.rewards;
        }
    }
}
