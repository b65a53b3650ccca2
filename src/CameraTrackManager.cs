/*
 * Owns the camera anchor boxes, their root and the track instances, and answers the calls a
 * CameraTrack makes while it plays. Play hands a track this manager, the camera and the units
 * stored by Prepare, so Prepare must come first for any target other than NONE to find its unit.
 * During playback the track calls SetBoxesRootTarget, StartBoxAnimation and GetBox, and callers
 * poll IsPlay until the track reports its end.
 */
using UnityEngine;

public class CameraTrackManager : MonoBehaviour
{
    public GameObject[] boxes;
    public Transform boxesRoot;

    // Must be set up manually, here tracks with its play logic
    public CameraTrack[] tracks;

    private Unit[] _units;

	#region Unity_methods
	void Awake()
	{
        if (tracks != null)
        {
			for (int i = 0; i < tracks.Length; ++i)
			{
				// Each prefab entry is replaced by a scene clone, so later Play calls drive the
				// clones and not the prefab assets.
				tracks[i] = (CameraTrack)Instantiate(tracks[i]);
			}
        }
	}
    #endregion

    public void Prepare(Unit[] units)
    {
        _units = units;
    }

    public bool Play(Camera camera, int trackId)
	{
        if (boxesRoot == null || boxes == null || tracks == null)
        {
            Debug.LogError("Can't play track, missing objects");
            return (false);
        }

        if (trackId < 0 || trackId >= tracks.Length)
        {
            return (false);
        }

        tracks[trackId].Prepare(this, camera, _units);
        tracks[trackId].Play();
        return (true);
	}

    public bool IsPlay(int trackId)
    {
        if (trackId < 0 || trackId >= tracks.Length)
        {
            // Неправильный трек - считаем, что песня закончилась
            return (false);
        }

        return (!tracks[trackId].IsEnd());
    }

    /// <summary>
    /// unitIndex arrives as the Units value minus one, so UNIT maps to 0, TARGET to 1 and TARGET2
    /// to 3.
    /// </summary>
    public void SetBoxesRootTarget(int unitIndex)
    {
        if (_units == null ||
            unitIndex < 0 ||
            unitIndex >= _units.Length)
        {
            Debug.LogError("Unit index out of bound " + unitIndex);
            return;
        }

        boxesRoot.transform.position = _units[unitIndex].GetTransform().position;
        boxesRoot.transform.rotation = _units[unitIndex].GetTransform().rotation;
    }

    public void StartBoxAnimation(int boxIndex)
    {
        if (boxes == null ||
            boxIndex < 0 ||
            boxIndex >= boxes.Length)
        {
            Debug.LogError("Box index out of bound " + boxIndex);
            return;
        }

        GameObject box = boxes[boxIndex];
        // Plays the default clip of the legacy Animation component; a box without one only logs an
        // error, and the track still uses its pose.
        if (box.GetComponent<Animation>() != null)
        {
            box.GetComponent<Animation>().Play();
        }
        else
        {
            Debug.LogError("Box animation is empty " + box.name);
        }
    }

    public GameObject GetBox(int boxIndex)
    {
        if (boxes == null ||
            boxIndex < 0 ||
            boxIndex >= boxes.Length)
        {
            Debug.LogError("Box index out of bound " + boxIndex);
            return null;
        }

        return boxes[boxIndex];
    }
}
