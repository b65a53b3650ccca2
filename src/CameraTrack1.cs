/*
 * Scripts a four-shot track of one second per shot: boxes 0 and 1 on the unit, then on the target.
 */
using UnityEngine;

public class CameraTrack1 : CameraTrack 
{
	#region Class_Methods
	public override void PlayLogic()
    {
		SetCamera(CameraBoxes.BOX_0, Units.UNIT, 1.0f);
		SetCamera(CameraBoxes.BOX_1, Units.UNIT, 1.0f);
        SetCamera(CameraBoxes.BOX_0, Units.TARGET, 1.0f);
        SetCamera(CameraBoxes.BOX_1, Units.TARGET, 1.0f);
    }
	#endregion
}
