using System;

namespace Data
{
    /// <summary>
    /// Reward for reaching a player level. Value is the case name, the map id, the unit name, or
    /// "coin,N" / "crystal,N" for money.
    /// </summary>
    [Serializable]
    public class LevelReward
    {
        public enum RewardType
        {
            Case, Map, Unit, Money
        }

        public RewardType Type;
        public string Value;
    }
}
