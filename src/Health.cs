/*
 * Keeps a unit's integer health, maximum and defence. It forwards damage, heal and text events to
 * an optional DamageTextSpawner and health refreshes to an optional UnitHUD on the same
 * GameObject. Awake caches both components and registers this object as the spawner's listener.
 * When a spawner is present, Damage skips the HUD refresh and leaves it to OnSpawnText, while
 * Heal, Restore and SetHealth refresh at once. The remaining public methods wrap the spawner and
 * do nothing, or return false or 0, when none is attached.
 */
using UnityEngine;
using SelroVan.GameData;
using SelroVan;

public class Health : MonoBehaviour, DamageTextSpawner.IListener
{
    [HideInInspector]
    public int health;
    [HideInInspector]
    public int LastHealth;
    [HideInInspector]
    public int LastDamage;
    [HideInInspector]
    public bool BugHealth;
    [HideInInspector]
    public int maxHealth;
    [HideInInspector]
    public int defence;

    private DamageTextSpawner _damageSpawner;
    private UnitHUD _hud;

    private void Awake()
    {
        _damageSpawner = GetComponent<DamageTextSpawner>();
        _hud = GetComponent<UnitHUD>();
        if (_damageSpawner != null)
        {
            // Registering in Awake sets the listener before Start enables the spawner.
            _damageSpawner.SetListener(this);
        }
    }

    private void Start()
    {
        if (_damageSpawner != null)
        {
            _damageSpawner.enabled = true;
        }
        UpdateHealthText();
        BugHealthCheck();
    }

    /// <summary>
    /// Neither value is clamped here, so currentHealth may exceed maxHealth or be negative until a
    /// later Heal clamps it.
    /// </summary>
    public void SetHealth(int maxHealth, int currentHealth)
    {
        this.maxHealth = maxHealth;
        health = currentHealth;
        UpdateHealthText();
    }

    public void Damage(int damage, SelroVan.ServerUnit user, CardData card)
    {
        if (_damageSpawner != null)
        {
            // The icon is Flame only when the card and its weapon are both non-null and the weapon
            // deals Fire damage; a null user is sent as id -1.
            DamageTextSpawner.SpawnText.IconType type = DamageTextSpawner.SpawnText.IconType.Damage;
            if (card != null && card.weapon != null && card.weapon.damageType == WeaponData.DamageType.Fire)
            {
                type = DamageTextSpawner.SpawnText.IconType.Flame;
            }
            _damageSpawner.Add(new DamageTextSpawner.SpawnText(type, damage, user != null ? user.id : -1));
        }

        // An int.MinValue damage still queues its text but leaves health, LastHealth and
        // LastDamage untouched. Health is not clamped, so 5 health taking 8 damage becomes -3.
        if (damage != int.MinValue)
        {
            LastHealth = health;
            LastDamage = damage;
            health -= damage;
        }
        // With a spawner, the HUD refresh comes later through OnSpawnText instead of here.
        if (_damageSpawner == null)
        {
            UpdateHealthText();
        }
    }

    public void BugHealthCheck()
    {
        UnitStatsUI damnHealth = (UnitStatsUI)FindObjectOfType(typeof(UnitStatsUI));
        // Without a UnitStatsUI in the scene nothing can be compared, and BugHealth is set true.
        if (damnHealth == null)
        {
            Utils.DebugLog("Bigg Eror. damnHealth = null. BugHealthCheck done");
            BugHealth = true;
            return;
        }
        string damnHealthNew = damnHealth.newHealth;
        // After 20 health took 7 damage the expected string is "13"; before any Damage call both
        // fields are 0, so it is "0".
        if(damnHealthNew != (LastHealth - LastDamage).ToString())
        {
            Utils.DebugLog("Da Bigg Eror");
            BugHealth = true;
        }
        else
        {
            Utils.DebugLog("No Da Eror");
            BugHealth = false;
        }

        Utils.DebugLog("BugHealthCheck done");
    }

    public void Heal(int hp)
    {
        if (_damageSpawner != null)
        {
            _damageSpawner.Add(new DamageTextSpawner.SpawnText(DamageTextSpawner.SpawnText.IconType.Heal, hp, -1));
        }
        health += hp;
        // Keeps health within 0..maxHealth: 18 health healed by 5 with maxHealth 20 ends at 20.
        health = Mathf.Clamp(health, 0, maxHealth);
        UpdateHealthText();
    }

    public void Restore()
    {
        health = maxHealth;
        UpdateHealthText();
    }

    public void SetDamageVisible(bool visible)
    {
        if (_damageSpawner != null)
        {
            _damageSpawner.SetVisible(visible);
        }
    }

    public void AddToDamageSpawner(DamageTextSpawner.SpawnText text)
    {
        if (_damageSpawner != null)
        {
            _damageSpawner.Add(text);
        }
    }

    public void SpawnText(string text)
    {
        if(_damageSpawner != null)
        {
            _damageSpawner.SpawnNormalText(text);
        }
    }

    public void SetDamageManualSpawn(bool val, int unitId = -1)
    {
        if (_damageSpawner != null)
        {
            _damageSpawner.SetManulSpawn(val, unitId);
        }
    }

    public bool ManualDamageSpawn(int unitId = -1)
    {
        if (_damageSpawner != null)
        {
            return _damageSpawner.ManualSpawn(unitId);
        }
        return false;
    }

    public int GetDamageQueueCount()
    {
        if (_damageSpawner != null)
        {
            return _damageSpawner.GetDamageMessagesCount();
        }
        return 0;
    }

    public bool IsCurrentDamageMiss()
    {
        if (_damageSpawner != null)
        {
        }
        return false;
    }

    public void ClearDamageQueue()
    {
        if (_damageSpawner != null)
        {
            _damageSpawner.Clear();
        }
    }

    void UpdateHealthText()
    {
        if (_hud != null)
        {
            _hud.UpdateHealth();
        }
    }

    /// <summary>
    /// Listener callback from DamageTextSpawner; refreshing here ties the HUD update to the spawner
    /// rather than to the moment Damage subtracted health.
    /// </summary>
    public void OnSpawnText()
    {
        UpdateHealthText();
    }
}
