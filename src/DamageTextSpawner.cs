/*
 * Queues floating combat texts for one object and shows them one at a time, spaced by spawnPause.
 * Texts go through a HUDText instance placed under the scene's UIRoot or, if there is none,
 * through a copy of the textEffect prefab. Add enqueues a text and wakes the component. Update
 * picks the next automatic entry, preferring damage, and Spawn formats it with SpawnText.GetText,
 * shows it, removes it and notifies the listener. Entries flagged through SetManulSpawn stay
 * queued until ManualSpawn releases them by unit id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DamageTextSpawner : MonoBehaviour 
{
	public interface IListener
	{
		void OnSpawnText();
	}

	/// <summary>
	/// One queued text: val is the number or string to show, icon selects the prefix and colours,
	/// unitId groups entries for manual release, and duration appends an x count.
	/// </summary>
	public class SpawnText
	{
		public enum IconType
		{
			None = 0,
			Damage,
			Heal,
			Flame,
			Effort,
			Defence,
			Cards,
			ActionPoint
		}

		public SpawnText(IconType icon = IconType.None, object val = null, int unitId = -1)
		{
			this.icon = icon;
			this.val = val;
			this.unitId = unitId;
		}

		public IconType 	icon;
		public object 	val;
		public int 		unitId = -1;
		public bool 	manualSpawn = false;
		public int 		duration = 0;

		/// <summary>
		/// Builds the icon prefix, optional NGUI colour tags, the value and then the duration; for
		/// example Defence with val 3 and duration 2 gives the Defence prefix followed by +3x2, and
		/// a null val gives an empty string.
		/// </summary>
		public string GetText(HUDTextColorTemplate colorTemplate = null)
		{
			if(val == null)
				return string.Empty;

			bool needPostitveSign = NeedPositiveSign();		

			string text = string.Empty;
			switch(icon)
			{
				case IconType.Damage:
					text += "& ";
					break;
				case IconType.Heal:
					text += "* ";
					break;
                case IconType.Flame:
					text += "# ";
					break;
                case IconType.Effort:
					text += "÷ ";
					break;
                case IconType.Defence:
					text += "~ ";
					break;
                case IconType.Cards:
					text += "½ ";
					break;
                case IconType.ActionPoint:
					text += "¼ ";
					break;
			}

			if(colorTemplate != null)
			{
				// The template for this icon colours the prefix and opens a colour for the value,
				// using negativeTextColor when val is a negative int; that value tag is left open
				// to the end of the string.
				HUDTextColorTemplate.ColorTemplate colorTemplateData = colorTemplate.templates.Find(t=>t.type == icon);
				if(colorTemplateData != null)
				{
					text = "[" + NGUIText.EncodeColor(colorTemplateData.iconColor) + "]" + text + "[-]";
					if(val.GetType() == typeof(int) && (int)val < 0)
						text += "[" + NGUIText.EncodeColor(colorTemplateData.negativeTextColor) + "]";
					else
						text += "[" + NGUIText.EncodeColor(colorTemplateData.textColor) + "]";
				}
			}

			// For Damage and Flame, int.MinValue marks a miss and is shown as MISS instead of a
			// number.
			if(icon == IconType.Damage || icon == IconType.Flame)
				text += (int)val == int.MinValue ? "MISS" : val.ToString();
			else
				text += (needPostitveSign ? "+" : string.Empty) + val;

			if(duration > 0)
				text += "x" + duration;

			return text;
		}

		/// <summary>
		/// Only Defence, ActionPoint, Effort and Cards get an explicit plus, and only above zero;
		/// for these icons val is cast to int.
		/// </summary>
		bool NeedPositiveSign()
		{
			return (icon == IconType.Defence || icon == IconType.ActionPoint || icon == IconType.Effort || icon == IconType.Cards) && (int)val > 0;
		}

		/// <summary>
		/// Damage and Flame always count, Defence, ActionPoint and Cards only below zero, Effort
		/// only above zero, and Heal or None never.
		/// </summary>
		public bool IsNegativeEffect()
		{
			return (icon == IconType.Damage || icon == IconType.Flame)
				|| ((icon == IconType.Defence || icon == IconType.ActionPoint || icon == IconType.Cards) && (int)val < 0)
				|| (icon == IconType.Effort && (int)val > 0);
		}
	}

	public FloatingText 	textEffect;
	public HUDText			hudText; 
	private HUDText			_hudTextInstance;
	private HUDTextColorTemplate _colorTemplate = null;
	public float 			spawnPause = 0.2f;
	public float 			hudTextOffest = 2.5f;

	/// <summary>
	/// Pending texts in insertion order; damage and manual selection can remove entries from the
	/// middle.
	/// </summary>
	List<SpawnText> 		_textSpawnQueue = new List<SpawnText>();

	private float 			_timer = 0f;
	/// <summary>
	/// Only stored and reported by IsManualSpawn; the per-entry manualSpawn flags decide what
	/// Update skips.
	/// </summary>
	private bool 			_manualSpawn = false;

	private bool			_visible = true;
	private IListener		_listener;

	void Start()
	{
		// Stays disabled until Add queues a text.
		this.enabled = false;	

		// find ui root
		UIRoot uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
		if(hudText != null && uiRoot != null)
		{
			_hudTextInstance = Instantiate(hudText) as HUDText; 
			_hudTextInstance.gameObject.ParentTo(uiRoot.gameObject.transform);
			if(ApplicationWrapper.IsSmallScreen)
			{
				float scale = 1.5f;
				_hudTextInstance.transform.localScale = new Vector3(scale, scale, scale);
			}

			// An empty child raised hudTextOffest above this object is the point the HUD text
			// follows.
			GameObject hudTextInit = new GameObject();
			hudTextInit.ParentTo(transform);
			Vector3 localPosition = Vector3.zero;
			localPosition.y = hudTextOffest;
			hudTextInit.transform.localPosition = localPosition;

			UIFollowTarget followTarget = _hudTextInstance.GetComponent<UIFollowTarget>();
			if(followTarget != null)
			{
				followTarget.target = hudTextInit.transform;
			}

			// Without a HUD instance the colour template stays null and texts carry no colour
			// tags.
			_colorTemplate = _hudTextInstance.GetComponent<HUDTextColorTemplate>();
		}
	}

	void OnDestroy()
	{
		if(_hudTextInstance != null)
			Destroy(_hudTextInstance.gameObject);
	}

	void Update()
	{
		// An empty queue or a missing textEffect disables updates until the next Add re-enables
		// them.
		if(_textSpawnQueue.Count == 0 || textEffect == null)
		{
			enabled = false;
			return;
		}

		_timer += Time.deltaTime;
        if (_timer > spawnPause)
        {
			_timer = 0;
			// Takes the first automatic entry, but if it is not damage and a damage entry exists,
			// the first automatic damage entry goes first; if every damage entry is manual that
			// search yields -1 and nothing spawns this tick.
			int index = _textSpawnQueue.FindIndex(text => !text.manualSpawn);
			if(index != -1 && _textSpawnQueue[index].icon != SpawnText.IconType.Damage)
			{
				// if there is damage text we spawn it first
				if(_textSpawnQueue.Find(obj=> obj.icon == SpawnText.IconType.Damage) != null)
					index = _textSpawnQueue.FindIndex(text => !text.manualSpawn && text.icon == SpawnText.IconType.Damage);
			}

			Spawn(index);			
        }
	}

	public void SetListener(IListener listener)
	{
		_listener = listener;
	}

	public void Add(SpawnText text)
	{
		if(text == null)
			return;

		_textSpawnQueue.Add(text);
		this.enabled = true;
		if(_textSpawnQueue.Count == 1)
		{
			// Priming the timer makes the first entry of an empty queue appear on the next frame
			// instead of after a full pause.
			_timer = spawnPause;
		}
	}

	/// <summary>
	/// Flags every queued entry with a matching unitId; entries added afterwards are not affected.
	/// </summary>
	public void SetManulSpawn(bool val, int unitId = -1)
	{
		_manualSpawn = val;
		foreach(SpawnText text in _textSpawnQueue)
		{
			if(text.unitId == unitId)
				text.manualSpawn = val;
		}
	}

	public bool IsManualSpawn()
	{
		return _manualSpawn;
	}

	public void Clear()
	{
		_manualSpawn = false;
		_textSpawnQueue.Clear();
	}

	// spawn the first text that has been set as manual spawning for the given unit id
	public bool ManualSpawn(int unitId = -1)
	{
		// Returns false when no manual entry matches or the released entry was a miss.
		return Spawn(_textSpawnQueue.FindIndex(text=>text.manualSpawn == true && text.unitId == unitId));
	}

	public int GetQueueCount()
	{
		return _textSpawnQueue.Count;
	}

	public int GetDamageMessagesCount()
	{
		int count = 0;
		foreach(SpawnText text in _textSpawnQueue)
		{
			if(text.IsNegativeEffect())
				count++;
		}
		return count;	
	}

	private bool Spawn(int index)
	{
		if(index < 0 || index >= _textSpawnQueue.Count)
			return false;

		SpawnText text = _textSpawnQueue[index];
		// A miss is still shown and dequeued but reports false.
		bool success = (text.val is int && (int)text.val == int.MinValue) ? false : true; // damage can be MIN value

		ForceSpawn(text.GetText(_colorTemplate));
		// Removal happens before the listener runs, so OnSpawnText sees the shortened queue.
		_textSpawnQueue.RemoveAt(index);

		if(_listener != null)
		{
			_listener.OnSpawnText();
		}

		return success;
	}

	/// <summary>
	/// Shows a string immediately, bypassing the queue and the pause.
	/// </summary>
	public void SpawnNormalText(string text)
	{
		if(!_visible || string.IsNullOrEmpty(text))
			return;

		SpawnText newText = new SpawnText(SpawnText.IconType.None, text);
		ForceSpawn(newText.GetText(_colorTemplate));		
	}

	void ForceSpawn(string text)
	{
		// While hidden the text is discarded, so queued entries spawned meanwhile are lost.
		if(!_visible)
			return;

		if(_hudTextInstance != null)
		{
			_hudTextInstance.Add(text, Color.white, 0.5f);
		}
		else if(textEffect)
		{
			GameObject go = Instantiate(textEffect.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
			FloatingText textFx = go.GetComponent<FloatingText>();
			// The floating text is offset to the top of this object's collider bounds, so this
			// path needs a Collider.
			textFx.Prepare(text, transform, GetComponent<Collider>().bounds.max - transform.position);
		}
	}

	public void SetVisible(bool visible)
	{
		_visible = visible;
		if(_hudTextInstance != null)
			_hudTextInstance.gameObject.SetActive(visible);
	}
}
