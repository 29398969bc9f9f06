/*
 * Derives the player's level from the Experience balance in Money, using the thresholds from
 * PlayerLevelsList, and recomputes it whenever that balance changes.
 */
using System;
using Data;
using PlayerInfo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms.Impl;
using Random = UnityEngine.Random;


namespace PlayerInfo
{
    public static class PlayerLevel
    {
        private static int level = 0;
        

        public static int Level => level;
        public static int ExpToLevelUp => PlayerLevelsList.ExpToLevel(level+1);
        public static int CurrentExp => Money.Get(Money.Param.Experience);
        /// <summary>
        /// Gives the progress fraction within the current level; with thresholds of 250 for level 3
        /// and 450 for level 4 and 300 experience, it is (300-250)/(450-250) = 0.25.
        /// </summary>
        public static float ExpAmountToLevelUp => (Money.Get(Money.Param.Experience) - PlayerLevelsList.ExpToLevel(Level)) / (float) (ExpToLevelUp - PlayerLevelsList.ExpToLevel(Level));

        private static bool initialized = false;

        public static void Init()
        {
            if (initialized) {
                return;
            }

            Recalc();

            Money.OnParamChanged.AddListener(Recalc);

            initialized = true;
        }
        
        private static void Recalc()
        {
            // Counts up while the threshold is reached and then steps back one, leaving the
            // highest level whose threshold is met. Starting from 0 with 300 experience and
            // thresholds 100, 250 and 450 for levels 2 to 4, it stops at 3.
            while (PlayerLevelsList.ExpToLevel(level) <= Money.Get(Money.Param.Experience) ) {
                level++;
            }
            level--;
        }

        private static void Recalc(Money.Param type, int value)
        {
            if (type == Money.Param.Experience)
            {
                Recalc();
            }
        }
    }
}
