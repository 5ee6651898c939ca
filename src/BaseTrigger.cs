/*
 * Tags a scene object with a trigger type that other code reads.
 */
using UnityEngine;

public class BaseTrigger : MonoBehaviour {
	public TriggerType triggerType;	
}
