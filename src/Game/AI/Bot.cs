/*
 * Base class for AI drivers. Init stores the unit and map, makes MoveDirection the unit
 * controller's steering source, and rolls a difficulty from the player's statistics.
 */
using UnityEngine;
using Game.Unit;

namespace Game.AI
{
    public abstract class Bot : MonoBehaviour
    {
        [SerializeField] protected float difficulty;

        protected UnitObject unit;
        protected bool freeze;
        protected bool initialized;
        
        protected MapInfo mapInfo;

        public static float Difficulty
        {
           get
           {
               // Each ratio is capped at 1, and the +2 and +5 keep the divisors above zero.
               // Example: 8 kills and 2 deaths give 1, and 1 win in 5 games gives 0.1. Then (1.1 ±
               // 0.1) * 0.5 lands between 0.5 and 0.6.
               float ratioSum = Mathf.Min(1f, (float)PlayerInfo.PlayerStatistics.Get(PlayerInfo.PlayerStatistics.ParamType.Kill) /
                                           (PlayerInfo.PlayerStatistics.Get(PlayerInfo.PlayerStatistics.ParamType.Death) + 2f)) +
                         Mathf.Min(1f, (float) PlayerInfo.PlayerStatistics.Get(PlayerInfo.PlayerStatistics.ParamType.GameWon) /
                                       (PlayerInfo.PlayerStatistics.Get(PlayerInfo.PlayerStatistics.ParamType.GameStart) + 5f));
               return Mathf.Clamp01((ratioSum + Random.Range(-0.1f, 0.1f)) * 0.5f);
           } 
        }
        

        public virtual void Init(UnitObject unit, MapInfo mapInfo)
        {
            // Difficulty is re-rolled on every call, while the unit, the map and the control
            // binding are set only the first time.
            difficulty = Difficulty;
            if (!initialized)
            {
                this.unit = unit;
                this.mapInfo = mapInfo;
                unit.UnitController.SetControl(MoveDirection);
                initialized = true;
            }
        }

        protected abstract Vector3 MoveDirection();

        public virtual void Freeze(bool state) => freeze = state;


    }
}
