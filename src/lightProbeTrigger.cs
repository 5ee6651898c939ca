/*
 * Sends cars into and out of a dark zone through this trigger, picking the car type by the
 * collider's layer. An AI car goes dark when its front collider enters and goes light when its
 * back collider leaves. The player car uses one collider for both. Layer numbers are looked up
 * once in Start.
 */
using UnityEngine;

public class lightProbeTrigger : MonoBehaviour
{

    int layerOfAIBACK;
    int layerOfAIFRONT;
    int layerOfPLAYER;

    void OnTriggerEnter(Collider other)
    {
        Debug.Log(other.name);
        // AI colliders are child objects, so the controller is found on the parent; the player's
        // controller sits on the collider's own object.
        if (other.gameObject.layer == layerOfAIFRONT) { other.transform.parent.gameObject.GetComponent<AIController>().enterDarkZone(); }
        if (other.gameObject.layer == layerOfPLAYER) { other.gameObject.GetComponent<CarController>().enterDarkZone(); }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == layerOfAIBACK) { other.transform.parent.gameObject.GetComponent<AIController>().enterLightZone(); }

        if (other.gameObject.layer == layerOfPLAYER) { other.gameObject.GetComponent<CarController>().enterLightZone(); }

    }

    // Use this for initialization
    void Start()
    {
        layerOfAIFRONT = LayerMask.NameToLayer("AI_FRONT");
        layerOfAIBACK = LayerMask.NameToLayer("AI_BACK");
        layerOfPLAYER = LayerMask.NameToLayer("PLAYER");

    }
}
