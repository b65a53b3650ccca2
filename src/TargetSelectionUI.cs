/*
 * Shows one of four marker images for a unit: ally or enemy, each in a normal or selected form;
 * with no unit, the whole marker is hidden.
 */
using UnityEngine;

public class TargetSelectionUI : MonoBehaviour
{
    public GameObject imageEnemyNormal;
    public GameObject imageEnemySelected;
    public GameObject imageAllyNormal;
    public GameObject imageAllySelected;
    private Unit _target;

    /// <summary>
    /// Every image is cleared first so a previous target's side does not stay visible, and then the
    /// normal image for the new side is shown.
    /// </summary>
    public void SetTarget(Unit unit)
    {
        _target = unit;

        UIUtils.SetActive(imageAllyNormal, false);
        UIUtils.SetActive(imageAllySelected, false);
        UIUtils.SetActive(imageEnemyNormal, false);
        UIUtils.SetActive(imageEnemySelected, false);

        SetSelected(false);

        UIUtils.SetActive(gameObject, _target != null);
    }

    public void SetSelected(bool selected)
    {
        // Without a target, the image state is left as is.
        if (_target == null)
            return;

        GameObject imageNormal = imageAllyNormal;
        GameObject imageSelected = imageAllySelected;

        // The ally pair is the default, so anything not reported as an enemy uses ally images.
        if (IsEnemy())
        {
            imageNormal = imageEnemyNormal;
            imageSelected = imageEnemySelected;
        }

        UIUtils.SetActive(imageNormal, !selected);
        UIUtils.SetActive(imageSelected, selected);
    }

    private bool IsEnemy()
    {
        return _target != null && _target.IsEnemy();
    }
}
