/// <summary>
/// Guides one unit move to a fixed cell and, optionally, a fixed facing. OnPrepare locks MoveLogic
/// to fixedCell and fixedDirectionCell. OnProcess then reads MoveLogic's state each frame to step
/// through State: highlighting the target until a path is built, waiting for the move or jump to
/// start, waiting for direction selection, and highlighting the direction cell. Each highlight
/// pulses the cell material's alpha. The tutorial ends once State.None is reached, MoveLogic is
/// gone, or rotation to the direction begins.
/// </summary>
public class MoveTutorial : AbstractTutorial
{
	public Cell fixedCell;
	public Cell fixedDirectionCell;
	public UnityEngine.Material highlightMaterial;
	public UnityEngine.Material highlightSelectedMaterial;
	public UnityEngine.Material highlighDirectionMaterial;
	public float highlightSpeed = 5.0f;

	float _timer;

	enum State
	{
		None,
		HighlightTargetCell,
		WaitConfirmTarget,
		WaitMoveEnd,
		HighlightTargetDirection,
	}
	State _state;

	/// <summary>
	/// Works on copies of the assigned materials so the alpha changes in UpdateCellHighlight do not
	/// alter the material assets.
	/// </summary>
	void Awake()
	{
		if (highlightMaterial != null)
		{
			highlightMaterial = UnityEngine.Object.Instantiate(highlightMaterial) as UnityEngine.Material;
		}
		if (highlightSelectedMaterial != null)
		{
			highlightSelectedMaterial = UnityEngine.Object.Instantiate(highlightSelectedMaterial) as UnityEngine.Material;
		}
		if (highlighDirectionMaterial != null)
		{
			highlighDirectionMaterial = UnityEngine.Object.Instantiate(highlighDirectionMaterial) as UnityEngine.Material;
		}
	}

	protected override bool NeedStartTutorial()
	{
		// Without a target cell the tutorial ends itself instead of starting.
		if (fixedCell == null)
		{
			End();
			return false;
		}
		checkNoGameActions = false;
		return base.NeedStartTutorial() && GetMoveLogic() != null;
	}

	protected override void OnPrepare()
	{
		// Falls back to this object when there is no game UI.
		UICamera.fixedInputHandler = GetGameSpeedUpButton() ?? gameObject;

		if (fixedCell != null)
		{
			MoveLogic moveLogic = GetMoveLogic();
			moveLogic.SetFixedMoveCellAndDirection(fixedCell, fixedDirectionCell);
		}

		ShowMessage(0);
		_state = State.HighlightTargetCell;
	}

	protected override void OnProcess()
	{
		var moveLogic = GetMoveLogic();
		switch (_state)
		{
			case State.HighlightTargetCell:
				{
					if (moveLogic.IsPathBuilded())
					{
						_state = State.WaitConfirmTarget;
						ShowMessage(1);
					}
					UpdateCellHighlight(fixedCell, highlightMaterial, "_TintColor");
				}
				break;
			case State.WaitConfirmTarget:
				{
					if (moveLogic.GetCurrentState() == MoveLogic.State.Move ||
						moveLogic.GetCurrentState() == MoveLogic.State.Jump)
					{
						_state = State.WaitMoveEnd;
						HideMessage(1);
						// Without a direction cell there is nothing left to show, so the tutorial
						// ends here.
						if (fixedDirectionCell == null)
						{
							_state = State.None;
						}
					}
					UpdateCellHighlight(fixedCell, highlightSelectedMaterial, "_TintColor");
				}
				break;
			case State.WaitMoveEnd:
				{
					if (moveLogic.GetCurrentState() == MoveLogic.State.SelectDirection)
					{
						_state = State.HighlightTargetDirection;

						var moveDirectionLogic = moveLogic.GetDirectionSelectLogic();
						Cell[] directionCells = moveDirectionLogic.GetDirections();
						if (fixedDirectionCell != null)
						{
							// Swaps the configured cell for the offered direction cell with the
							// same grid coordinates i and j. If none matches, the result is null
							// and the highlight is skipped.
							fixedDirectionCell = System.Array.Find(directionCells, cell => { return cell.i == fixedDirectionCell.i && cell.j == fixedDirectionCell.j; });
						}
						ShowMessage(2);
					}
				}
				break;
			case State.HighlightTargetDirection:
				{
					if (moveLogic.GetCurrentState() == MoveLogic.State.RotateToDirection)
					{
						// Clearing it also makes this frame's UpdateCellHighlight call return
						// early.
						fixedDirectionCell = null;
						_state = State.None;
					}
					UpdateCellHighlight(fixedDirectionCell, highlighDirectionMaterial, "_Color");
				}
				break;
		}

	}

	protected override bool NeedEndTutorial()
	{
		if (_state == State.None)
		{
			return true;
		}

		MoveLogic moveLogic = GetMoveLogic();
		if (moveLogic == null || moveLogic.GetCurrentState() == MoveLogic.State.RotateToDirection)
		{
			return true;
		}
		return false;
	}

	protected override void OnEnd()
	{
		UICamera.fixedInputHandler = null;
	}

	void UpdateCellHighlight(Cell cell, UnityEngine.Material material, string colorProperty)
	{
		if (cell == null || material == null)
		{
			return;
		}

		var renderer = cell.GetComponent<UnityEngine.Renderer>();
		if (renderer == null)
		{
			return;
		}
		if (renderer.sharedMaterial == null || !renderer.sharedMaterial.name.Equals(material))
		{
			renderer.sharedMaterial = material;
		}

		// _timer is shared by all highlights and never reset, so the pulse carries on across
		// states.
		_timer += UnityEngine.Time.deltaTime * highlightSpeed;

		// The absolute sine keeps alpha in 0..1. With highlightSpeed 5 the timer grows by 5 per
		// second, so the pulse repeats every pi/5, about 0.63 s.
		float alpha = UnityEngine.Mathf.Sin(_timer);
		alpha = UnityEngine.Mathf.Abs(alpha);
		var tintColor = renderer.sharedMaterial.GetColor(colorProperty);
		var c = tintColor;
		c.a = alpha;

		renderer.sharedMaterial.SetColor(colorProperty, c);
	}

	UnityEngine.GameObject GetGameSpeedUpButton()
	{
		if (_gameUI == null)
		{
			return null;
		}
		return _gameUI.gameSpeedButton.transform.GetChild(0).gameObject;
	}
}
