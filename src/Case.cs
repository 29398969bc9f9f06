using System;
using UnityEngine;

/// <summary>
/// A loot case: it opens TimeToOpen seconds after it is got (0 or less opens at once) and drops
/// each resource in a random amount between MinCount and MaxCount.
/// </summary>
[Serializable]
public class Case
{
    public int ID;
    public string Name;
    public float TimeToOpen;
    public DropResourse[] Resourses;
    public Sprite Icon;
    public Sprite IconOpen;

    [Serializable]
    public class DropResourse
    {
        public PlayerInfo.Money.Param Type;
        public int MinCount;
        public int MaxCount;
    }
}
