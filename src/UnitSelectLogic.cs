/*
 * Keeps the list of valid targets, which one is selected and whether the choice was confirmed. It
 * mirrors the selection on the GameUI target icons and on the targets' cell materials. Prepare
 * resets all of this and must come first. A choice by index or by unit ends up in UnitSelected.
 * Picking the target that is already selected sets the confirmed flag instead of changing the
 * selection.
 */
using System;
using UnityEngine;

/// <summary>
/// Choosing the target of a card among the valid units: through the GameUI's target icons or by
/// tapping the unit's cell. Choosing the selected target again confirms it.
/// </summary>
public class UnitSelectLogic
{
    private Unit[] _targets = new Unit[0];
    private int _selected = -1;
    private bool _confirmed;
    private GameUI _ui;

    public void Prepare(Unit[] targets, GameUI ui)
    {
        _targets = targets;
        _ui = ui;
        _selected = -1;
        _confirmed = false;
        if (_ui != null)
        {
            _ui.SetTargets(targets, this);
        }
        Highlight();
    }

    public void UnitSelected(int index)
    {
        // An index out of range is ignored. This includes the -1 that Array.IndexOf returns in
        // SelectUnit for a unit that is not in the list.
        if (index < 0 || index >= _targets.Length)
        {
            return;
        }
        if (index == _selected)
        {
            _confirmed = true;
            return;
        }
        _selected = index;
        if (_ui != null)
        {
            _ui.TargetSelected(index);
        }
        Highlight();
    }

    public void SelectUnit(Unit unit)
    {
        UnitSelected(Array.IndexOf(_targets, unit));
    }

    public Unit GetTarget()
    {
        return _selected >= 0 ? _targets[_selected] : null;
    }

    public Unit[] GetTargets()
    {
        return _targets;
    }

    public bool IsConfirmed()
    {
        return _confirmed;
    }

    public void Clear()
    {
        foreach (Unit target in _targets)
        {
            if (target != null && target.GetCell() != null)
            {
                target.GetCell().SetMaterial(Cell.Materials.None);
            }
        }
        if (_ui != null)
        {
            _ui.SetTargets(new Unit[0], null);
        }
        _targets = new Unit[0];
        _selected = -1;
    }

    private void Highlight()
    {
        for (int i = 0; i < _targets.Length; i++)
        {
            Cell cell = _targets[i] != null ? _targets[i].GetCell() : null;
            if (cell == null)
            {
                continue;
            }
            // The selected target gets a friend or enemy material depending on IsEnemy. Every
            // other target gets the normal target material.
            bool friend = !_targets[i].IsEnemy();
            if (i == _selected)
            {
                cell.SetMaterial(friend ? Cell.Materials.TargetSelectedFriend : Cell.Materials.TargetSelected);
            }
            else
            {
                cell.SetMaterial(Cell.Materials.TargetNormal);
            }
        }
    }
}
