/*
 * Base component for a unit's animation layer. Concrete subclasses supply the animation backend
 * through the abstract state methods, while this class turns a set of private callbacks into game
 * events, pooled effects, sounds and renderer toggling. Prepare builds the pools that OnHitEffect,
 * OnPlayEffect and OnDeathEffect spawn from, and the legacy subclass calls it from Awake. Hit
 * effects depend on state pushed in beforehand through SetDamageWeapon and SetDamageSide, and
 * weapon effects and sounds depend on SetWeapon. Renderer hiding remembers which renderers it
 * switched off so that showing restores exactly those.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WarhammerCommon.Controller;

public abstract class UnitAnimation : MonoBehaviour
{
    /// <summary>
    /// None is -1, so Left, Right and Back take 0, 1 and 2; GetTurnTypeAndTime yields None for
    /// turns under 5 degrees.
    /// </summary>
    public enum TurnType
    {
        None = -1,
        Left,
        Right,
        Back
    }

    public enum UnitType
    {
        Default = 0,
        Terminator,
        ChaosDreadnought,
        BloodLetter,
        Raptor,
        Cultist,
        DarkApostle,
        Skyclaw,
        ChaosSorcerer,
    }

    public enum UnitSpecialIdle
    {
        Default = 0,
        SpaceWolf,
        Raptor,
        Chaos
    }

    /// <summary>
    /// Receives OnStartDisappear from OnDeathDisappearEffect right after the death disappear effect
    /// starts.
    /// </summary>
    public interface IListener
    {
        void OnStartDisappear();
        void OnStartXRay();
    }

    /// <summary>
    /// One entry of effectsData, addressed by list index from OnPlayEffect and OnStopEffect. With
    /// createInstance set, a pooled copy of effect is spawned at bone, or at the unit's root when
    /// bone is null, and parented there if attach is set; otherwise effect is an existing object
    /// that is switched active and inactive.
    /// </summary>
    [Serializable]
    public class EffectData
    {
        public GameObject effect;
        public Transform bone;
        public bool attach;
        public bool createInstance = true;
    }

    public UnitType unitType;

    public GameObject mesh;

    public bool randomizeAnimationOnStart = true;
    public bool randomizeHitEffect = true;
    public bool rotateHitEffect = true;
    public bool rotateHitEffectByDamageSide;
    public float moveSpeed = 4.5f;
    public float jumpTime = 1.3f;
    /// <summary>
    /// rotateTime and fullRotateTime are the turn durations returned by GetTurnTypeAndTime.
    /// </summary>
    public float rotateTime = 0.45f;
    public float fullRotateTime = 0.56f;
    public bool xRayAdditionalOnHitEffect;
    public Transform hitPoint;
    public Transform chestPoint;
    public EffectsManager.UnitType unitEffectsType;
    public GameObject onDeathEffect;
    public Disappear onDeathDisappearEffect;
    public AudioClip onDeathSound;
    public List<EffectData> effectsData;
    public List<AudioClip> sounds;

    protected Unit _unit;
    protected Weapon _weapon;
    protected Weapon _damageWeapon;
    /// <summary>
    /// Damager world position set by SetDamageSide; OnHitEffect reads Vector3.zero as no known
    /// damager and then skips facing the effect toward it.
    /// </summary>
    protected Vector3 _damagerPosition;
    protected IListener _listener;
    protected bool _xRay;
    /// <summary>
    /// Set once any loop sound starts and not cleared by OnStopLoopSound, so OnDestroy still stops
    /// all loop sounds owned by this object.
    /// </summary>
    private bool _isPlayLoopSound;
    /// <summary>
    /// Passed to the blood splatter manager in OnHitEffect; the effect rotations use
    /// GetDamageSide() instead.
    /// </summary>
    protected int _damageSide;

    /// <summary>
    /// Renderers this component disabled while hiding, kept so the next show re-enables only those
    /// and leaves renderers that were already off untouched.
    /// </summary>
    private List<Renderer> _turnedOffRenderers = new List<Renderer>();

    public abstract void SetWeapon(Weapon weapon);
    public abstract void SetDamageWeapon(Weapon weapon);
    public abstract void SetDamageSide(Unit damager);
    public abstract Animator GetAnimator();
    public abstract AnimatorEvents GetEvents();
    public abstract void Walk(bool val);
    public abstract bool IsWalk();
    public abstract void Jump();
    public abstract bool IsJump();
    public abstract void Turn(TurnType turn);
    public abstract void EndTurn();
    public abstract void Attack();
    public abstract bool IsAttack();
    public abstract void TakeDamage();
    public abstract bool IsTakeDamage();
    public abstract bool IsDeath();
    public abstract bool IsAfterDeath();
    public abstract void Spawn();
    public abstract bool IsSpawn();
    /// <summary>
    /// Death and the legacy subclass use this to tell whether an animation backend is present.
    /// </summary>
    protected abstract bool HasAnimationController();

    protected virtual void Awake()
    {
        _unit = GetComponent<Unit>();
    }

    void OnDestroy()
    {
        if (_isPlayLoopSound && SingletonOneScene<SoundManager>.IsExists())
        {
            SingletonOneScene<SoundManager>.Instance().StopAllLoopSounds(gameObject);
            _isPlayLoopSound = false;
        }
    }

    public void SetListener(IListener listener)
    {
        _listener = listener;
    }

    public virtual void SetHealthPercent(float healthPercent)
    {
    }

    public virtual void SetAttackAngle(float angle)
    {
    }

    /// <summary>
    /// Without an animation controller no clip can play the death, so the death effect is
    /// instantiated directly rather than from the pool and the death card event is sent here; with
    /// a controller this does nothing.
    /// </summary>
    public virtual void Death()
    {
        if (!HasAnimationController())
        {
            if (onDeathEffect != null)
            {
                Instantiate(onDeathEffect, transform.position, transform.rotation);
            }
            OnDeathCardUse();
        }
    }

    public virtual void SetXRay(bool val)
    {
        _xRay = val;
    }

    public virtual bool GetXRay()
    {
        return _xRay;
    }

    public void TurnOffMesh()
    {
        SetRenderersVisible(false);
    }

    public void TurnOnMesh()
    {
        SetRenderersVisible(true);
    }

    /// <summary>
    /// Classifies the yaw change between two rotations and picks its duration. Example: old yaw 90,
    /// new 45 gives delta 45, so Left with time 0.45 * 45/90 = 0.225 at the default rotateTime; old
    /// 45, new 145 gives delta -100, so Right with the full rotateTime, because scaling applies
    /// only below 90 degrees; a 170 degree difference gives Back with fullRotateTime.
    /// </summary>
    public void GetTurnTypeAndTime(Quaternion oldRotation, Quaternion newRotation, out TurnType turnType, out float time)
    {
        float fromAngle = oldRotation.eulerAngles.y;
        float toAngle = newRotation.eulerAngles.y;

        if (fromAngle < 0)
        {
            fromAngle = 360.0f + fromAngle;
        }

        if (toAngle < 0)
        {
            toAngle = 360.0f + toAngle;
        }

        // delta is old minus new yaw in degrees, shortest way round, range [-180, 180]. Under 5
        // degrees either way counts as no turn.
        float delta = Mathf.DeltaAngle(toAngle, fromAngle);
        float deltaAbs = Mathf.Abs(delta);
        if (deltaAbs >= 5)
        {
            turnType = TurnType.Left;
            time = rotateTime;

            // Over 135 degrees either way is treated as a half-turn and uses the longer
            // fullRotateTime without scaling.
            if (deltaAbs > 135)
            {
                turnType = TurnType.Back;
                time = fullRotateTime;
            }
            else if (delta < 0 && delta > -135)
            {
                turnType = TurnType.Right;
            }

            // Turns under 90 degrees are shortened in proportion to the angle, truncated to whole
            // degrees; turns from 90 to 135 degrees use rotateTime unchanged.
            if (turnType != TurnType.Back && deltaAbs < 90 /* TurnType.Left or TurnType.Right */)
            {
                float durationDelta = ((int)deltaAbs % 90);
                float durationRatio = durationDelta / 90.0f;
                durationRatio = GameUtils.Clamp(durationRatio, 0, 1);
                time = time * durationRatio;
            }
        }
        else
        {
            turnType = TurnType.None;
            time = 0;
        }
    }

    /// <summary>
    /// Creates the unit's hit effect pool, plus five-object pools for the death effect and for each
    /// effectsData entry that spawns instances, which are the prefabs OnDeathEffect and
    /// OnPlayEffect later take from SpawnObjectManager. Each manager is checked first, so a scene
    /// without one just skips its pools.
    /// </summary>
    protected void Prepare()
    {
        if (SingletonOneScene<EffectsManager>.IsExists())
        {
            SingletonOneScene<EffectsManager>.Instance().CreatePoolForUnit(unitEffectsType);
        }

        if (SingletonOneScene<SpawnObjectManager>.IsExists())
        {
            if (onDeathEffect != null)
            {
                SingletonOneScene<SpawnObjectManager>.Instance().CreateObjectsPool(onDeathEffect, 5);
            }

            foreach (EffectData data in effectsData.Where(obj => obj.createInstance && obj.effect != null))
            {
                SingletonOneScene<SpawnObjectManager>.Instance().CreateObjectsPool(data.effect, 5);
            }
        }
    }

    /// <summary>
    /// Base side value for hit effect rotation, which subclasses can override; OnHitEffect converts
    /// it to an angle with Utils.ConvertDamageSideToAngle.
    /// </summary>
    protected virtual int GetDamageSide()
    {
        return 0;
    }

    /// <summary>
    /// When the logic processor is not running and a weapon is set, a bullet is spawned locally
    /// toward a point 10 units ahead; the HitSpawnBullet event is sent in both cases.
    /// </summary>
    private void OnHitSpawnBullet()
    {
        if (!SingletonOneScene<GameLogic>.IsExists())
        {
            return;
        }

        if (!SingletonOneScene<GameLogic>.Instance().LogicProcessorIsWorking() && _weapon != null)
        {
            _weapon.SpawnBullet(transform.position + transform.forward * 10, true);
        }

        SingletonOneScene<GameLogic>.Instance().SendEvent(GameLogic.Events.HitSpawnBullet, _unit);
    }

    private void OnHit()
    {
        if (!SingletonOneScene<GameLogic>.IsExists())
        {
            return;
        }

        SingletonOneScene<GameLogic>.Instance().SendEvent(GameLogic.Events.Hit, _unit);
    }

    private void OnHitCollider()
    {
        if (!SingletonOneScene<GameLogic>.IsExists())
        {
            return;
        }

        SingletonOneScene<GameLogic>.Instance().SendEvent(GameLogic.Events.HitCollider, _unit);
    }

    private void OnJump()
    {
        if (!SingletonOneScene<GameLogic>.IsExists())
        {
            return;
        }

        SingletonOneScene<GameLogic>.Instance().SendEvent(GameLogic.Events.Jump, null);
    }

    /// <summary>
    /// Reads Unit fresh through GetComponent and sends the Death event with the unit id only for a
    /// non-zero deathCard.
    /// </summary>
    private void OnDeathCardUse()
    {
        if (!SingletonOneScene<GameLogic>.IsExists())
        {
            return;
        }

        Unit unit = GetComponent<Unit>();
        if (unit.deathCard != 0)
        {
            SingletonOneScene<GameLogic>.Instance().SendEvent(GameLogic.Events.Death, unit.id);
        }
    }

    /// <summary>
    /// Spawns the on-hit visuals for the last recorded damage. The effect starts as the
    /// EffectsManager entry for this unit's effect type and the damage weapon's type, or
    /// Weapon.Type.None with no damage weapon, and a non-null hit effect from the weapon's FX
    /// holder replaces it unless the unit type is XRaySkull. Blood splatters are generated even
    /// when no effect is found, but not after any of the early returns.
    /// </summary>
    public void OnHitEffect()
    {
        if (GetXRay())
        {
            // Fx xRay effects eats a lot of fillrate
            return;
        }

        if (chestPoint == null)
        {
            Debug.LogWarning("Missing chest point");
            return;
        }

        if (EffectsManager.Instance() == null)
        {
            Debug.LogWarning("EffectsManager is null");
            return;
        }

        GameObject effect = null;
        if (_damageWeapon == null)
        {
            effect = EffectsManager.Instance().GetOnHitEffect(unitEffectsType, Weapon.Type.None);
        }
        else
        {
            effect = EffectsManager.Instance().GetOnHitEffect(unitEffectsType, _damageWeapon.type);

            if (_damageWeapon.GetWeaponFx() != null && unitEffectsType != EffectsManager.UnitType.XRaySkull)
            {
                GameObject hitEffect = _damageWeapon.GetWeaponFx().GetOnHitEffect(unitEffectsType);
                if (hitEffect != null)
                {
                    effect = hitEffect;
                }
            }
        }

        if (effect != null)
        {
            // The weapon FX holder's settings replace this component's own randomize and rotate
            // flags, and playHitInRoot moves the anchor from the chest to the unit's root.
            Transform tr = chestPoint;
            bool randomizeHitEffect = this.randomizeHitEffect;
            bool rotateHitEffect = this.rotateHitEffect;

            if (_damageWeapon != null && _damageWeapon.GetWeaponFx() != null && unitEffectsType != EffectsManager.UnitType.XRaySkull)
            {
                WeaponFxHolder weaponFx = _damageWeapon.GetWeaponFx();
                tr = weaponFx.playHitInRoot ? transform : tr;
                randomizeHitEffect = weaponFx.randomizeHitEffect;
                rotateHitEffect = weaponFx.rotateHitEffect;
            }

            GameObject newEffect = SingletonOneScene<SpawnObjectManager>.Instance().Spawn(effect.gameObject, tr.position, tr.rotation);

            Utils.ParentTo(newEffect, tr);

            // A random offset of 0 to 0.1 on local x and y with z at 0; when randomizing is off,
            // the spawned local position relative to the new parent is kept instead.
            Vector3 localPosition = new Vector3(UnityEngine.Random.Range(0.0f, 0.1f), UnityEngine.Random.Range(0.0f, 0.1f), 0);

            if (!randomizeHitEffect)
            {
                localPosition = newEffect.transform.localPosition;
            }

            newEffect.transform.localPosition = localPosition;
            if (_damagerPosition != Vector3.zero && rotateHitEffect)
            {
                newEffect.transform.rotation = Utils.GetRotation(newEffect.transform, _damagerPosition);
            }

            // Runs after the damager-facing rotation and replaces it with a pure local x rotation
            // taken from the damage side.
            if (rotateHitEffectByDamageSide)
            {
                Quaternion newRatation = Quaternion.Euler(new Vector3(Utils.ConvertDamageSideToAngle(GetDamageSide()), 0, 0));
                newEffect.transform.localRotation = newRatation;
            }
        }

        // The extra X-ray effect needs both a parent transform and a damage weapon, and is spawned
        // at the chest with no rotation.
        if (xRayAdditionalOnHitEffect && transform.parent != null && _damageWeapon != null)
        {
            effect = EffectsManager.Instance().GetXRayAdditionalEffect(_damageWeapon.type);
            if (effect != null)
            {
                GameObject newEffect = SingletonOneScene<SpawnObjectManager>.Instance().Spawn(effect.gameObject, chestPoint.position, Quaternion.identity);

                // Parenting briefly and zeroing the local rotation gives the effect the parent's
                // world rotation; it is then detached to stay in world space, and its yaw is
                // reduced by the damage side angle.
                newEffect.transform.parent = transform.parent;
                newEffect.transform.localRotation = Quaternion.identity; // ignore parent rotation
                newEffect.transform.parent = null;

                float angle = Utils.ConvertDamageSideToAngle(GetDamageSide());
                Vector3 eulerAngles = newEffect.transform.rotation.eulerAngles;
                eulerAngles.y -= angle;
                newEffect.transform.rotation = Quaternion.Euler(eulerAngles);
            }
        }

        SingletonOneScene<UnitsBloodManager>.Instance().GenerateBloodSplatters(gameObject, _damagerPosition, _damageSide);
    }

    private void OnWeaponEffect()
    {
        // Plays the first effect, index 0, of the current weapon's FX holder at this transform.
        WeaponFxHolder weaponFx = GetWeaponFx(_weapon);
        if (weaponFx != null)
        {
            weaponFx.PlayEffect(0, transform);
        }
    }

    private void OnUpdateDistanceToTarget()
    {
        WeaponFxHolder weaponFx = GetWeaponFx(_weapon);
        if (weaponFx != null)
        {
            weaponFx.UpdateDistanceToTarget();
        }
    }

    private void OnWeaponEffectByIndex(int index)
    {
        WeaponFxHolder weaponFx = GetWeaponFx(_weapon);
        if (weaponFx != null)
        {
            weaponFx.PlayEffect(index, transform);
        }
    }

    private void OnWeaponShotSound()
    {
        WeaponFxHolder weaponFx = GetWeaponFx(_weapon);
        if (weaponFx != null)
        {
            weaponFx.PlayShotSound();
        }
    }

    void OnWeaponAdditionalSound(int index)
    {
        WeaponFxHolder weaponFx = GetWeaponFx(_weapon);
        if (weaponFx != null)
        {
            weaponFx.PlayAdditionalSound(index);
        }
    }

    void OnWeaponStopAdditionalSound(int index)
    {
        WeaponFxHolder weaponFx = GetWeaponFx(_weapon);
        if (weaponFx != null)
        {
            weaponFx.StopAdditionalSound(index);
        }
    }

    /// <summary>
    /// Spawns from the pool that Prepare created for onDeathEffect.
    /// </summary>
    void OnDeathEffect()
    {
        if (onDeathEffect != null)
        {
            SingletonOneScene<SpawnObjectManager>.Instance().Spawn(onDeathEffect, transform.position, transform.rotation);
        }
    }

    void OnDeathDisappearEffect()
    {
        if (onDeathDisappearEffect != null)
        {
            // The main hero never starts the disappear effect, so its listener is not told either;
            // a missing Unit component counts as not the main hero.
            if (_unit == null || !_unit.IsMainHero())
            {
                onDeathDisappearEffect.StartDisappear();

                if (_listener != null)
                {
                    _listener.OnStartDisappear();
                }
            }
        }
    }

    private void OnHideObject()
    {
        SetRenderersVisible(false);
    }

    /// <summary>
    /// Hides now and schedules showing again. The coroutine adds up frame time and shows on the
    /// first frame where the total reaches duration; with a duration of 0 or less it shows at once,
    /// inside StartCoroutine.
    /// </summary>
    private void OnHideObjectWithDuration(float duration)
    {
        SetRenderersVisible(false);
        StartCoroutine(SetRenderersVisibleAfter(duration, true));
    }

    private void OnPlayEffect(int effectIndex)
    {
        // Out-of-range indices and null entries are ignored, so a mismatched index does nothing.
        if (effectsData == null || effectIndex < 0 || effectIndex >= effectsData.Count)
        {
            return;
        }

        EffectData data = effectsData[effectIndex];
        if (data != null && data.effect != null)
        {
            if (data.createInstance)
            {
                Transform tr = data.bone == null ? transform : data.bone;
                Vector3 position = tr.position;
                Quaternion rotation = tr.rotation;

                GameObject newEffect = SingletonOneScene<SpawnObjectManager>.Instance().Spawn(data.effect, position, rotation);
                if (data.attach)
                {
                    Utils.ParentTo(newEffect, tr);
                }
            }
            else
            {
                data.effect.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Pooled instances are not tracked after spawning, so only entries with createInstance off can
    /// be stopped; the others log a warning.
    /// </summary>
    private void OnStopEffect(int effectIndex)
    {
        if (effectsData == null || effectIndex < 0 || effectIndex >= effectsData.Count)
        {
            return;
        }

        EffectData data = effectsData[effectIndex];
        if (data != null && data.effect != null)
        {
            if (!data.createInstance)
            {
                data.effect.SetActive(false);
            }
            else
            {
                Debug.LogWarning("Can't stop instance of effect: " + data.effect.name);
            }
        }
    }

    private void OnPlaySound(int soundIndex)
    {
        if (sounds == null || soundIndex < 0 || soundIndex >= sounds.Count)
        {
            return;
        }

        AudioClip soundClip = sounds[soundIndex];
        if (soundClip != null)
        {
            if (SingletonOneScene<SoundManager>.IsExists())
            {
                SingletonOneScene<SoundManager>.Instance().PlayOneShotSoundAtPosition(soundClip, transform.position);
            }
        }
    }

    /// <summary>
    /// Loop sounds are keyed by this GameObject and the clip, which is how OnStopLoopSound and
    /// OnDestroy stop them.
    /// </summary>
    private void OnPlayLoopSound(int soundIndex)
    {
        if (sounds == null || soundIndex < 0 || soundIndex >= sounds.Count)
        {
            return;
        }

        AudioClip soundClip = sounds[soundIndex];
        if (soundClip != null)
        {
            if (SingletonOneScene<SoundManager>.IsExists())
            {
                SingletonOneScene<SoundManager>.Instance().PlayLoopSoundAtPosition(gameObject, soundClip, transform.position);
                _isPlayLoopSound = true;
            }
        }
    }

    private void OnStopLoopSound(int soundIndex)
    {
        if (sounds == null || soundIndex < 0 || soundIndex >= sounds.Count)
        {
            return;
        }

        AudioClip soundClip = sounds[soundIndex];
        if (soundClip != null)
        {
            if (SingletonOneScene<SoundManager>.IsExists())
            {
                SingletonOneScene<SoundManager>.Instance().StopLoopSound(gameObject, soundClip);
            }
        }
    }

    private void OnDeathSound()
    {
        if (onDeathSound != null)
        {
            SingletonOneScene<SoundManager>.Instance().PlayOneShotSoundAtPosition(onDeathSound, transform.position);
        }
    }

    /// <summary>
    /// Returns null silently for a null weapon, and logs a warning when the weapon has no FX holder
    /// and log is true, the default that every caller here uses.
    /// </summary>
    private WeaponFxHolder GetWeaponFx(Weapon weapon, bool log = true)
    {
        if (weapon == null)
        {
            return null;
        }

        WeaponFxHolder fxHolder = weapon.GetWeaponFx();
        if (fxHolder == null && log)
        {
            Debug.LogWarning("Weapon " + weapon.name + " doesn't contains FX");
        }
        return fxHolder;
    }

    /// <summary>
    /// Showing with a non-empty record re-enables just the recorded renderers and clears the
    /// record; showing with an empty record enables every child renderer. Hiding disables each
    /// enabled child renderer and adds it to the record, so a second hide adds nothing and keeps
    /// the first record. Example: with three child renderers, one already off, hiding records two
    /// and showing turns on only those two.
    /// </summary>
    private void SetRenderersVisible(bool visible)
    {
        if (visible && _turnedOffRenderers.Count > 0)
        {
            foreach (Renderer renderer in _turnedOffRenderers)
            {
                renderer.enabled = visible;
            }
            _turnedOffRenderers.Clear();
            return;
        }

        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            if (!visible)
            {
                if (!renderer.enabled)
                {
                    // no need to change renderer so its already invisible
                    continue;
                }

                _turnedOffRenderers.Add(renderer);
            }

            renderer.enabled = visible;
        }
    }

    private IEnumerator SetRenderersVisibleAfter(float duration, bool visible)
    {
        float timer = 0;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            yield return null;
        }

        SetRenderersVisible(visible);
    }

    public virtual void Reset()
    {
    }
}
