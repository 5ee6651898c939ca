using UnityEngine;

/// <summary>
/// Example of detectors usage
/// </summary>
public class DetectorsUsageExample : MonoBehaviour
{
    /// <summary>
    /// If injection detected it is true
    /// </summary>
    [HideInInspector]
    public bool injectionDetected;

    /// <summary>
    /// If speed hack detected it is true
    /// </summary>
    [HideInInspector]
    public bool speedHackDetected;

    // It is example how to check if injection detected
    void OnInjectionDetected()
    {
        injectionDetected = true;
        Debug.LogWarning("Injection detected!");
    }

    // It is example how to check if speed hack detected
    void OnSpeedHackDetected()
    {
        speedHackDetected = true;
        Debug.LogWarning("Speed hack detected!");
    }

    // Use this for initialization
    void Start ()
    {
	
	}
}
