/*
 * Garage tire item; type always returns "tire", and each tire carries a folder string.
 */
using System;
using UnityEngine;

[Serializable]
public class	CarTire : GarageItem
{
	public	string	folder;

	public override string type
	{
		get
		{
			return	"tire";
		}
	}
}
