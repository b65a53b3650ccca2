/*
 * Sends a named message to a target GameObject through SendMessage. Start defaults the target to
 * this component's own GameObject.
 */
using UnityEngine;

public class MessageSender : MonoBehaviour
{

    public GameObject target;

    public void Start()
    {
        if (target == null)
        {
            target = this.gameObject;
        }
    }

    public void SendMessageToObject(string methodName)
    {
        target.SendMessage(methodName);
    }
}
