using UnityEngine;

/// <summary>
/// Rotation for a decal projector that projects along its local -Y axis.
/// </summary>
public static class ProjectorRotationUtility
{
    /// <summary>
    /// Turns local -Y onto the projection direction; local Z follows the given up vector, or world
    /// forward when up is parallel to the direction.
    /// </summary>
    public static Quaternion ProjectorRotation(Vector3 direction, Vector3 up)
    {
        Vector3 down = direction.normalized;
        Vector3 forward = up - Vector3.Dot(up, down) * down;
        if (forward.sqrMagnitude < 1e-6f)
        {
            forward = Vector3.forward - Vector3.Dot(Vector3.forward, down) * down;
            if (forward.sqrMagnitude < 1e-6f)
            {
                forward = Vector3.right;
            }
        }
        return Quaternion.LookRotation(forward.normalized, -down);
    }
}
