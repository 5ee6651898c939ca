/*
 * Serializable UI binding of an id to a container and three text labels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class	CoinDate
{
	public	string	id;
	public	GameObject	container;
	public	Text	oldCoinsLabel;
	public	Text	newCoinsLabel;
	public	Text	priceLabel;
}
