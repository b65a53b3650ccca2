/*
 * Keeps a label at its target plus an offset, lifts it each frame and destroys its object after
 * lifeTime. Prepare sets the text and places it at once.
 */
using UnityEngine;

/// <summary>
/// A damage number that rises from a point above its target and disappears after lifeTime.
/// </summary>
public class FloatingText : MonoBehaviour
{
    public UILabel label;
    public float riseSpeed = 1f;
    public float lifeTime = 1.5f;

    private Transform _target;
    private Vector3 _offset;
    private float _timer;

    public void Prepare(string text, Transform target, Vector3 offset)
    {
        if (label == null)
        {
            label = GetComponentInChildren<UILabel>();
        }
        if (label != null)
        {
            label.text = text;
        }
        _target = target;
        _offset = offset;
        _timer = 0f;
        UpdatePosition();
    }

    private void Update()
    {
        _timer += Time.deltaTime;
        if (_timer >= lifeTime)
        {
            Destroy(gameObject);
            return;
        }
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        Vector3 basePosition = _target != null ? _target.position : Vector3.zero;
        // The height grows linearly with time: with riseSpeed 1 and lifeTime 1.5, the text climbs
        // 1.5 units. A missing target places it relative to the world origin.
        transform.position = basePosition + _offset + Vector3.up * (riseSpeed * _timer);
    }
}
