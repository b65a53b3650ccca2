using System;

namespace SelroVan.GameData
{
    /// <summary>
    /// Ammunition a weapon takes; weapons of one ammo type reload from the same ammo cards.
    /// </summary>
    public enum AmmoType
    {
        Infinity,
        Bolt,
        Plasma
    }

    /// <summary>
    /// The weapon part of a weapon card (CardData.weapon): shots per use, ammo, reach, damage kind
    /// and tags.
    /// </summary>
    public class WeaponData
    {
        public enum AttackRange { Melee, Ranged }

        public enum DamageType { Normal, Fire }

        [Flags]
        public enum Tags { None = 0, SniperRifle = 1 }

        public readonly int attacks;
        public readonly AmmoType ammoType;
        public readonly AttackRange attackRange;
        public readonly DamageType damageType;
        public readonly Tags tags;

        public WeaponData(int attacks, AmmoType ammoType, AttackRange attackRange, DamageType damageType, Tags tags)
        {
            this.attacks = attacks;
            this.ammoType = ammoType;
            this.attackRange = attackRange;
            this.damageType = damageType;
            this.tags = tags;
        }

        public bool HasTag(Tags tag)
        {
            return (tags & tag) == tag;
        }
    }
}
