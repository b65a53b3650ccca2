/*
 * Plays one clip of the attached Animation by setting its normalized time each frame from a time
 * total kept by this component, instead of letting the clip advance on its own. PlayAnimation
 * selects and resets the clip, and Update advances it until one clip length has passed.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationPlayer : MonoBehaviour
{
    private float _accumTime;
    private AnimationState _state;

    public bool isPlaying;

    private void Update()
    {
        if (!isPlaying)
            return;

        // The time step comes from RealTime.deltaTime and not from Time.deltaTime.
        _accumTime += RealTime.deltaTime;
        _state.normalizedTime = _accumTime/_state.length;
        // Once the elapsed time reaches the clip length, the state is disabled and Update stops
        // advancing it.
        if (_accumTime >= _state.length )
        {
            _state.enabled = false;
            isPlaying = false;
        }
    }

    public void PlayAnimation( int index = 0 )
    {
        if (GetComponent<Animation>() == null || index < 0 || index >= GetComponent<Animation>().GetClipCount())
            return;

        _accumTime = 0;

        // AnimationState has no index lookup, so the states are enumerated until the requested
        // position is reached; the earlier bounds check ensures a match.
        int i=0;
        foreach (AnimationState state in GetComponent<Animation>())
        {
            if (i == index)
            {
                _state = state;
                break;
            }
            ++i;
        }

        _state.weight = 1;
        _state.blendMode = AnimationBlendMode.Blend;
        _state.wrapMode = WrapMode.Once;
        _state.normalizedTime = 0;
        _state.enabled = true;

        isPlaying = true;
    }
}
