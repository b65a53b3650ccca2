using System.Collections.Generic;
using UnityEngine;
using SelroVan;
using SelroVan.GameData;

/// <summary>
/// The scene object of a ServerUnit: the model with its animation, HUD, health and weapon. Game
/// state (hand, equipment, effort, actions) is read from the ServerUnit; the scene side shows it.
/// </summary>
public class Unit : MonoBehaviour, UnitAnimation.IListener
{
    /// <summary>Quest object id given to the unit by its spawner or the level.</summary>
    public int questObjectId = -1;
    /// <summary>Unit data id of the units this prefab shows.</summary>
    public int dataId;
    /// <summary>Weapon models by weapon card id, shown when such a card goes into slot 0.</summary>
    public List<Weapon> weaponPrefabs = new List<Weapon>();

    private ServerUnit _serverUnit;
    private Cell _cell;
    private UnitAnimation _animation;
    private UnitHUD _hud;
    private Health _health;

    public int id
    {
        get
        {
            return _serverUnit != null ? _serverUnit.id : -1;
        }
    }

    public int team
    {
        get
        {
            return _serverUnit != null ? _serverUnit.team : -1;
        }
    }

    /// <summary>Id of the card the unit plays when it dies (grenades, mines), 0 when none.</summary>
    public int deathCard
    {
        get
        {
            return _serverUnit != null && _serverUnit.deathCard != null ? _serverUnit.deathCard.id : 0;
        }
    }

    public int defencePoints
    {
        get
        {
            return _serverUnit != null ? _serverUnit.defencePoints : 0;
        }
    }

    private void Awake()
    {
        _animation = GetComponent<UnitAnimation>();
        _hud = GetComponent<UnitHUD>();
        _health = GetComponent<Health>();
        if (_animation != null)
        {
            _animation.SetListener(this);
        }
    }

    /// <summary>Binds the scene object to its server unit, places it and fills its HUD.</summary>
    public void Setup(ServerUnit serverUnit, Cell cell)
    {
        _serverUnit = serverUnit;
        name = serverUnit.GetUnitType() + "_" + serverUnit.id;
        if (cell != null)
        {
            SetCell(cell);
        }
        Quaternion rotation = transform.rotation;
        Utils.SetDirection(ref rotation, serverUnit.direction);
        transform.rotation = rotation;
        if (_health != null)
        {
            _health.SetHealth(serverUnit.maxHealth, serverUnit.health);
        }
        if (_hud != null)
        {
            _hud.OnUnitSetup();
            _hud.UpdateAll();
        }
    }

    public ServerUnit GetServerUnit()
    {
        return _serverUnit;
    }

    public Transform GetTransform()
    {
        return transform;
    }

    public UnitAnimation GetAnimation()
    {
        return _animation;
    }

    public UnitHUD GetHUD()
    {
        return _hud;
    }

    public Health GetHealth()
    {
        return _health;
    }

    public WeaponHolder GetWeaponHolder()
    {
        return GetComponentInChildren<WeaponHolder>();
    }

    /// <summary>The weapon model the unit holds now (the one shown by its WeaponAnimationPlayer).</summary>
    public Weapon GetWeapon()
    {
        WeaponHolder holder = GetWeaponHolder();
        return holder != null ? holder.GetComponentInChildren<Weapon>() : GetComponentInChildren<Weapon>();
    }

    public Transform GetHitPoint()
    {
        return _animation != null ? _animation.hitPoint : null;
    }

    public Transform GetChestPoint()
    {
        return _animation != null ? _animation.chestPoint : null;
    }

    public Cell GetCell()
    {
        return _cell;
    }

    public void SetCell(Cell cell)
    {
        _cell = cell;
        transform.position = cell.position;
    }

    public ServerUnit.Direction GetDirection()
    {
        return _serverUnit.direction;
    }

    public List<CardData> GetHand()
    {
        return _serverUnit != null ? _serverUnit.GetHand() : null;
    }

    public int GetHandSize()
    {
        List<CardData> hand = GetHand();
        return hand != null ? hand.Count : 0;
    }

    public CardData GetCardFromHand(int index)
    {
        List<CardData> hand = GetHand();
        return hand != null && index >= 0 && index < hand.Count ? hand[index] : null;
    }

    public ServerUnit.EquipmentSlot[] GetEquipment()
    {
        return _serverUnit.GetEquipment();
    }

    public CardData GetCardFromEquipment(int slot)
    {
        ServerUnit.EquipmentSlot[] equipment = GetEquipment();
        return slot >= 0 && slot < equipment.Length && equipment[slot] != null ? equipment[slot].card : null;
    }

    public int GetActionsLeft()
    {
        return _serverUnit != null ? _serverUnit.GetActionsCount() : 0;
    }

    public int GetEffort()
    {
        return _serverUnit != null ? _serverUnit.GetEffort() : 0;
    }

    public bool HasUsedCards()
    {
        return _serverUnit.HasUsedCards();
    }

    public bool CanDropCards()
    {
        return _serverUnit.CanDropCards();
    }

    public bool IsRageFull()
    {
        return _serverUnit.IsRageFull();
    }

    public bool IsMainHero()
    {
        return _serverUnit != null && _serverUnit.IsMainHero();
    }

    public bool IsMovable()
    {
        return _serverUnit != null && _serverUnit.IsMovable();
    }

    public bool IsDead()
    {
        return _serverUnit == null || _serverUnit.IsDead();
    }

    public bool IsEnemy()
    {
        return !GameLogic.Instance().IsOurTeam(team);
    }

    /// <summary>Units of a team that no human plays are run by the AI.</summary>
    public bool IsControllerByAi()
    {
        bool human;
        return ServerRequest.recievedTeamsHumanity == null
            || !ServerRequest.recievedTeamsHumanity.TryGetValue(team, out human) || !human;
    }

    /// <summary>A card reloads a slot whose weapon takes the same ammo and is not full.</summary>
    public bool CanReload(CardData card, int slot)
    {
        CardData equipped = GetCardFromEquipment(slot);
        if (card == null || equipped == null || !equipped.IsWeapon() || card.ammoCapacity <= 0)
        {
            return false;
        }
        return card.ammoType == equipped.weapon.ammoType && GetEquipment()[slot].ammoCapacity < equipped.ammoCapacity;
    }

    /// <summary>
    /// Equipping asks for confirmation when it would throw away a card already in the slot.
    /// </summary>
    public bool NeedRemoveEquippedCardsToEquip(CardData card, int slot)
    {
        return card != null && GetCardFromEquipment(slot) != null;
    }

    /// <summary>Shows the result of an equip: the weapon model for slot 0 and fresh stats.</summary>
    public void Equip(CardData card, int slot)
    {
        if (slot == 0 && card != null && card.IsWeapon())
        {
            Weapon prefab = weaponPrefabs.Find(w => w != null && w.id == card.id);
            WeaponAnimationPlayer player = GetComponent<WeaponAnimationPlayer>();
            if (prefab != null && player != null)
            {
                player.SetWeaponAsCurrent(prefab);
            }
        }
        UpdateHUD();
    }

    public void Reload(CardData card, int slot)
    {
        UpdateHUD();
    }

    public void UpdateHUD()
    {
        if (_hud != null)
        {
            _hud.UpdateAll();
        }
    }

    void UnitAnimation.IListener.OnStartDisappear()
    {
        if (_hud != null)
        {
            _hud.SetStatsVisible(false);
        }
    }

    void UnitAnimation.IListener.OnStartXRay()
    {
    }
}
