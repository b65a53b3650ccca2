using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One step of a tutorial sequence. TutorialManager calls Process every frame: the step waits until
/// NeedStartTutorial holds, is prepared once (OnPrepare), then runs OnProcess each frame until
/// NeedEndTutorial holds, and ends (OnEnd). Its messages show one at a time in the manager's hint
/// window. The battle part (game UI, current unit, move and use logic) is in AbstractTutorial.Battle.cs.
/// </summary>
public abstract partial class AbstractTutorial : MonoBehaviour
{
	[System.Serializable]
	public class Message
	{
		public string headerKey;
		public string textKey;
		/// <summary>The hint window takes this widget's place and size; null puts it back at its root's centre.</summary>
		public UIWidget target;
		public Vector2 offset;
		public HintUI.Arrow arrow = HintUI.Arrow.None;
	}

	public List<Message> messages = new List<Message>();
	/// <summary>
	/// The mission this step belongs to (-1: none). In a battle, an unfinished sequence whose first
	/// step names a mission counts as done once the account's last mission is another.
	/// </summary>
	public int lastMissionId = -1;

	protected TutorialManager _owner;
	/// <summary>When set, a battle step starts only while no card logic or blocking game action runs.</summary>
	protected bool checkNoGameActions = true;

	private bool _isComplete;
	private int _shownMessage = -1;

	public bool isPrepared { get; private set; }

	public void Init(TutorialManager manager)
	{
		_owner = manager;
		InitBattle();
	}

	public void Process()
	{
		if (_isComplete)
		{
			return;
		}
		if (!isPrepared)
		{
			if (!NeedStartTutorial())
			{
				return;
			}
			isPrepared = true;
			OnPrepare();
		}
		if (!_isComplete)
		{
			OnProcess();
			if (!_isComplete && NeedEndTutorial())
			{
				End();
			}
		}
	}

	public bool IsComplete()
	{
		return _isComplete;
	}

	protected void End()
	{
		if (_isComplete)
		{
			return;
		}
		_isComplete = true;
		HideCurrentMessage();
		_owner.GetHighlight().gameObject.SetActive(false);
		// A step ending on a tap-to-continue message gives the input back.
		if (UICamera.fixedInputHandler == _owner.GetHintWindow().closeCollider.gameObject)
		{
			UICamera.fixedInputHandler = null;
		}
		if (isPrepared)
		{
			OnEnd();
		}
	}

	/// <summary>In the lobby a step may always start; in a battle only on our unit's turn.</summary>
	protected virtual bool NeedStartTutorial()
	{
		bool canStart = true;
		CheckBattleStart(ref canStart);
		return canStart;
	}

	protected abstract bool NeedEndTutorial();
	protected abstract void OnPrepare();
	protected abstract void OnProcess();
	protected abstract void OnEnd();

	partial void InitBattle();
	partial void CheckBattleStart(ref bool canStart);

	protected void ShowMessage(int index)
	{
		if (index < 0 || index >= messages.Count)
		{
			return;
		}
		Message message = messages[index];
		HintUI hint = _owner.GetHintWindow();
		// Enabled first: the hint's first wake hides all its arrows.
		hint.SetEnabled(true);
		hint.SetHeaderAndText(message.headerKey, message.textKey);
		if (message.target != null)
		{
			hint.SetPositionAndSize(message.target);
		}
		else
		{
			hint.window.transform.localPosition = Vector3.zero;
		}
		hint.AddOffset(message.offset);
		hint.SetArrowVisible(message.arrow, true);
		// A step that holds the input on an object now hidden (the screen it opened took its place)
		// holds it on the message's close collider instead.
		if (UICamera.fixedInputHandler != null && !UICamera.fixedInputHandler.activeInHierarchy)
		{
			UICamera.fixedInputHandler = hint.closeCollider.gameObject;
		}
		// A newly shown message closes only by its step until EnableMessageCollider is called, or
		// while the input is held on the close collider.
		hint.closeCollider.gameObject.SetActive(UICamera.fixedInputHandler == hint.closeCollider.gameObject);
		hint.StartAnimateAlpha();
		_shownMessage = index;
	}

	protected void HideMessage(int index)
	{
		if (IsMessageVisible(index))
		{
			HideCurrentMessage();
		}
	}

	protected void HideCurrentMessage()
	{
		if (_shownMessage != -1)
		{
			_owner.GetHintWindow().SetEnabled(false);
			_shownMessage = -1;
		}
	}

	/// <summary>A message closed by the player through the hint's close collider no longer counts as visible.</summary>
	protected bool IsMessageVisible(int index)
	{
		return _shownMessage == index && _owner.GetHintWindow().IsEnabled();
	}

	/// <summary>Lets a tap on the hint close the shown message; until it is closed, no other object takes input.</summary>
	protected void EnableMessageCollider(int index)
	{
		if (IsMessageVisible(index))
		{
			_owner.GetHintWindow().closeCollider.gameObject.SetActive(true);
			UICamera.fixedInputHandler = _owner.GetHintWindow().closeCollider.gameObject;
		}
	}

	protected void AddMessageOffset(int index, Vector2 offset)
	{
		messages[index].offset += offset;
		if (IsMessageVisible(index))
		{
			_owner.GetHintWindow().AddOffset(offset);
		}
	}

	/// <summary>Where the message's hint window stands, in its parent's space.</summary>
	protected Vector3 GetMessagePosition(int index)
	{
		Message message = messages[index];
		Vector3 position = message.target != null ? message.target.transform.localPosition : Vector3.zero;
		return position + new Vector3(message.offset.x, message.offset.y, 0);
	}

	protected void SetHighlightPosition(Vector3 position)
	{
		UIWidget highlight = _owner.GetHighlight();
		highlight.transform.position = position;
		highlight.gameObject.SetActive(true);
	}

	/// <summary>Moves the hint window by as much as the highlight moves to the position, so the two keep their spacing.</summary>
	protected void SetMessagePositionWithOffsetFromHighlight(Vector3 position)
	{
		HintUI hint = _owner.GetHintWindow();
		hint.window.transform.position += position - _owner.GetHighlight().transform.position;
	}

	/// <summary>The object that takes a button's clicks: a referenced button's instance, or its resize collider.</summary>
	protected GameObject GetButtonGameObject(GameObject button)
	{
		ButtonReference reference = button.GetComponent<ButtonReference>();
		if (reference == null || reference.instance == null)
		{
			return button;
		}
		GameObject target = reference.instance.gameObject;
		GameButtonUI buttonUI = target.GetComponent<GameButtonUI>();
		if (target.GetComponent<Collider>() == null && buttonUI != null && buttonUI.colliderToResize != null)
		{
			target = buttonUI.colliderToResize.gameObject;
		}
		return target;
	}
}
