/*
 * Garage decal item; type always returns "decal", and each decal carries a folder string.
 */
using System;
using UnityEngine;

[Serializable]
public class	CarDecal : GarageItem
{
	public	string	folder;

	public override string type
	{
		get
		{
			return	"decal";
		}
	}
}
