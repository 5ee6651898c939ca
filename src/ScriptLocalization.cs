/*
 * Holds the interface strings as static fields that screens read directly, such as popup titles,
 * button labels and the seconds unit on the pause screen. The fields are not readonly, so they can
 * be replaced at run time, and every later read sees the new text.
 */
using UnityEngine;

public class ScriptLocalization
{
	public static string no = "NO";
	public static string yes = "YES";
	public static string error = "ERROR";
	public static string ok = "OK";
	public static string cancel = "CANCEL";
	public static string buy = "BUY";
	public static string seconds = "SEC";

	public static string warning = "WARNING";

	public static string reset = "RESET";

	public static string thankyou = "THANK YOU";
	public static string coinsadded = "The coins have been added.";
	public static string success = "SUCCESS";
	public static string cloudsaved = "Your progress has been saved.";
	public static string googleplaysigninerror = "Could not sign in to Google Play.";

	/// <summary>
	/// {0} is the name of the game to download.
	/// </summary>
	public static string downloadgame = "Download {0} and get free coins!";

	/// <summary>
	/// {0} is a composite-format slot; formatting this with 3 gives DAY 3.
	/// </summary>
	public static string day = "DAY {0}";

	public static string bonus_ticket = "{0} TICKET";
	public static string bonus_coin = "{0} COINS";

	public static string highspeed="HIGH SPEED";
	public static string wronglane="WRONG LANE";

    public static string pleaseconfirm = "PLEASE CONFIRM";

	public static string areyousuretorestart = "Are you sure you want to restart the game?";
	public static string notenoughcoinsforupgrade = "Sorry, you don't have enough coins for this upgrade. \nWould you like to get it for free?";
	public static string notenoughcoinsforitem = "Sorry, you don't have enough coins for this item.\nWould you like to get it now?";

    public static string noticketsleft = "Sorry, no ticket left.";
    public static string freeticketget = "Watch Ad to get one ticket for free";

	public static string freecarlength = "The code must be 6 characters long.";
	public static string freecaraskfriend = "This is your own code. Ask a friend for theirs.";
}
