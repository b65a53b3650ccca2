/*
 * A clickable small card slot: clicks go to GameUI only while it is enabled, and show, hide, and
 * move transitions go through its TweenPosition, with completion read from its SpringPosition.
 */
using UnityEngine;

public class SmallCardContainer : MonoBehaviour
{
    public Transform cardHolder;
    public GameUI gameUI;
    public CardUI card;
    private SpringPosition _animation;
    private TweenPosition _tweenPosition;
    /// <summary>
    /// When false, clicks are ignored and SetEnabled also turns off the collider.
    /// </summary>
    private bool _isEnabled = true;

    void Awake()
    {
        _animation = GetComponent<SpringPosition>();
        _tweenPosition = GetComponent<TweenPosition>();
    }

    void Update()
    {

    }

    void OnClick()
    {
        if (_isEnabled && gameUI != null)
        {
            gameUI.OnCardClick(this);
        }
    }

    public void OnCancelClick()
    {
        gameUI.OnCancelLogicClick();
    }

    public void SetEnabled(bool isEnabled)
    {
        _isEnabled = isEnabled;
        // Disabling the collider stops the slot from receiving clicks at all, not just from
        // forwarding them.
        if (GetComponent<Collider>() != null)
        {
            GetComponent<Collider>().enabled = _isEnabled;
        }
    }

    public void SetVisible(bool val)
    {
        // Only an actual change of active state clears the card image first.
        if (gameObject.activeSelf != val)
        {
            if (card)
            {
                card.HideCardImage();
            }
            gameObject.SetActive(val);
        }
    }
    public void Hide()
    {
        // Points the tween from the current x at y 0 toward y 100 before playing and deactivating.
        SetTweenPositionX();
        
        UIUtils.PlayTweens(gameObject, true);
        gameObject.SetActive(false);
    }

    private void SetTweenPositionX(bool directionUp = true)
    {
        TweenPosition tp = GetTweenPosition();
        if (tp != null)
        {
            Vector3 from = tp.from;
            from.x = transform.localPosition.x;
            from.y = 0;
            tp.from = from;
            Vector3 to = tp.to;
            to.x = transform.localPosition.x;
            // Upward moves end at 100, and the other direction ends at -50.
            to.y = directionUp ? 100 : -50;
            tp.to = to;
        }
    }

    private TweenPosition GetTweenPosition()
    {
        // Fetched lazily in case Awake has not run yet, since Unity skips Awake on objects that
        // were never active.
        if (_tweenPosition == null) _tweenPosition = GetComponent<TweenPosition>();
        return _tweenPosition;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        UIUtils.PlayTweens(gameObject, false);
    }

    public void ResetAnim()
    {
        UIUtils.ResetTweens(gameObject);
    }

    /// <summary>
    /// The slot jumps to the destination at once. `from` is only compared, and when the position
    /// changed, the tween runs from y 0 toward -50 as the slot is shown.
    /// </summary>
    public void StartMoveAnimation(Vector3 from, Vector3 to)
    {
        ResetAnim(); 
        transform.localPosition = to;
        if (from != to)
        {
            SetTweenPositionX(false);
            Show();
        }
    }

    /// <summary>
    /// Restarts the tween from its beginning, so repeated calls replay from `from` rather than
    /// continuing.
    /// </summary>
    public void DrawApart(Vector3 from, Vector3 to)
    {
        TweenPosition tp = GetTweenPosition();
        if (tp != null)
        {
            tp.from = from;
            tp.to = to;
            tp.ResetToBeginning();
            tp.PlayForward();
        }
    }
    
    /// <summary>
    /// Counts as finished when there is no spring or the spring has disabled itself.
    /// </summary>
    public bool IsAnimationEnd()
    {
        return _animation == null || !_animation.enabled;
    }

    void OnAnimationEnd()
    {
        if (_animation != null)
        {
            _animation.onFinished = null;
            // Turns the object off and back on after clearing the callback, so it ends active.
            UIUtils.SetActive(gameObject, false, true);
            UIUtils.SetActive(gameObject, true, true);
        }
    }
}
