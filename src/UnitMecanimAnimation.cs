/*
 * Drives a unit's Mecanim Animator through hashed parameters. Requests such as Attack, Jump,
 * Spawn, Walk and TakeDamage set a bool parameter to true. Update or LateUpdate clears that bool
 * once the animator's current or next state carries the matching tag, so each bool acts as a
 * one-shot request. Most Is* queries report the tagged state and, outside those updates, also a
 * request that is still pending. Awake must run first to cache the Animator and the hashes.
 * SetWeaponMecanim keeps the weapon and idle-type parameters in step, and each
 * HasAnimationController check made without an Animator logs an error.
 */
using UnityEngine;

public class UnitMecanimAnimation : UnitAnimation
{
	private const float RND_UPDATE_TIME = 1;

	public AnimatorEvents eventsPrefab;

	/// <summary>
	/// When false, Awake skips the initial parameter values, and Update, LateUpdate and
	/// SetWeaponMecanim do nothing, so no one-shot bool is cleared here.
	/// </summary>
	public bool useParams = true;
	/// <summary>
	/// When false, TakeDamage never requests the hit animation.
	/// </summary>
	public bool isSupportTakeDamageAnim = true;

	public UnitAnimation.UnitSpecialIdle specialTypeAdditionalIdle;

	private Animator _animationController;

	private int _paramWalk;				// Walk 
	private int _paramAttack;			// Attack 
	private int _paramTakeDamage;		// TakeDamage 
	private int _paramDeath;			// Death 
	private int _paramWeaponType;		// WeaponType 
	private int _paramDamageWeaponType;	// DamageWeaponType 
	private int _paramTurnRight;		// TurnRight 
	private int _paramTurnLeft;			// TurnLeft 
	private int _paramTurnBack;			// TurnBack 
	private int _paramJump;				// Jump 
	private int _paramDamageSide;		// DamageSide 
	private int _paramRandom;			// Random 
	private int _paramAim;				// Aim 
	private int _paramAimSwitch;		// AimSwitch 
	private int _paramRevive;			// Revive 	
	private int _paramSpawn;			// Spawn 
	private int _paramHealth;			// Health 
	private int _paramXray;				// Xray 
	private int _paramIdle;				// Idle 
	private int _paramIdleType;			// IdleType 
	private int _paramDamageType;		// DamageType 
	private int _paramSpecialTypeAdditionalIdle;
	
	/// <summary>
	/// These are hashes of tag names, compared with tagHash in IsCurrentState, not with state
	/// names.
	/// </summary>
	private int _stateAttack; 			// Attack
	private int _stateTakeDamage; 		// TakeDamage
	private int _stateDeath; 			// Death
	private int _stateAfterDeath; 		// AfterDeath
	private int _stateWalk; 			// Run
	private int _stateJump; 			// Jump
	private int _stateIdle; 			// Idle
	private int _stateSpawn; 			// Spawn
	private int _stateXRay; 			// XRay

	private float _timer = 0;

	/// <summary>
	/// True only while Update or LateUpdate run. During that time Is* queries ignore pending bool
	/// requests and report only real animator states, so a request is not cleared before its state
	/// is reached.
	/// </summary>
	private  bool _internalCheckStates = false;
	
	/// <summary>
	/// Set once Update sees an attack while AimSwitch is on. It keeps the aim-switch check running
	/// after the attack state has been left.
	/// </summary>
	private bool _needCheckAimSwitch = false;

	protected override void Awake()
	{
		base.Awake();

		// Cache asset containers
		if(mesh != null)
			_animationController = mesh.GetComponent<Animator>();

		// Pre-generating assets
		_paramWalk					= Animator.StringToHash("Walk");
		_paramAttack				= Animator.StringToHash("Attack"); 
		_paramTakeDamage			= Animator.StringToHash("TakeDamage"); 
		_paramDeath					= Animator.StringToHash("Death"); 
		_paramWeaponType			= Animator.StringToHash("WeaponType"); 
		// The damage weapon type goes to the animator parameter named "FoeWeaponType".
		_paramDamageWeaponType		= Animator.StringToHash("FoeWeaponType");
		_paramTurnRight				= Animator.StringToHash("TurnRight"); 
		_paramTurnLeft				= Animator.StringToHash("TurnLeft"); 
		_paramTurnBack				= Animator.StringToHash("TurnBack"); 
		_paramJump					= Animator.StringToHash("Jump");     
		_paramDamageSide			= Animator.StringToHash("DamageSide"); 
		_paramRandom				= Animator.StringToHash("Random"); 
		_paramAim					= Animator.StringToHash("Aim");
		_paramAimSwitch				= Animator.StringToHash("AimSwitch");
		_paramRevive				= Animator.StringToHash("Revive"); 
		_paramSpawn					= Animator.StringToHash("Spawn"); 
		_paramHealth				= Animator.StringToHash("Health"); 
		_paramXray					= Animator.StringToHash("Xray");
		_paramIdle					= Animator.StringToHash("Idle");
		_paramIdleType				= Animator.StringToHash("IdleType");
		_paramDamageType			= Animator.StringToHash("DamageType");
		_paramSpecialTypeAdditionalIdle = Animator.StringToHash("SpecialTypeAdditionalIdle");

		_stateAttack				= Animator.StringToHash("Attack"); 
		_stateTakeDamage			= Animator.StringToHash("TakeDamage"); 
		_stateDeath					= Animator.StringToHash("Death"); 
		_stateAfterDeath			= Animator.StringToHash("AfterDeath"); 
		_stateWalk					= Animator.StringToHash("Run"); 
		_stateJump					= Animator.StringToHash("Jump"); 
		_stateIdle					= Animator.StringToHash("Idle");
		_stateSpawn					= Animator.StringToHash("Spawn"); 
		_stateXRay					= Animator.StringToHash("XRay");

		if (HasAnimationController() && useParams)
		{
			ResetBoolParams();
			_animationController.SetInteger(_paramWeaponType, 0);
			_animationController.SetInteger(_paramDamageWeaponType, 0);
			_animationController.SetBool(_paramTurnRight, false);
			_animationController.SetBool(_paramTurnLeft, false);
			_animationController.SetBool(_paramTurnBack, false);
			_animationController.SetInteger(Animator.StringToHash("UnitType"), (int)unitType);
		}

		// Starting the timer somewhere between 0 and 1 second staggers when each unit's Random
		// parameter changes.
		_timer = Random.Range(0.0f, RND_UPDATE_TIME);
		
		Prepare();
	}

	private void Start()
	{
		if (HasAnimationController() && eventsPrefab != null)
		{
			// The prefab field is replaced by its instance, which is parented to this unit, and
			// GetEvents returns that instance afterward.
			eventsPrefab = (AnimatorEvents)Instantiate(eventsPrefab);
			eventsPrefab.SetAnimator(_animationController);
			eventsPrefab.SetTarget(transform);
			eventsPrefab.transform.parent = transform;
		}

		// Skipped without an animator, which HasAnimationController logs.
		if(HasAnimationController() && _animationController.GetBool(_paramSpawn) == false)
			SetWeaponMecanim(_weapon, resetIdleAnim: true);
		
		if (HasAnimationController() && randomizeAnimationOnStart)
		{
			// The third argument of Play is a normalized time offset, picked from 0 to 10, or from
			// 0.01 to 0.2 while a spawn request is pending.
			float time = Random.Range(0.0f, 10.0f);
			if (_animationController.GetBool(_paramSpawn))
				time = Random.Range(0.01f, 2.0f * 0.1f);
			_animationController.Play(_animationController.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, time);
		}

		if (HasAnimationController())
			_animationController.SetInteger(_paramSpecialTypeAdditionalIdle, (int)specialTypeAdditionalIdle);
	}

	void OnEnable()
	{
		// Reapplies the weapon parameters on re-enable, except while a spawn request is pending;
		// Spawn applies them without replaying Idle.
		if (HasAnimationController() && _animationController.GetBool(_paramSpawn) == false)
			SetWeaponMecanim(_weapon, resetIdleAnim: true);
	}

	#region Prepare methods
	
	public override void SetWeapon(Weapon weapon)
	{
		if (!HasAnimationController())
			return;

		SetWeaponMecanim(weapon, resetIdleAnim: true);
	}

	public override void SetDamageWeapon(Weapon weapon)
	{
		if (!HasAnimationController())
			return;
		
		_damageWeapon = weapon;
		// With a null weapon only DamageType changes, to 1, and the previous damage weapon type
		// stays.
		if (weapon != null)
		{
			_animationController.SetInteger(_paramDamageWeaponType, (int)weapon.animationType);
			_animationController.SetInteger(_paramDamageType, (int)weapon.animationDamageType);
		}
		else
			_animationController.SetInteger(_paramDamageType, 1);
	}

	public override void SetDamageSide(Unit damager)
	{
		if (!HasAnimationController() || damager == null || _unit == null)
		    return;
		
		_damageSide = Utils.GetDamageSide(damager, _unit);
		_animationController.SetInteger(_paramDamageSide, _damageSide);
		_damagerPosition = damager.GetTransform().position;
	}

	public override void SetHealthPercent(float healthPercent)
	{
		if (!HasAnimationController())
			return;

		_animationController.SetFloat(_paramHealth, healthPercent);
	}

	public void SetUnit(Unit unit)
	{
		_unit = unit;
	}

	#endregion

	#region API methods

	public override Animator GetAnimator()
	{
		return _animationController;
	}

	public override AnimatorEvents GetEvents()
	{
		return eventsPrefab;
	}

	public override void Walk(bool val)
	{
		if (!HasAnimationController())
			return;
		_animationController.SetBool(_paramWalk, val);
		// Stopping also requests Idle, which Update clears once a transition into the Idle-tagged
		// state begins on layer 0.
		if (!val)
		{
			_animationController.SetBool(_paramIdle, true);
		}
	}

	public override bool IsWalk()
	{
		// Update clears the Walk bool as soon as this reports a Walk state, so Walk works as a
		// one-shot request like the others.
		return IsCurrentState(_stateWalk) || (!_internalCheckStates && GetBoolParam(_paramWalk));
	}

	public override void Jump()
	{
		PlayBooledAnim(_paramJump);
	}

	public override bool IsJump()
	{
		// Layer 1 is checked too; IsCurrentState returns false when the controller has fewer
		// layers.
		return IsCurrentState(_stateJump, layer: 0) || IsCurrentState(_stateJump, layer: 1) || (!_internalCheckStates && GetBoolParam(_paramJump));
	}

	public override void Turn(UnitAnimation.TurnType turn)
	{
		if (!HasAnimationController() || turn == UnitAnimation.TurnType.None)
			return;

		// Any turn type other than None, Right or Back requests a left turn.
		int param = _paramTurnLeft;
		if (turn == UnitAnimation.TurnType.Right)
			param = _paramTurnRight;
		else if (turn == UnitAnimation.TurnType.Back)
			param = _paramTurnBack;

		_animationController.SetBool(param, true);
	}

	public override void EndTurn()
	{
		_animationController.SetBool(_paramTurnBack, false);
		_animationController.SetBool(_paramTurnLeft, false);
		_animationController.SetBool(_paramTurnRight, false);
	}

	public override void Attack()
	{
		// Clearing this restarts the aim-switch tracking in Update for the new attack.
		_needCheckAimSwitch = false;
		PlayBooledAnim(_paramAttack);
		PlayBooledAnim(_paramAimSwitch);
		if (_weapon != null)
		{
			// The weapon object may carry its own UnitAnimation, which is told to attack as well.
			UnitAnimation animation = _weapon.GetComponent<UnitAnimation>();
			if (animation != null)
				animation.Attack();
		}
	}

	public override bool IsAttack()
	{
		return IsCurrentState(_stateAttack, layer: 0) || IsCurrentState(_stateAttack, layer: 1) || (!_internalCheckStates && GetBoolParam(_paramAttack));
	}

	public override void SetAttackAngle(float angle)
	{
		if (!HasAnimationController())
			return;
		
		float normalAngle = Utils.NormalizeAttackAngleForAnimation(angle);

		_animationController.SetFloat(_paramAim, normalAngle);
	}
	
	public override void TakeDamage()
	{
		// Outside Update a pending Attack request also counts, so a hit requested right after
		// Attack is ignored.
		if (IsAttack())
			return;

		if (IsTakeDamage() || IsDeath())
			return;

		if(!isSupportTakeDamageAnim)
			return;

		PlayBooledAnim(_paramTakeDamage);
	}

	public override bool IsTakeDamage()
	{
		// The XRay state on layer 0 also counts as taking damage.
		return IsCurrentState(_stateTakeDamage, layer: 0) || IsCurrentState(_stateXRay, layer: 0) || IsCurrentState(_stateTakeDamage, layer: 1) || (!_internalCheckStates && GetBoolParam(_paramTakeDamage));
	}
	
	public override void Death()
	{
		if (HasAnimationController())
			_animationController.SetBool(_paramDeath, true);

		base.Death();
	}
	
	public override bool IsDeath()
	{
		return IsCurrentState(_stateDeath, layer: 0);
	}

	public override bool IsAfterDeath()
	{
		return IsCurrentState(_stateAfterDeath, layer: 0);
	}

	public override void Spawn()
	{
		if (!HasAnimationController())
			return;

		// Weapon parameters are applied without replaying Idle, and any pending Idle request is
		// dropped before Spawn is requested.
		SetWeaponMecanim(_weapon, resetIdleAnim: false);
		_animationController.SetBool(_paramIdle, false);
		PlayBooledAnim(_paramSpawn);
	}

	public override bool IsSpawn()
	{
		return IsCurrentState(_stateSpawn) || (!_internalCheckStates && GetBoolParam(_paramSpawn));
	}

	public override void SetXRay(bool val)
	{
		base.SetXRay(val);

		if (HasAnimationController())
			_animationController.SetBool(_paramXray, val);
	}

	/// <summary>
	/// Reset this instance.
	/// </summary>
	public override void Reset()
	{
		ResetBoolParams();

		// Revive stays set until Update sees the Idle-tagged state.
		_animationController.SetBool(_paramRevive, true);
		_animationController.SetBool(_paramIdle, true);
	}

	#endregion

	#region Mecanim Methods

	/// <summary>
	/// Resets the bool params.
	/// </summary>
	private void ResetBoolParams()
	{
		if (!HasAnimationController())
			return;

		_animationController.SetBool(_paramWalk, false);
		_animationController.SetBool(_paramAttack, false);
		_animationController.SetBool(_paramTakeDamage, false);
		_animationController.SetBool(_paramDeath, false);
		_animationController.SetBool(_paramJump, false);
		_animationController.SetBool(_paramRevive, false);
		_animationController.SetBool(_paramSpawn, false);
		_animationController.SetBool(_paramXray, false);
		_animationController.SetBool(_paramIdle, false);
		_animationController.SetBool(_paramAimSwitch, false);
	}

	/// <summary>
	/// For bool anim's param
	/// </summary>
	/// <param name="id">Identifier.</param>
	private void PlayBooledAnim(int id)
	{
		if (!HasAnimationController())
			return;

		_animationController.SetBool(id, true);
	}

	/// <summary>
	/// Returns the current animation state for bool anim's
	/// </summary>
	/// <returns><c>true</c>, if current state was ised, <c>false</c> otherwise.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="layer">Layer.</param>
	bool IsCurrentState(int id, int layer = 0)
	{
		// Layers beyond the controller's count report false instead of being queried.
		if (!HasAnimationController() || layer >= _animationController.layerCount)
			return false;

		AnimatorStateInfo stateInfo = _animationController.GetCurrentAnimatorStateInfo(layer);
		AnimatorStateInfo state2Info = _animationController.GetNextAnimatorStateInfo(layer);

		// Because the next state is matched too, a state counts as soon as a transition into it
		// starts.
		return (stateInfo.tagHash == id) || (state2Info.tagHash == id);
	}

	bool IsNextState(int id, int layer = 0)
	{
		if (!HasAnimationController())
			return false;

		// Unlike IsCurrentState, this checks only the transition target; Update uses it to drop
		// the Idle request once a transition into Idle starts.
		AnimatorStateInfo state2Info = _animationController.GetNextAnimatorStateInfo(layer);

		return (state2Info.tagHash == id);
	}

	/// <summary>
	/// Check mecanim's assets were inited correct
	/// </summary>
	/// <returns><c>true</c>, if animation controller was had, <c>false</c> otherwise.</returns>
	protected override bool HasAnimationController()
	{
		if (_animationController == null) 
		{
			// This is logged on every call while the Animator is missing, which includes the
			// per-frame checks in Update.
			Debug.LogError("Can't find animationController: " + gameObject.name);
		}

		return _animationController != null;
	}

	#endregion

	protected override int GetDamageSide()
	{
		return HasAnimationController() ? _animationController.GetInteger(_paramDamageSide) : 0;
	}

	private void Update()
	{
		if(!useParams)
			return;

		if (HasAnimationController())
		{
			_internalCheckStates = true;

			// Keeps AimSwitch true until the attack on layer 0 passes 90% of its length. Example:
			// a current Attack state at normalized time 0.5 keeps it true, while 0.95 clears it.
			// Once tracking has begun, having no Attack-tagged state current or next on layer 0
			// counts as 1.0 and also clears it. Before any attack is seen it stays true.
			if(_animationController.GetBool(_paramAimSwitch)) 
			{
				bool flag = true;
				if(IsAttack() || _needCheckAimSwitch)
				{
					AnimatorStateInfo stateInfoData = _animationController.GetCurrentAnimatorStateInfo(0);
					AnimatorStateInfo state2InfoData = _animationController.GetNextAnimatorStateInfo(0);

					float normalizedTime = stateInfoData.normalizedTime;

					if(stateInfoData.tagHash != _stateAttack) 
					{
						if(state2InfoData.tagHash == _stateAttack)
							normalizedTime = state2InfoData.normalizedTime;
						else
							normalizedTime = 1.0f;
					}

					flag = normalizedTime <= 0.9f;

					_needCheckAimSwitch = true;
				}

				_animationController.SetBool(_paramAimSwitch, flag);
			}

			// Each one-shot request below is cleared once the animator reports its state.
			if (_animationController.GetBool(_paramAttack) && IsAttack())
			{
				_animationController.SetBool(_paramAttack, false);
			}

			if (_animationController.GetBool(_paramTakeDamage) && IsTakeDamage())
			{
				ResetTakeDamage();
			}

			if (_animationController.GetBool(_paramRevive) && IsIdle())
			{
				_animationController.SetBool(_paramRevive, false);
			}

			if(_animationController.GetBool(_paramIdle) && IsNextState(_stateIdle))
			{
				_animationController.SetBool(_paramIdle, false);
			}

			if (_animationController.GetBool(_paramSpawn) && IsSpawn())
			{
				_animationController.SetBool(_paramSpawn, false);
			}

			if(_animationController.GetBool(_paramWalk) && IsWalk())
			{
				_animationController.SetBool(_paramWalk, false);
			}

			_timer += Time.deltaTime;
			if(_timer > RND_UPDATE_TIME)
			{
				_timer = 0;
				// Integer Range excludes the maximum, so the value runs from 0 to 99 and is
				// renewed about once per second.
				_animationController.SetInteger(_paramRandom, Random.Range(0, 100));
			}

			_internalCheckStates = false;
		}
	}

	bool IsIdle()
	{
		return IsCurrentState(_stateIdle);
	}

	private void ResetTakeDamage()
	{
		// An X-ray request is used up together with the hit: the listener, if any, is told before
		// both bools are cleared.
		if (_animationController.GetBool(_paramXray) &&_listener != null)
			_listener.OnStartXRay();

		_animationController.SetBool(_paramTakeDamage, false);

		_animationController.SetBool(_paramXray, false);
	}

    private void SetWeaponMecanim(Weapon weapon, bool resetIdleAnim)
	{
        // Callers check for an Animator first; this method reads it directly.
        if(!useParams)
            return;

		// The previous IdleType and WeaponType are read before being overwritten, because the
		// checks below compare against them.
		int idleType = _animationController.GetInteger(_paramIdleType);

		int weaponType = _animationController.GetInteger(_paramWeaponType);
		int idleTypeAnimationParam = 0;

		_weapon = weapon;
		if (weapon != null)
		{
			_animationController.SetInteger(_paramWeaponType, (int) weapon.animationType);
			// A null weapon, or a weapon with stand type 0, leaves IdleType unchanged.
			idleTypeAnimationParam = (int) weapon.animationStandType;
		}
		else
			_animationController.SetInteger(_paramWeaponType, 0);

		// For a Terminator with a nonzero stand type, IdleType is rewritten even when unchanged in
		// two cases: the new weapon is Bolter_1 while IdleType is not 2, or the previous weapon
		// type was 1 and the new weapon is not Bolter_1.
		bool specialSituationForAnimationIdleType = unitType == UnitAnimation.UnitType.Terminator && 
													idleTypeAnimationParam != 0 && 
													weapon != null &&
													((weapon.animationType == Weapon.AnimationType.Bolter_1 && idleType != 2) ||
													(weaponType == 1 && weapon.animationType != Weapon.AnimationType.Bolter_1));

		// Example for a non-Terminator: IdleType 1 and a weapon with stand type 3 set IdleType to
		// 3 and, if resetIdleAnim is set and the unit is not dead, request Idle; stand type 1
		// again changes nothing.
		if ((idleType != idleTypeAnimationParam && idleTypeAnimationParam != 0) || specialSituationForAnimationIdleType)
		{
			_animationController.SetInteger(_paramIdleType, idleTypeAnimationParam);
			
			if (resetIdleAnim && !IsDeath() && !IsAfterDeath())
			{
				PlayBooledAnim(_paramIdle);
			}
		}
	}

	bool GetBoolParam(int paramName)
	{
		return HasAnimationController() && _animationController.GetBool(paramName);
	}

	void LateUpdate()
	{
		if(!useParams)
			return;

		if(HasAnimationController())
		{
			_internalCheckStates = true;

			// Here the hit request is kept while Death is set; Update clears it either way.
			if (_animationController.GetBool(_paramTakeDamage) && !_animationController.GetBool(_paramDeath) && IsTakeDamage())
			{
				ResetTakeDamage();
			}

			// Update never clears Jump; this does, once a Jump-tagged state is current or next on
			// layer 0 or 1.
			if (_animationController.GetBool(_paramJump) && IsJump())
			{
				_animationController.SetBool(_paramJump, false);
			}

			_internalCheckStates = false;
		}

	}
}
