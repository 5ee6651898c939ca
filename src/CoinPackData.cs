/*
 * Coin pack record pairing old and new coin counts with a price given both as text and as a
 * double.
 */
using System;

[Serializable]
public class	CoinPackData
{
	public	string	id;
	public	string	title;
	public	string	description;
	public	string	currency;
	public	int	oldCoins;
	public	int	newCoins;
	public	string	price;
	public	double	priceDouble;
}
