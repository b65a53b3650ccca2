/*
 * Plays music, ambient loops, footsteps, weapon hits and other effects, scaling each volume by the
 * master setting and a per-category setting read from SettingsUI. Music runs on a queue of at
 * least two AudioSources on this object; the front source holds the current track, and Crossfade
 * rotates the queue so a new track fades in on the next source while the old one fades out.
 * Effects and loops share a pool of twenty child AudioSources: one-shots are taken from the front
 * and put straight back at the end, while loops stay out of the pool until stopped. Awake must
 * build both pools before Start applies the mute settings and starts the location's ambient music.
 * SMPlaySound and TerrainStepSoundBox reach the manager through its static Instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;

/// <summary>
/// Lists scene objects whose AudioSources SoundManager sets to the ambient-sound volume; null
/// entries and objects without an AudioSource are skipped.
/// </summary>
public class AmbientSoundManager : MonoBehaviour
{
	public GameObject[] sounds;
}

/// <summary>
/// Plays its clip once at its own position through SoundManager, on Start and again on every
/// re-enable after a disable. The first OnEnable runs before Start while the flag is still false,
/// so the clip does not play twice at startup.
/// </summary>
public class SMPlaySound : MonoBehaviour
{
	public AudioClip sound;
	private bool _playOnEnable;

	void OnEnable()
	{
		if (_playOnEnable) Play();

		_playOnEnable = false;
	}

	void OnDisable()
	{
		_playOnEnable = true;
	}

	void Start()
	{
		Play();
	}

	void Play()
	{
		// With no manager the component disables itself; that triggers OnDisable and sets the
		// flag, so enabling it later tries again.
		if (!SoundManager.IsExists())
		{
			enabled = false;
			return;
		}

		SoundManager.Instance().PlayOneShotSoundAtPosition(sound, transform.position);
	}
}

public class SoundManager : SingletonOneScene<SoundManager>
{
	public enum ArmorType
	{
		Metal,
		MetalAndFlesh,
		Flesh
	}

	public enum LocationType
	{
		Jungle,
		Wasteland,
		Volcanic,
		Ruins,
		Lobby
	}

	public enum TerrainType
	{
		GroundWet,
		GroundDry,
		Stone,
		Metal,
		Puddles
	}

	public enum UnitType
	{
		SpaceMarine,
		Cultist,
		Dreadnought,
		Bloodletter,
		Wolf
	}

	public enum WeaponType
	{
		None = -1,
		Gun,
		Melee,
		Energy
	}

	/// <summary>
	/// Pool size for effect sources, 5 × 4 = 20; the int loop counter in Awake is compared against
	/// this float.
	/// </summary>
	private const float ONE_SHOT_BUFFER_SIZE = 5 * 4f;

	public bool mute;
	public LocationType locationType;
	public float slowMotionPitch = 0.01f;
	public int battleThemeFullVolumePlayCount = 2;
	public float battleThemeFadeDuration = 1f;
	public float crossfadeDuration;
	public float volumeRolloffMinDistance = 5f;
	public AmbientSoundManager AmbientSoundManager;
	public AmbientMusic[] ambientMusic;
	public AudioClip[] battleThemes;
	public AudioClip[] bossThemes;
	public AudioClip victoryTheme;
	public AudioClip defeatTheme;
	public DefaultStepSound[] defaultStepSounds;
	public TerrainStepSound[] stepSounds;
	public WeaponHitSound[] weaponHitSounds;
	public AudioClip[] fxSounds;
	public GameObject settingAudioSource;

    /// <summary>
    /// When set, battle themes loop and no return to ambient music is scheduled.
    /// </summary>
    public bool playOnlyBattleTheme;

	private Queue<AudioSource> _audioSources = new Queue<AudioSource>();
	/// <summary>
	/// Pool shared by one-shots and loops; because one-shots rotate through it, once every source
	/// is busy a new sound reuses the oldest one and cuts it off.
	/// </summary>
	private Queue<AudioSource> _oneShotSources = new Queue<AudioSource>();
	/// <summary>
	/// Looping sources per owner, keyed by GetInstanceID; an owner's key is removed once its list
	/// is empty.
	/// </summary>
	private Dictionary<int, List<AudioSource>> _loopSources = new Dictionary<int, List<AudioSource>>();
	private List<TerrainStepSoundBox> _stepSoundBoxes = new List<TerrainStepSoundBox>();
	/// <summary>
	/// Fades the front music source's volume once a battle theme's full-volume period ends.
	/// </summary>
	private SmoothValue _smoothVolumeChange;
	/// <summary>
	/// Sets the pitch of all music sources and pooled effect sources during slow motion.
	/// </summary>
	private SmoothValue _smoothPitchChange;
	private bool _bossThemeActivated;
	private bool _soundMuted;
	private bool _musicMuted;
	private bool _ambSoundMuted;
	/// <summary>
	/// While true, GetMasterVolume returns 0, so volumes applied during that time are zero.
	/// </summary>
	private bool _isApplicationPaused = false;
	[Serializable]
	public class AmbientMusic
	{
		public LocationType type;
		public AudioClip sound;
	}

	[Serializable]
	public class DefaultStepSound
	{
		public LocationType type;
		public TerrainType terrainType;
	}

	[Serializable]
	public class StepSound
	{
		public UnitType type;
		public AudioClip[] sounds;
	}

	[Serializable]
	public class TerrainStepSound
	{
		public TerrainType type;
		public StepSound[] stepSounds;
	}

	[Serializable]
	public class HitSound
	{
		public ArmorType type;
		public AudioClip[] sounds;
	}

	[Serializable]
	public class WeaponHitSound
	{
		public WeaponType type;
		public HitSound[] sounds;
	}

	void Awake()
	{
		// Sources already on this object become music sources, topped up to two so Crossfade
		// always has a second one to fade into.
		AudioSource[] sources = GetComponents<AudioSource>();

		foreach (AudioSource source in sources)
		{
			_audioSources.Enqueue( source );
		}

		if ( _audioSources.Count < 2 )
		{
			int missingSources = 2 - _audioSources.Count;
			for ( int i = 0; i < missingSources; ++i )
			{
				_audioSources.Enqueue ( gameObject.AddComponent<AudioSource>() );
			}
		}
		
		for ( int i = 0; i < ONE_SHOT_BUFFER_SIZE; ++i )
		{
			GameObject g;
			AudioSource source;

			// Each pooled source gets its own child object, cloned from settingAudioSource when
			// one is set so its settings carry over.
			if ( settingAudioSource != null )
			{
				g = (GameObject)Instantiate (settingAudioSource);
				source = g.GetComponent<AudioSource>() ?? g.AddComponent<AudioSource>();
			}
			else
			{
				g = new GameObject();
				source = g.AddComponent<AudioSource>();
			}
			g.transform.parent = transform;
			// Rolloff distance is read only here, so later edits to volumeRolloffMinDistance do
			// not reach the pool.
			source.minDistance = volumeRolloffMinDistance;
			_oneShotSources.Enqueue(source);
		}

		_smoothVolumeChange = gameObject.AddComponent<SmoothValue>();
		_smoothVolumeChange.Init(OnSmoothVolumeChange);
		// The fade duration is read once here; later edits to battleThemeFadeDuration have no
		// effect.
		_smoothVolumeChange.duration = battleThemeFadeDuration;

		_smoothPitchChange = gameObject.AddComponent<SmoothValue>();
		_smoothPitchChange.Init(OnSmoothPitchChange);
	}

	void Start()
	{
		// forced applies every mute state even when it already equals the stored flag.
		UpdateSoundAndMusicSettings(true);
		PlayAmbient();
	}

	/// <summary>
	/// Records the setting through SettingsUI even while music is muted; otherwise every music
	/// source, including one fading out, gets volume × master, e.g. 0.5 × 0.8 = 0.4.
	/// </summary>
	public void UpdateMusicVolume(float volume)
	{
		SettingsUI.SetVolume(SettingsUI.SoundType.Music, volume);
		if (_musicMuted) return;
		float masterVolume = GetMasterVolume();
		foreach (AudioSource source in _audioSources)
		{
			source.volume = volume * masterVolume;
		}
	}

	/// <summary>
	/// Loop sources are out of the pool at this point, so only one-shot sources change here.
	/// </summary>
	public void UpdateSoundVolume(float volume)
	{
		SettingsUI.SetVolume(SettingsUI.SoundType.SoundEffect, volume);
		if (_soundMuted) return;
		float masterVolume = GetMasterVolume();
		foreach (AudioSource source in _oneShotSources)
		{
			source.volume = volume * masterVolume;
		}
	}

	/// <summary>
	/// Loop sounds follow the ambient volume, not the effect volume.
	/// </summary>
	public void UpdateAmbSoundVolume(float volume)
	{
		SettingsUI.SetVolume(SettingsUI.SoundType.AmbientSound, volume);
		if (_ambSoundMuted || AmbientSoundManager == null) return;
		float masterVolume = GetMasterVolume();
		AudioSource source;

		foreach (GameObject sound in AmbientSoundManager.sounds)
		{
			if (sound == null) continue;

			source = sound.GetComponent<AudioSource>();
			if (source != null)
			{
				source.volume = volume * masterVolume;
			}
		}

		foreach (KeyValuePair<int, List<AudioSource>> pair in _loopSources)
		{
			foreach (AudioSource s in pair.Value)
			{
				s.volume = volume * masterVolume;
			}
		}
	}

	/// <summary>
	/// Compares each mute flag with SettingsUI and acts only on a change unless forced; muting sets
	/// volumes to 0, unmuting re-applies stored volumes through the Update…Volume methods, which
	/// return early for categories still muted.
	/// </summary>
	public void UpdateSoundAndMusicSettings(bool forced = false)
	{
		bool newSoundMuted = SettingsUI.IsMuted(SettingsUI.SoundType.SoundEffect);
		if (_soundMuted != newSoundMuted || forced)
		{
			_soundMuted = newSoundMuted;
			if (_soundMuted)
			{
				foreach (AudioSource source in _oneShotSources)
				{
					source.volume = 0;
				}

				foreach (KeyValuePair<int, List<AudioSource>> pair in _loopSources)
				{
					foreach (AudioSource s in pair.Value)
					{
						s.volume = 0;
					}
				}
			}
			else
			{
				UpdateSoundVolume(SettingsUI.GetVolume(SettingsUI.SoundType.SoundEffect));
				// Loop sounds, silenced with the sound effects, come back at the ambient volume.
				UpdateAmbSoundVolume(SettingsUI.GetVolume(SettingsUI.SoundType.AmbientSound));
			}
		}

		bool newMusicMuted = SettingsUI.IsMuted(SettingsUI.SoundType.Music);
		if (_musicMuted != newMusicMuted || forced)
		{
			_musicMuted = newMusicMuted;
			if (_musicMuted)
			{
				foreach (AudioSource source in _audioSources)
				{
					source.volume = 0;
				}
			}
			else
			{
				UpdateMusicVolume(SettingsUI.GetVolume(SettingsUI.SoundType.Music));
			}
		}

		bool newAmbientSoundMuted = SettingsUI.IsMuted(SettingsUI.SoundType.AmbientSound);
		if (newAmbientSoundMuted != _ambSoundMuted || forced)
		{
			_ambSoundMuted = newAmbientSoundMuted;
			// The else branch also runs when ambient is muted but no AmbientSoundManager is set;
			// UpdateAmbSoundVolume then returns at once because _ambSoundMuted is already true.
			if (newAmbientSoundMuted && AmbientSoundManager != null)
			{
				AudioSource source;

				foreach (GameObject sound in AmbientSoundManager.sounds)
				{
					if (sound == null) continue;

					source = sound.GetComponent<AudioSource>();
					if (source != null)
					{
						source.volume = 0;
					}
				}

				foreach (KeyValuePair<int, List<AudioSource>> pair in _loopSources)
				{
					foreach (AudioSource s in pair.Value)
					{
						s.volume = 0;
					}
				}
			}
			else
			{
				UpdateAmbSoundVolume(SettingsUI.GetVolume(SettingsUI.SoundType.AmbientSound));
			}
		}
	}

	public AudioClip GetFxSound(string soundName)
	{
		// Matches by clip name and returns the first hit, or null when no clip has that name.
		AudioClip audioClip = Array.Find(fxSounds, o => o != null && o.name == soundName);
		return audioClip;
	}

	public void PlayAmbient()
	{
		// Uses the first ambientMusic entry whose type equals locationType, and does nothing if
		// that clip is already playing on a music source.
		AudioClip clip = Array.Find(ambientMusic, obj => obj.type == locationType).sound;

		if (IsPlaying(clip))
			return;

		float masterVolume = GetMasterVolume();
		PlayAudio(clip, crossfadeDuration, SettingsUI.GetVolume(SettingsUI.SoundType.Music) * masterVolume);
		StopCoroutine("PlayNextBattleTheme");
	}


	public void PlayBattleTheme(bool canInterrupt = false)
	{
		// Boss themes replace battle themes while boss mode is active.
		var sounds = _bossThemeActivated ? bossThemes : battleThemes;

        // If battle theme is playing, ignore next play request
		if (!canInterrupt && IsPlayingOneOf(sounds))
			return;

		AudioClip clip = sounds[UnityEngine.Random.Range(0, sounds.Length)];
		float crossfade = crossfadeDuration;

		// After a defeat, the new theme switches in at once instead of crossfading.
		if (IsPlaying(defeatTheme))
		{
			crossfade = 0f;
		}

		float masterVolume = GetMasterVolume();
		// Loops only when playOnlyBattleTheme is set; otherwise the clip plays once and ambient
		// music takes over.
		PlayAudio(clip, crossfade, SettingsUI.GetVolume(SettingsUI.SoundType.Music) * masterVolume, playOnlyBattleTheme);

		// Both coroutines start after PlayAudio, because a crossfade there calls
		// StopAllCoroutines. Full volume lasts clip length × battleThemeFullVolumePlayCount, e.g.
		// 120 s × 2 = 240 s; ambient returns at 95%, e.g. 114 s for a 120 s clip.
		StartCoroutine(BattleThemeVolumeFade(clip.length * battleThemeFullVolumePlayCount, SettingsUI.GetVolume(SettingsUI.SoundType.Music) * masterVolume));
		if (!playOnlyBattleTheme)
			StartCoroutine(PlayAmbientDelayed(clip.length * 0.95f));
	}

	/// <summary>
	/// Waits the given time, then plays another battle theme with canInterrupt set.
	/// </summary>
	IEnumerator PlayNextBattleTheme(float currentTrackLength)
	{
		yield return new WaitForSeconds(currentTrackLength);
		PlayBattleTheme(true);
	}

	/// <summary>
	/// WaitForSeconds counts scaled game time, so Time.timeScale stretches or shortens this delay.
	/// </summary>
	IEnumerator PlayAmbientDelayed(float currentTrackLength)
	{
		yield return new WaitForSeconds(currentTrackLength);
		PlayAmbient();
	}

	/// <summary>
	/// Victory and defeat themes play once, not looping, and switch without a crossfade; a request
	/// is ignored while the same theme plays.
	/// </summary>
	public void PlayVictoryTheme()
	{
		if (IsPlaying(victoryTheme))
			return;

		float masterVolume = GetMasterVolume();
		PlayAudio(victoryTheme, 0, SettingsUI.GetVolume(SettingsUI.SoundType.Music) * masterVolume, false);
	}

	public void PlayDefeatTheme()
	{
		if (IsPlaying(defeatTheme))
			return;

		float masterVolume = GetMasterVolume();
		PlayAudio(defeatTheme, 0, SettingsUI.GetVolume(SettingsUI.SoundType.Music) * masterVolume, false);
	}

	/// <summary>
	/// Last clip returned by getRandom, shared by step and hit sounds.
	/// </summary>
	private AudioClip lastRnd = null;
	/// <summary>
	/// Picks a random index with Random.Range, whose int form excludes the upper bound. If the pick
	/// has the same name as the previous one and there are several entries, it moves to the next
	/// index, or to the previous one at the end: with 3 clips and a repeat at index 2, index 1 is
	/// used.
	/// </summary>
	private AudioClip getRandom(AudioClip[] strArray)
	{
	    int strIndex = UnityEngine.Random.Range(0, strArray.Length);

        AudioClip selected = strArray[strIndex];

        if(lastRnd != null && lastRnd.name == selected.name && strArray.Length > 1)
        {
            if (strIndex == (strArray.Length - 1))
                strIndex--;
            else
                strIndex++;

            selected = strArray[strIndex];
        }

	    lastRnd = selected;

        return selected;
    }

	public void PlayStepSound(UnitType unitType, Vector3 position)
	{
		// The location's default terrain applies unless a registered box contains the position;
		// the first matching box in registration order wins.
		TerrainType terrainType = Array.Find (defaultStepSounds, obj => obj.type == locationType).terrainType;
		TerrainStepSoundBox box = _stepSoundBoxes.Find (box1 => box1.Contains (position));
		if (box != null)
		{
			terrainType = box.terrainType;
		}
		TerrainStepSound stepSound = Array.Find (stepSounds, obj => obj.type == terrainType);

		// Each missing link (terrain scheme, unit entry, clip) logs a warning and plays nothing.
		if (stepSound == null)
		{
			Debug.LogWarning ("Can't find step sound scheme for " + terrainType);
			return;
		}

		StepSound stepUnitSound = Array.Find (stepSound.stepSounds, obj => obj.type == unitType);
		if (stepUnitSound == null)
		{
			Debug.LogWarning ("Can't find step sound scheme for " + terrainType + " unit " + unitType);
			return;
		}

        var clip = getRandom(stepUnitSound.sounds);
        if ( clip == null)
		{
			Debug.LogWarning ("Null step sound for " + terrainType + " unit " + unitType);
			return;
		}

		PlayOneShotSoundAtPosition (clip, position);
	}

	public void RegisterStepSoundBox(TerrainStepSoundBox box)
	{
		if(box == null || _stepSoundBoxes.Contains(box))
			return;

		_stepSoundBoxes.Add (box);
	}

	public void PlayHitSound(Unit unit, WeaponType weaponType)
	{
		if (unit == null)
			return;
		WeaponHitSound hitSound = Array.Find (weaponHitSounds, obj => obj.type == weaponType);

		if (hitSound == null)
		{
			Debug.LogWarning ("Can't find hit sound scheme for : " + weaponType);
			return;
		}

		// Units without UnitSounds are skipped without a warning.
		UnitSounds unitSounds = unit.GetComponent<UnitSounds>();
		if (unitSounds == null)
		{
			return;
		}
		HitSound hSound = Array.Find (hitSound.sounds, obj => obj.type == unitSounds.armorType);

		if (hSound == null)
		{
			Debug.LogWarning ("Can't find hit sound scheme for : " + weaponType + " unit armor: " + unitSounds.armorType);
			return;
		}

		PlayOneShotSoundAtPosition (getRandom(hSound.sounds), unit.GetTransform ().position);
	}

	/// <summary>
	/// The source goes back to the end of the queue right after Play, so the pool acts as a ring,
	/// and the sound starting 20 plays later lands on the same source.
	/// </summary>
	public void PlayOneShotSoundAtPosition(AudioClip clip, Vector3 position)
	{
		if (clip == null || _oneShotSources.Count == 0)
		{
			return;
		}

		AudioSource audioSource = _oneShotSources.Dequeue();
		audioSource.gameObject.transform.position = position;
		audioSource.clip = clip;
		audioSource.loop = false;
		// Volume is set on each play from the master and sound effect settings, and stays zero
		// while sound effects are muted.
		audioSource.volume = _soundMuted ? 0 : GetMasterVolume() * SettingsUI.GetVolume(SettingsUI.SoundType.SoundEffect);
		audioSource.Play();

		_oneShotSources.Enqueue(audioSource);
	}

	public void StopOneShotSound(AudioClip clip)
	{
		// Stops only the first pooled source holding this clip; other sources playing the same
		// clip continue.
		foreach (AudioSource source in _oneShotSources)
		{
			if (source.clip == clip)
			{
				source.Stop();
				source.clip = null;
				break;
			}
		}
	}

	public void PlayLoopSoundAtPosition(GameObject owner, AudioClip clip, Vector3 position)
	{
		if (owner == null || clip == null || _oneShotSources.Count == 0)
		{
			return;
		}

		List<AudioSource> sourcesList;
		// A second request for the same owner and clip is ignored, so each owner has at most one
		// loop per clip.
		if (_loopSources.TryGetValue(owner.GetInstanceID(), out sourcesList))
		{
			AudioSource existSource = _loopSources[owner.GetInstanceID()].Find(obj => obj.clip == clip);
			if (existSource != null) return;
		}
		else
		{
			sourcesList = new List<AudioSource>();
			_loopSources[owner.GetInstanceID()] = sourcesList;
		}

		// Loop sources are taken out of the pool and are not put back until StopLoopSound or
		// StopAllLoopSounds, so each looping sound shrinks the pool by one; with 20 loops active
		// further requests are ignored.
		AudioSource source = _oneShotSources.Dequeue ();
		// Position is set once, so the loop stays where it started if the owner moves.
		source.gameObject.transform.position = position;
		source.clip = clip;
		source.loop = true;
		source.volume = (_soundMuted || _ambSoundMuted) ? 0 : GetMasterVolume() * SettingsUI.GetVolume (SettingsUI.SoundType.AmbientSound);
		source.Play ();

		sourcesList.Add(source);
	}

	public void StopLoopSound(GameObject owner, AudioClip clip)
	{
		if (owner == null || clip == null)
		{
			return;
		}

		List<AudioSource> sourcesList;
		if (_loopSources.TryGetValue(owner.GetInstanceID(), out sourcesList))
		{
			AudioSource source = sourcesList.Find(obj => obj.clip == clip);
			if (source != null)
			{
				source.Stop();
				source.clip = null;
				source.loop = false;
				sourcesList.Remove(source);
				if (sourcesList.Count == 0)
				{
					_loopSources.Remove(owner.GetInstanceID());
				}
				// The freed source goes to the back of the pool and is used for one-shots again.
				_oneShotSources.Enqueue(source);
			}
		}
	}

	public void StopAllLoopSounds(GameObject owner)
	{
		if (owner == null)
		{
			return;
		}

		List<AudioSource> sourcesList;
		if (_loopSources.TryGetValue(owner.GetInstanceID(), out sourcesList))
		{
			// Every source of this owner is reset and returned to the pool before the key is
			// removed.
			foreach (AudioSource source in sourcesList)
			{
				source.Stop();
				source.clip = null;
				source.loop = false;
				_oneShotSources.Enqueue(source);
			}

			sourcesList.Clear();
			_loopSources.Remove(owner.GetInstanceID());
		}
	}

	public void SlowMotion(float duration, bool fadeIn)
	{
		// Fades pitch from the front music source's current value to slowMotionPitch, or back to
		// 1, over duration; OnSmoothPitchChange applies each step to all music sources and to the
		// sources in the pool.
		_smoothPitchChange.Reset();
		_smoothPitchChange.duration = duration;
		_smoothPitchChange.SetStartValue(_audioSources.Peek().pitch);
		_smoothPitchChange.SetTargetValue(fadeIn ? slowMotionPitch : 1);
	}

	public void SetBossThemeActive(bool active)
	{
		_bossThemeActivated = active;
		// When a regular battle theme is playing, a theme from the newly selected set replaces it.
		if (IsPlayingBattleTheme())
		{
			PlayBattleTheme(false);
		}
	}

	public bool IsPlayingBattleTheme()
	{
		return IsPlayingOneOf(battleThemes);
	}

	public bool IsPlayingBossTheme()
	{
		return IsPlayingOneOf(bossThemes);
	}
	
	
	// -- PRIVATE -- //
	
	private void PlayAudio(AudioClip audio, float crossfade = 0, float volume = 1, bool loop = true)
	{
		if (mute) return;

		// An idle front source, or zero crossfade, gets the clip at once and keeps its current
		// volume, since volume is only used by Crossfade. Otherwise every coroutine here stops,
		// including pending ambient returns and volume fades, before Crossfade starts.
		AudioSource audioSource = _audioSources.Peek();

		if (!audioSource.isPlaying || crossfade == 0)
		{
			PlayAudio(audioSource, audio, loop);
		}
		else
		{
			StopAllCoroutines();
			StartCoroutine(Crossfade(audio, crossfade, volume, loop));
		}
	}
	
	private void PlayAudio(AudioSource source, AudioClip audio, bool loop = true)
	{
		if (mute) return;
        source.clip = audio;
		source.loop = loop;
		source.Play();
	}
	
	private IEnumerator Crossfade(AudioClip audio, float duration, float volume = 1, bool loop = true)
	{
		if (audio == null)
			throw new ArgumentNullException();
		
		// Moves the old front source to the back, so the next source becomes the front that other
		// methods read.
		AudioSource currentAudioSource = _audioSources.Dequeue();
		_audioSources.Enqueue(currentAudioSource);
		AudioSource newAudioSource = _audioSources.Peek();
		newAudioSource.volume = 0;
		PlayAudio(newAudioSource, audio, loop);
		
		// Rates that empty the old source and fill the new one over duration: with duration 2, old
		// 0.6 and target 0.8, the old drops 0.3 and the new rises 0.4 per second.
		float amountPerDeltaCurrentTrack = currentAudioSource.volume / duration;
		float amountPerDelta = volume / duration;
		float time = 0f;

		// cache to ensure appropriate value is determined at the end of loop
		bool musicMuted = SettingsUI.IsMuted (SettingsUI.SoundType.Music);

		while (time < duration && !musicMuted)
		{
			float deltaTime = RealTime.deltaTime;
			time += deltaTime;
			
			currentAudioSource.volume -= deltaTime * amountPerDeltaCurrentTrack;
			currentAudioSource.volume = Mathf.Clamp01(currentAudioSource.volume);
			
			newAudioSource.volume += deltaTime * amountPerDelta;
			newAudioSource.volume = Mathf.Clamp(newAudioSource.volume, 0f, volume);
			
			yield return null;
		}	
		
		// When music is muted the loop never runs, so the old source stops right away and the new
		// one stays at volume 0.
		currentAudioSource.Stop();
	}
	
	private IEnumerator BattleThemeVolumeFade(float playTimeDelay, float targetVolume)
	{
	    // Only a regular battle theme playing at this moment leads to a fade; boss themes are not
	    // checked.
	    if(IsPlayingOneOf(battleThemes))
	    {
	        float time = 0f;
	        while ((time += RealTime.deltaTime) < playTimeDelay)
	        {
	            yield return null;
	        }
	
	        // An idle back source means the previous track has stopped; the front source then
	        // fades to targetVolume over battleThemeFadeDuration.
	        if (!_audioSources.Last().isPlaying)
	        {
	            AudioSource source = _audioSources.Peek();
                _smoothVolumeChange.Reset();
	            _smoothVolumeChange.SetStartValue(source.volume);
	            _smoothVolumeChange.SetTargetValue(targetVolume);
	        }
	    }
	}

	private bool IsPlayingOneOf(AudioClip[] clips)
	{
		if (clips == null || clips.Length == 0) return false;
		
		// A track that is still fading out on the back source also counts as playing.
		foreach (AudioSource source in _audioSources)
		{
			if (source.isPlaying && Array.Exists(clips, clip => clip == source.clip))
			{
				return true;
			}
		}
		
		return false;
	}

	private bool IsPlaying(AudioClip clip)
	{
		if (clip == null) return false;
		
		foreach (AudioSource source in _audioSources)
		{
			if (clip == source.clip && source.isPlaying)
			{
				return true;
			}
		}
		return false;
	}
	
	private void OnSmoothVolumeChange(float val)
	{
		// Fade steps are dropped while music is muted, so a fade cannot raise a muted track.
		if (SettingsUI.IsMuted (SettingsUI.SoundType.Music)) return;
		AudioSource source = _audioSources.Peek();
		source.volume = val;
	}

	private void OnSmoothPitchChange(float val)
	{
		foreach (AudioSource source in _audioSources)
		{
			source.pitch = val;
		}
		foreach (AudioSource source in _oneShotSources)
		{
			source.pitch = val;
		}
	}
	
	private static bool IsListenerMuted()
	{
		return AudioListener.pause;
	}

	public void PlayFxSoundAtPosition(string soundId, Vector3 position)
	{
		// An unknown name yields null and plays nothing.
		PlayOneShotSoundAtPosition(GetFxSound(soundId), position);
	}

	private void OnApplicationFocus(bool focus)
    {
        // Losing focus zeroes the master volume, and all three categories are re-applied on both
        // loss and gain; categories that are muted are left alone by their early returns.
        _isApplicationPaused = !focus;
		UpdateMusicVolume (SettingsUI.GetVolume (SettingsUI.SoundType.Music));
		UpdateAmbSoundVolume (SettingsUI.GetVolume (SettingsUI.SoundType.AmbientSound));
		UpdateSoundVolume (SettingsUI.GetVolume (SettingsUI.SoundType.SoundEffect));
    }

	private float GetMasterVolume()
	{
		return _isApplicationPaused ? 0 : SettingsUI.GetVolume (SettingsUI.SoundType.Master);
	}
}
