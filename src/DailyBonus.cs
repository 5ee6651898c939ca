/*
 * Serializable UI entry for one daily reward: coin and ticket amounts, gift icons, and separate
 * objects for the claim, waiting and claimed states, with a label for the time left.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class	DailyBonus
{
	public	Text	dayLabel;
	public	int	coins;
	public	int	tickets;
	public	Text	giftLabel;
	public	GameObject giftTicketSmall;
	public	GameObject giftTicketBig;
	public	GameObject giftTicketMultiple;
	public	GameObject giftCoinSmall;
	public	GameObject giftCoinBig;
	public	GameObject claimButtonGO;
	public	GameObject waitGO;
	public	GameObject claimedGO;
	public	Text	waitTimeLeftLabel;
}
