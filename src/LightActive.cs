/*
 * Awake turns the light on only for the "citynight" level and only when GarageController.instance
 * is null.
 */
using System;
using UnityEngine;

public class LightActive : MonoBehaviour
{
    public GameObject light;
    void Awake()
    {
        if ((ApplicationController.selectedLevel.Equals("citynight"))&&(GarageController.instance==null))
            light.SetActive(true);
    }


    void Start()
    {

    }

    void Update()
    {

    }
}
