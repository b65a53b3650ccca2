/*
 * Deletes each direct child of rootObject whose position lies outside the world bounds of the box
 * collider. Then it logs how many children were removed. Nothing happens when either reference is
 * unset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RoughGrassCutter : MonoBehaviour {

    [SerializeField]
    private Transform rootObject;
    [SerializeField]
    private BoxCollider boundBox;

    public void CutGrass() {

        if (rootObject == null || boundBox == null) {
            return;
        }
        Bounds bounds = boundBox.bounds;
        // Children are gathered first and destroyed afterwards, because DestroyImmediate inside
        // the loop would shift child indices and skip children.
        List<GameObject> pointsToDestroy = new List<GameObject>();

        for (int i = 0; i < rootObject.childCount; i++) {
            Transform child = rootObject.GetChild(i);
            if (!bounds.Contains(child.transform.position)) {
                pointsToDestroy.Add(child.gameObject);
            }
        }

        pointsToDestroy.ForEach(go => DestroyImmediate(go));
        Debug.Log(String.Format("Me killed {0} pts of useless grass. Me happy.", pointsToDestroy.Count));
    }

}
