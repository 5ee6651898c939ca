/*
 * Compile-time constants shared across the game: string IDs for leaderboards, achievements and
 * events on the games service, tier thresholds for those achievements, analytics dimension
 * indices, and social and store settings. All values are const, so callers take them at compile
 * time, and no instance of this MonoBehaviour is needed to read them.
 */
using UnityEngine;

public class	Constants : MonoBehaviour
{
	/// <summary>
	/// Opaque leaderboard IDs; each must match the ID registered with the games service character
	/// for character.
	/// </summary>
	public	const	string	leaderboardMaxDistance = "CgkIicamhfwTEAIQGQ";
	public	const	string	leaderboardOneWay = "CgkIicamhfwTEAIQFg";
	public	const	string	leaderboardTimeAttack = "CgkIicamhfwTEAIQGA";
	public	const	string	leaderboardTwoWay = "CgkIicamhfwTEAIQFw";

	/// <summary>
	/// Achievement IDs, three tiers per achievement, paired by name with the thresholds further
	/// down.
	/// </summary>
	public	const	string	achievementAroundTheWorldBronze    = "CgkIicamhfwTEAIQAg";
	public	const	string	achievementAroundTheWorldGold      = "CgkIicamhfwTEAIQEA";
	public	const	string	achievementAroundTheWorldSilver    = "CgkIicamhfwTEAIQCQ";
	public	const	string	achievementCoffeeBreakBronze       = "CgkIicamhfwTEAIQBQ";
	public	const	string	achievementCoffeeBreakGold         = "CgkIicamhfwTEAIQEw";
	public	const	string	achievementCoffeeBreakSilver       = "CgkIicamhfwTEAIQDA";
	public	const	string	achievementNoBrakeBronze           = "CgkIicamhfwTEAIQAQ";
	public	const	string	achievementNoBrakeGold             = "CgkIicamhfwTEAIQDw";
	public	const	string	achievementNoBrakeSilver           = "CgkIicamhfwTEAIQCA";
	public	const	string	achievementOnFireBronze            = "CgkIicamhfwTEAIQBA";
	public	const	string	achievementOnFireGold              = "CgkIicamhfwTEAIQEg";
	public	const	string	achievementOnFireSilver            = "CgkIicamhfwTEAIQCw";
	public	const	string	achievementRichieRichBronze        = "CgkIicamhfwTEAIQBw";
	public	const	string	achievementRichieRichGold          = "CgkIicamhfwTEAIQFQ";
	public	const	string	achievementRichieRichSilver        = "CgkIicamhfwTEAIQDg";
	public	const	string	achievementTheChampionBronze       = "CgkIicamhfwTEAIQAw";
	public	const	string	achievementTheChampionGold         = "CgkIicamhfwTEAIQEQ";
	public	const	string	achievementTheChampionSilver       = "CgkIicamhfwTEAIQCg";
	public	const	string	achievementUndeathBronze           = "CgkIicamhfwTEAIQBg";
	public	const	string	achievementUndeathGold             = "CgkIicamhfwTEAIQFA";
	public	const	string	achievementUndeathSilver           = "CgkIicamhfwTEAIQDQ";

	/// <summary>
	/// Event IDs for counting purchases and driving statistics.
	/// </summary>
	public	const	string	eventPurchasedCar     = "CgkIicamhfwTEAIQIw";
	public	const	string	eventPurchasedColor   = "CgkIicamhfwTEAIQJA";
	public	const	string	eventPurchasedRim     = "CgkIicamhfwTEAIQIg";
	public	const	string	eventPurchasedVinyl   = "CgkIicamhfwTEAIQJQ";
	public	const	string	eventCoinsCollected   = "CgkIicamhfwTEAIQGw";
	public	const	string	eventDrivedKilometers = "CgkIicamhfwTEAIQIA";
	public	const	string	eventDrivedHighSpeed  = "CgkIicamhfwTEAIQIQ";
	public	const	string	eventMadeNearMisses   = "CgkIicamhfwTEAIQHA";

	/// <summary>
	/// Each achievement's thresholds rise from bronze to silver to gold, in the units noted beside
	/// them.
	/// </summary>
	public	const	float	achievementNoBrakeBronzeDuration =	20f;	//	20 seconds
	public	const	float	achievementNoBrakeSilverDuration =	50f;	//	50 seconds
	public	const	float	achievementNoBrakeGoldDuration =	90f;	//	90 seconds
	public	const	int		achievementOnFireBronzeCount =	10;	//	10 nitros
	public	const	int		achievementOnFireSilverCount =	30;	//	30 nitros
	public	const	int		achievementOnFireGoldCount =	50;	//	50 nitros
	public	const	float	achievementCoffeeBreakBronzeDuration =	120f;	//	120 seconds => 2 minutes
	public	const	float	achievementCoffeeBreakSilverDuration =	300f;	//	300 seconds => 5 minutes
	public	const	float	achievementCoffeeBreakGoldDuration =	600f;	//	600 seconds => 10 minutes
	public	const	int		achievementUndeathBronzeCount =	30;	//	30 times
	public	const	int		achievementUndeathSilverCount =	80;	//	80 times
	public	const	int		achievementUndeathGoldCount =	150; //	150 times
	public	const	int		achievementRichieRichBronzeCount =	3;	//	3 cars
	public	const	int		achievementRichieRichSilverCount =	5;	//	5 cars
	public	const	int		achievementRichieRichGoldCount =	8;	//	8 cars
	public	const	int		achievementTheChampionBronzeScore =	10000;
	public	const	int		achievementTheChampionSilverScore =	50000;
	public	const	int		achievementTheChampionGoldScore =	100000;
	public	const	int		achievementAroundTheWorldBronzeMetres =	5000;	//	5 km
	public	const	int		achievementAroundTheWorldSilverMetres =	15000; // 15 km
	public	const	int		achievementAroundTheWorldGoldMetres =	20000; // 20 km

	/// <summary>
	/// Custom dimension slots for analytics, numbered from 1; the two must stay different so
	/// control and camera values are not recorded in the same slot.
	/// </summary>
	public	const	int		analyticsDimensionControl =	1;
	public	const	int		analyticsDimensionCamera =	2;

	public	const	string	facebookPageID = "YOUR_FACEBOOK_PAGE_ID";
	public	const	string	facebookAPPID = "YOUR_FACEBOOK_APP_ID";

	public	const	string	googlePlusURL = "https://market.android.com/details?id=mobi.garnodor.racingfever";
	public	const	string	facebookPage = "racingfevergame";

	public	const	string	androidPublicKey = "YOUR_ANDROID_PUBLIC_KEY";

	public	const	string	GPGSClientID = "YOUR_GPGS_CLIENT_ID";
}
