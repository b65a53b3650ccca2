// Stand-in for the spline-controller kit (Spline, SplineInterpolator): not that kit. A spline is the line through
// its child transforms; the interpolator moves its own transform along it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Spline : MonoBehaviour
{
    /// <summary>Seconds to run the whole spline.</summary>
    public float duration = 2f;

    /// <summary>Hands the interpolator the spline's points (its children, in order) and the transform to move.</summary>
    public void PrepareInterpolator(SplineInterpolator interpolator, Transform target)
    {
        var points = new List<Transform>();
        foreach (Transform child in transform) points.Add(child);
        interpolator.Reset(points, duration, target);
    }
}

public class SplineInterpolator : MonoBehaviour
{
    readonly List<Vector3> mPositions = new List<Vector3>();
    readonly List<Quaternion> mRotations = new List<Quaternion>();
    float mDuration, mTime;
    Transform mTarget;
    Action mOnEnd;
    bool mRotate, mRunning;
    bool mLoop;

    internal void Reset(List<Transform> points, float duration, Transform target)
    {
        mPositions.Clear(); mRotations.Clear();
        foreach (Transform p in points) { mPositions.Add(p.position); mRotations.Add(p.rotation); }
        mDuration = duration; mTarget = target; mRunning = false;
    }

    /// <summary>mode is the game's eWrapMode (declared in its own files): ONCE (0) or LOOP (1).</summary>
    public void StartInterpolation(Action onEnd, bool rotations, Enum mode)
    {
        mOnEnd = onEnd; mRotate = rotations; mLoop = Convert.ToInt32(mode) == 1; mTime = 0f;
        mRunning = mPositions.Count > 0;
        Sample(0f);
    }

    void Update()
    {
        if (!mRunning) return;
        mTime += Time.deltaTime;
        if (mTime >= mDuration)
        {
            if (mLoop) mTime %= Math.Max(mDuration, 1e-3f);
            else { Sample(1f); mRunning = false; mOnEnd?.Invoke(); return; }
        }
        Sample(mDuration > 0f ? mTime / mDuration : 1f);
    }

    void Sample(float t)
    {
        Transform target = mTarget != null ? mTarget : transform;
        if (mPositions.Count == 0) return;
        float f = t * (mPositions.Count - 1);
        int i = Mathf.Clamp((int)f, 0, Math.Max(0, mPositions.Count - 2));
        int j = Math.Min(i + 1, mPositions.Count - 1);
        float k = f - i;
        target.position = Vector3.Lerp(mPositions[i], mPositions[j], k);
        if (mRotate) target.rotation = Quaternion.Slerp(mRotations[i], mRotations[j], k);
    }
}
