using UnityEngine;

/// <summary>Turns an object (a card) between its rest rotation and a fixed turn; a click flips it when allowed.</summary>
public class UIFixedRotate : MonoBehaviour
{
    public Transform objectToRotate;
    public Vector3 turn = new Vector3(0f, 180f, 0f);
    public bool rotateOnClick = true;

    private bool _turned;

    public void SetRotateOnClick(bool value)
    {
        rotateOnClick = value;
    }

    /// <summary>Back at rest whenever enabled.</summary>
    public void OnEnable()
    {
        Apply(false);
    }

    private void OnClick()
    {
        if (rotateOnClick && enabled)
        {
            Apply(!_turned);
        }
    }

    private void Apply(bool turned)
    {
        _turned = turned;
        if (objectToRotate != null)
        {
            objectToRotate.localRotation = turned ? Quaternion.Euler(turn) : Quaternion.identity;
        }
    }
}
