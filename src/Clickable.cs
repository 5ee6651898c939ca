/*
 * A UnityEngine.UI Graphic subclass that overrides nothing and adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class Clickable : Graphic
{
}
