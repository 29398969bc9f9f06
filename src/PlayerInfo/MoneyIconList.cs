/*
 * Gives the sprite of a balance from a config asset that is loaded from Resources on the first
 * GetIcon call and then kept in a static field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayerInfo
{
    /// <summary>
    /// The icon of each balance, from the Resources asset "MoneyIconList".
    /// </summary>
    [CreateAssetMenu(fileName = "Assets/Resources/MoneyIconList", menuName = "GameConfigs/Base/MoneyIconList", order = 1)]
    public class MoneyIconList : ScriptableObject
    {
        [Serializable]
        public class Item
        {
            public Money.Param Type;
            public Sprite Icon;
        }

        private static MoneyIconList instance;

        public List<Item> items;

        public static Sprite GetIcon(Money.Param type)
        {
            if (instance == null)
            {
                instance = Resources.Load<MoneyIconList>("MoneyIconList");
            }

            // The first item of the type wins; a type with no item gives a null sprite.
            var item = instance.items.Find(i => i.Type == type);
            return item != null ? item.Icon : null;
        }
    }
}
