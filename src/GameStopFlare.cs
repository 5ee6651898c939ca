/*
 * Groups two Transform references, marked serializable so Unity can save them.
 */
using UnityEngine;

[System.Serializable]
public class GameStopFlare
{
	public Transform container;
	
	public Transform flare;
}
