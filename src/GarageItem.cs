/*
 * Base of the garage options (colours, decals, tires): its position in the car's list, its price, and
 * the item type that the purchase keys in DataController are built from.
 */
using System;

[Serializable]
public abstract class GarageItem
{
	public	int	index;
	public	int	price;

	public abstract string type { get; }
}
