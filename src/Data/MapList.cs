using System;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// The battle maps, by id (the index in the list), from the Resources asset "MapList".
    /// </summary>
    [CreateAssetMenu(fileName = "Assets/Resources/MapList", menuName = "GameConfigs/Base/MapList", order = 1)]
    public class MapList : ScriptableObject
    {
        public enum MapType
        {
            TeamDeathmatch, Crystals, HoldPoint
        }

        [Serializable]
        public class Map
        {
            public string Name;
            public string Description;
            public Sprite Icon;
            public MapType Type;
            public int LevelRequired;
            /// <summary>
            /// The scene a battle on this map loads.
            /// </summary>
            public string Scene;
        }

        private static MapList instance;

        public Map[] maps;
        /// <summary>
        /// One icon per MapType, in the order of the enum.
        /// </summary>
        public Sprite[] typeIcons;

        private static void Init()
        {
            if (instance == null)
            {
                instance = Resources.Load<MapList>("MapList");
            }
        }

        public static Map GetMap(int id)
        {
            Init();
            return instance.maps[id];
        }

        public static Sprite GetMapTypeIcon(MapType type)
        {
            Init();
            return instance.typeIcons[(int) type];
        }
    }
}
