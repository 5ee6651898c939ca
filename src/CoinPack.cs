/*
 * Same shape as CoinDate: id, container, old and new coin labels, and a price label.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class	CoinPack
{
	public	string	id;
	public	GameObject	container;
	public	Text	oldCoinsLabel;
	public	Text	newCoinsLabel;
	public	Text	priceLabel;
}
