/*
 * At start, tightens a projector's clip planes around the first surface its forward ray hits, so
 * it paints only that depth; with no hit within the original far plane the planes stay unchanged.
 */
using UnityEngine;

public class ProjectorClipper : MonoBehaviour {
    [SerializeField]
    private Projector projector;
    private float _origNearClipPlane;
    private float _origFarClipPlane;
    [SerializeField]
    private float distanceTolerance = 0.5f;

    void Start () {
        if(projector == null)
        {
            projector = transform.GetComponentInChildren<Projector>();
        }
        _origNearClipPlane = projector.nearClipPlane;
        _origFarClipPlane = projector.farClipPlane;
        Late();
    }

    private void Update()
    {
    }

    private void Late()
    {
        RaycastHit tempHit; tempHit = new RaycastHit();
        if (Physics.Raycast(projector.transform.position, projector.transform.forward.normalized, out tempHit, _origFarClipPlane))
        {
            // For a hit at 3 with near plane 0.1 and tolerance 0.5, the planes become 2.6 and 3.6;
            // the near plane never drops below zero.
            var furthestPoint = tempHit.distance + _origNearClipPlane;
            projector.nearClipPlane = Mathf.Max(furthestPoint - distanceTolerance, 0f);
            projector.farClipPlane = furthestPoint + distanceTolerance;
        }
    }
}
