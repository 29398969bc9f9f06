/*
 * Runs each player-data subsystem's Init once in a fixed order; PlayerLevel comes after Money
 * because its Init reads experience and subscribes to Money changes.
 */
using UnityEngine;

namespace PlayerInfo
{
    public static class PlayerInfoInitializer
    {
        private static bool initialized = false;

        public static void Init()
        {
            if (initialized)
            {
                return;
            }

            Money.Init();
            Units.Init();
            PlayerCases.Init();
            PlayerStatistics.Init();
            PlayerLevel.Init();
            initialized = true;
        }
    }
}
