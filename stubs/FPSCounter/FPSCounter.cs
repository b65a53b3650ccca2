// Stand-in for the frames-per-second counter script: not that script. Counts the frames of each half second.
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    public float updateInterval = 0.5f;
    public float fps { get; private set; }
    float mTime;
    int mFrames;

    void Update()
    {
        mTime += Time.unscaledDeltaTime;
        mFrames++;
        if (mTime >= updateInterval)
        {
            fps = mFrames / mTime;
            mTime = 0f;
            mFrames = 0;
        }
    }
}
