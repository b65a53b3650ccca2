/*
 * Drives a unit through Unity's legacy Animation component found on the mesh object, playing clips
 * named by the string fields for walking, turning, attacking, taking damage and dying. Play and
 * IsPlaying skip their work when the component is missing or the clip name is empty, so those
 * cases do nothing or report false. Jump, Spawn and EndTurn do nothing, and GetAnimator and
 * GetEvents return null.
 */
using System;
using UnityEngine;

public class UnitLegacyAnimation : UnitAnimation
{
    public string walkAnimation;
    public string turnAnimation;
    public string idleAnimation;
    public string attackAnimation;
    public string takeDamageAnimation;
    public string deathAnimation;

    private Animation _animationController;

    /// <summary>
    /// Runs base.Awake first so _unit is set, looks up the Animation component only when mesh is
    /// set, then builds the effect pools through Prepare.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (mesh != null)
        {
            _animationController = mesh.GetComponent<Animation>();
        }
        Prepare();
    }

    public override void SetWeapon(Weapon weapon)
    {
        _weapon = weapon;
    }

    public override void SetDamageWeapon(Weapon weapon)
    {
        _damageWeapon = weapon;
    }

    /// <summary>
    /// Records only the damager's position for OnHitEffect; the damage side is left unchanged.
    /// </summary>
    public override void SetDamageSide(Unit damager)
    {
        if (damager != null)
        {
            _damagerPosition = damager.GetTransform().position;
        }
    }

    public override Animator GetAnimator()
    {
        return null;
    }

    public override AnimatorEvents GetEvents()
    {
        return null;
    }

    public override void Walk(bool val)
    {
        if (!HasAnimationController())
        {
            return;
        }

        if (val)
        {
            _animationController.Play(walkAnimation);
        }
        else
        {
            _animationController.Stop(walkAnimation);
        }
    }

    public override bool IsWalk()
    {
        // Returns true while the walk clip is playing, like the other Is* checks.
        return IsPlaying(walkAnimation);
    }

    public override void Jump()
    {
    }

    public override bool IsJump()
    {
        return false;
    }

    /// <summary>
    /// Plays the same turn clip whatever the direction.
    /// </summary>
    public override void Turn(TurnType turn)
    {
        Play(turnAnimation);
    }

    public override void EndTurn()
    {
    }

    public override void Attack()
    {
        Play(attackAnimation);
    }

    public override bool IsAttack()
    {
        return IsPlaying(attackAnimation);
    }

    public override void TakeDamage()
    {
        Play(takeDamageAnimation);
    }

    public override bool IsTakeDamage()
    {
        return IsPlaying(takeDamageAnimation);
    }

    /// <summary>
    /// Starts the death clip, then calls base.Death, which spawns the death effect and sends the
    /// death card event only when there is no Animation component.
    /// </summary>
    public override void Death()
    {
        Play(deathAnimation);

        base.Death();
    }

    public override bool IsDeath()
    {
        return IsPlaying(deathAnimation);
    }

    /// <summary>
    /// True whenever the death clip is not playing, which includes before Death is called and when
    /// there is no component or no clip name.
    /// </summary>
    public override bool IsAfterDeath()
    {
        return !IsPlaying(deathAnimation);
    }

    public override void Spawn()
    {
    }

    public override bool IsSpawn()
    {
        return false;
    }

    protected override bool HasAnimationController()
    {
        return _animationController != null;
    }

    private bool IsPlaying(string animName)
    {
        if (!HasAnimationController() || String.IsNullOrEmpty(animName))
        {
            return false;
        }
        return _animationController.IsPlaying(animName);
    }

    private void Play(string animName)
    {
        if (!HasAnimationController() || String.IsNullOrEmpty(animName))
        {
            return;
        }
        _animationController.Play(animName);
    }
}
