/*
 * Logs a fixed message whenever this component or its GameObject is disabled.
 */
using UnityEngine;

public class OnHideDebugLogger : MonoBehaviour
{
    void OnDisable()
    {
        Debug.Log("Me disabled! Me so sad.");
    }
}
