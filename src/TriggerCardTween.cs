using UnityEngine;

/// <summary>
/// Flies a used card from startPosition to its place in the used-cards row, growing from
/// startScale to the row's card scale.
/// </summary>
public class TriggerCardTween : MonoBehaviour
{
    public Vector3 startPosition;
    public float startScale = 1.5f;
    public float duration = 0.4f;

    private Vector3 _endPosition;
    private Vector3 _endScale;
    private float _timer;
    private bool _isEnd = true;

    public void Begin(Vector3 position, Vector3 scale)
    {
        _endPosition = position;
        _endScale = scale;
        _timer = 0f;
        _isEnd = false;
        Apply(0f);
    }

    public bool IsEnd()
    {
        return _isEnd;
    }

    private void Update()
    {
        if (_isEnd)
        {
            return;
        }
        _timer += Time.deltaTime;
        float t = duration > 0f ? Mathf.Clamp01(_timer / duration) : 1f;
        Apply(t);
        _isEnd = t >= 1f;
    }

    private void Apply(float t)
    {
        transform.localPosition = Vector3.Lerp(startPosition, _endPosition, t);
        transform.localScale = Vector3.Lerp(_endScale * startScale, _endScale, t);
    }
}
