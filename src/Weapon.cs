/*
 * Serializable weapon stats edited in the Inspector, with one chosen primary stat that scales with
 * level. The getters add ValueLevelUp * (level - 1) only to the stat that primaryValue names, and
 * each setter subtracts the same amount. So a value stored for a level reads back unchanged at
 * that level. GetPrimaryValue calls the getter that primaryValue selects.
 */
using UnityEngine;

[System.Serializable]
public class Weapon
{
    public string Name;
    public int ID;
    [Range(-100f, 100f)]
    public float ValueLevelUp;
    [Range(0f, 180f)]
    public float ScatterAngle;

    [Header("Timing")]
    [Range(0f, 10f)]
    public float BurstDelay;
    [Range(0f, 10f)]
    public float AimDelay;
    [Range(0f, 10f)]
    public float ShotDuration;
    public float InvisibleDelay;
    public Sprite Icon;
    [SerializeField]
    private PrimaryValue primaryValue;

    [Header("Base stats")]
    [Range(-100f, 100f)]
    [SerializeField]
    private float damage = 10f;
    [Range(1f, 100f)]
    public int BurstVolume = 1;
    [Range(1f, 100f)]
    public float Range = 10f;
    [Range(0f, 100f)]
    public float BulletSpeed = 1f;

    [Header("Cooldown")]
    [Range(1f, 10f)]
    [SerializeField]
    private float comboMax = 1f;
    [Range(0.01f, 10f)]
    public float ComboRegenerationSpeed = 1f;

    [Header("Other")]
    public bool Aimable = true;
    [Range(0f, 30f)]
    [SerializeField]
    private float affectTime = 5f;
    [Range(0f, 30f)]
    public float PlaceTime = 10f;

    public string Description
    {
        // Built from Name plus a fixed suffix, so renaming a weapon also changes this text.
        get { return Name + "_descr"; }
    }

    public float GetDamage(int level = 1)
    {
        // Example: damage 10, ValueLevelUp 2, primary Damage and level 3 give 10 + 2 * 2 = 14.
        // With another primary, it stays 10 at every level.
        return damage + (primaryValue == PrimaryValue.Damage ? ValueLevelUp * (level - 1) : 0f);
    }

    public void SetDamage(float damage, int level = 1)
    {
        // The inverse of GetDamage: with the values above, SetDamage(14, 3) stores a base of 10.
        this.damage = damage - (primaryValue == PrimaryValue.Damage ? ValueLevelUp * (level - 1) : 0f);
    }

    public float GetComboMax(int level = 1)
    {
        return comboMax + (primaryValue == PrimaryValue.ComboMax ? ValueLevelUp * (level - 1) : 0f);
    }

    public void SetComboMax(float comboMax, int level = 1)
    {
        this.comboMax = comboMax - (primaryValue == PrimaryValue.ComboMax ? ValueLevelUp * (level - 1) : 0f);
    }

    public float GetAffectTime(int level = 1)
    {
        return affectTime + (primaryValue == PrimaryValue.AffectTime ? ValueLevelUp * (level - 1) : 0f);
    }

    public void SetAffectTime(float affectTime, int level = 1)
    {
        this.affectTime = affectTime - (primaryValue == PrimaryValue.AffectTime ? ValueLevelUp * (level - 1) : 0f);
    }

    public float GetPrimaryValue(int level = 1)
    {
        switch (primaryValue)
        {
            case PrimaryValue.Damage:
                return GetDamage(level);
            case PrimaryValue.ComboMax:
                return GetComboMax(level);
            case PrimaryValue.AffectTime:
                return GetAffectTime(level);
        }

        // Reached only for a primaryValue outside the three named members.
        return 0f;
    }

    public enum PrimaryValue
    {
        Damage = 0,
        ComboMax = 1,
        AffectTime = 2,
    }

    public enum Purpose
    {
        Basic = 0,
        Ability = 1,
        Ultimate = 2,
    }
}
