/*
 * Shows the end-of-run screen. displayGameOverScreen closes the banner and requests an ad. It
 * fills the labels from GameController's final values, credits the coins to DataController, stores
 * any beaten high score and queues achievements. Update then counts the coin labels up during a
 * 1.3-second window. A new high score also starts a short scale, rotate and fade-in coroutine. The
 * instance is found by scene search on first access and is also assigned in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
/// <summary>
/// 游戏结束控制。
/// </summary>
public class GameOverController : MonoBehaviour
{
	public GameObject container;

	public GameObject[] pointGameObjects;

	public GameObject wrongLaneRowGO;

	public Text[] coinLabels;

	public Text scorePointsLabel;

	public Text distancePointsLabel;

	public Text nearpassPointsLabel;

	public Text highspeedPointsLabel;

	public Text wronglanePointsLabel;

	public Text scoreCoinsLabel;

	public Text distanceCoinsLabel;

	public Text nearpassCoinsLabel;

	public Text highspeedCoinsLabel;

	public Text wronglaneCoinsLabel;

	public Text totalCoinsLabel;

	public Text newHighScore;

	private int wronglaneCoins;

	private int totalCoins;

	private int nearpassCoins;

	private int highspeedCoins;

	private int distanceCoins;

	private float coinAnimationStartTime;

	private float coinAnimationEndTime;

	private int scoreCoins;

	private static GameOverController _instance = null;

	private static int overtimes;

	/// <summary>
	/// 获取 GameOverController 实例，该实例在第一次访问时初始化。
	/// <c>instance</c> 保证首次访问时返回一个已经初始化的 GameOverController。
	/// 这是一个全局可访问的变量，但不会在 <c>instance</c> 被首次访问之前初始化变量。
	/// </summary>
	public static GameOverController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObject.FindObjectOfType<GameOverController>();
			}
			
			return _instance;
		}
	}
	
	public static bool isOpen
	{
		get
		{
			// Reads instance, so it needs a GameOverController in the loaded scene.
			return instance.container.activeSelf;
		}
	}

	public void displayGameOverScreen()
	{
		RiseSdk.Instance.CloseBanner();
        RiseSdk.Instance.ShowAd("passlevel");
		// The wrong-lane row is shown only for lane types other than ONE_WAY.
		if (ApplicationController.laneType == LaneType.ONE_WAY)
		{
			wrongLaneRowGO.SetActive(false);
		}
		else
		{
			wrongLaneRowGO.SetActive(true);
		}

		// The GameObject must be active for Update to animate the coins and for the StartCoroutine
		// call below.
		gameObject.SetActive(true);
		prepareValues();
		// Update animates only while Time.time is strictly between these two bounds. On this frame
		// the coin labels therefore stay blank, as prepareValues left them.
		coinAnimationStartTime = Time.time;
		coinAnimationEndTime = Time.time + 1.3f;
		container.SetActive(true);
		// Distance is handed to DataController on every game over, with no comparison made here.
		DataController.instance.highscoreForMaxDistance = GameController.getFinalDistance();
		// Coins are credited at once; the label animation only displays the amount afterwards.
		DataController.instance.addCoins(totalCoins);
		SoundController.instance.playFromPool(AudioType.COIN_COUNTING);
		newHighScore.enabled = false;
		bool updateHighscore = false;
		// High scores are compared only when OnlineSettings.instance exists, and only for CLASSIC,
		// split by lane type, and TIME_ATTACK. Example: a stored two-way score of 1200 and a final
		// score of 1500.7 give a truncated 1500 > 1200, so 1500 is saved and the animation runs.
		if (OnlineSettings.instance != null)
		{
			if (ApplicationController.gameType == GameType.CLASSIC)
			{
				if (ApplicationController.laneType == LaneType.ONE_WAY)
				{
					if (DataController.instance.highscoreForOneWay < (int)GameController.getFinalScore())
					{
						DataController.instance.highscoreForOneWay = (int)GameController.getFinalScore();
						updateHighscore = true;
					}
				}
				else
				{
					if (DataController.instance.highscoreForTwoWay < (int)GameController.getFinalScore())
					{
						DataController.instance.highscoreForTwoWay = (int)GameController.getFinalScore();
						updateHighscore = true;
					}
				}
			}
			else if (ApplicationController.gameType == GameType.TIME_ATTACK)
			{
				if (DataController.instance.highscoreForTimeAttack < (int)GameController.getFinalScore())
				{
					DataController.instance.highscoreForTimeAttack = (int)GameController.getFinalScore();
					updateHighscore = true;
				}
			}
		}
		
		// Achievements are evaluated whether or not a high score was set.
		unlockAchievements();
		if (updateHighscore)
		{
			StartCoroutine(highScoreAnimation());
		}
	}

	public void hideGameOverScreen()
	{
		container.SetActive(false);
	}

	/// <summary>
	/// After 0.5 s the label grows from 4x scale to 1x, rotates from 10 degrees to 0 and fades in
	/// over 0.15 s. Frame timing means the loop rarely reaches t = 1, so the end values are set
	/// explicitly afterwards.
	/// </summary>
	private IEnumerator highScoreAnimation()
	{
		yield return new WaitForSeconds(0.5f);
		SoundController.instance.playFromPool(AudioType.UI_HIGHSCORE);
		float start = Time.time, duration = 0.15f, end = start + duration;
		Vector3 startScale = Vector3.one * 4f, endScale = Vector3.one;
		Color startColor = new Color(1f, 0.77f, 0f, 0f), endColor = new Color(1f, 0.77f, 0f, 1f);
		Quaternion startRotation = Quaternion.Euler(0f, 0f, 10f), endRotation = Quaternion.Euler(0f, 0f, 0f);
		newHighScore.enabled = true;
		while (Time.time < end)
		{
			newHighScore.rectTransform.localScale = Vector3.Lerp(startScale, endScale, (Time.time - start) / duration);
			newHighScore.rectTransform.localRotation = Quaternion.Lerp(startRotation, endRotation, (Time.time - start) / duration);
			newHighScore.color = Color.Lerp(startColor, endColor, (Time.time - start) / duration);
			yield return new WaitForEndOfFrame();
		}
		newHighScore.color = endColor;
		newHighScore.rectTransform.localScale = endScale;
		newHighScore.rectTransform.localRotation = endRotation;
	}

	private void prepareValues()
	{
		// The score is shown with thousands separators, the distance to one decimal place with a
		// KM suffix, and the high-speed and wrong-lane figures followed by the localized seconds
		// word.
		scorePointsLabel.text = GameController.getFinalScore().ToString("N0");
		distancePointsLabel.text = string.Format("{0} KM", GameController.getFinalDistance().ToString("0.0"));
		nearpassPointsLabel.text = GameController.getFinalNearPass().ToString("0");
		highspeedPointsLabel.text = string.Format("{0} {1}", GameController.getFinalHighSpeed(), ScriptLocalization.seconds);
		wronglanePointsLabel.text = string.Format("{0} {1}", GameController.getFinalWrongLane(), ScriptLocalization.seconds);
		// The coin labels are blanked here so values from a previous run do not show before Update
		// starts counting.
		scoreCoinsLabel.text = string.Empty;
		distanceCoinsLabel.text = string.Empty;
		nearpassCoinsLabel.text = string.Empty;
		highspeedCoinsLabel.text = string.Empty;
		wronglaneCoinsLabel.text = string.Empty;
		totalCoinsLabel.text = string.Empty;
		// Update reads these cached totals on every frame of the animation.
		scoreCoins = GameController.getFinalScoreCoins();
		distanceCoins = GameController.getFinalDistanceCoins();
		nearpassCoins = GameController.getFinalNearPassCoins();
		highspeedCoins = GameController.getFinalHighSpeedCoins();
		wronglaneCoins = GameController.getFinalWrongLaneCoins();
		totalCoins = GameController.getFinalTotalCoins();
	}

	private void Start()
	{
		_instance = this;
	}

	/// <summary>
	/// Nothing is queued in FREE_RIDE. Each tier is checked independently, so a higher tier also
	/// queues the lower ones. Distance is multiplied by 1000: a final distance of 16.2 gives 16200,
	/// which queues 04 and 05 but not 06. unlockPendingAchievements then processes everything
	/// queued.
	/// </summary>
	private void unlockAchievements()
	{
		if (ApplicationController.gameType != GameType.FREE_RIDE)
		{
			if (CarController.instance.maxGasDuration > 20f)
			{
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_01");
			}
			if (CarController.instance.maxGasDuration > 50f)
			{
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_02");
			}
			if (CarController.instance.maxGasDuration > 90f)
			{
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_03");
			}
			if (GameController.getFinalDistance() * 1000f >= 5000f)
			{
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_04");
			}
			if (GameController.getFinalDistance() * 1000f >= 15000f)
			{
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_05");
			}
			if (GameController.getFinalDistance() * 1000f >= 20000f)
			{
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_06");
			}
			if (GameController.getFinalScore() >= 10000f)
			{
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_07");
			}
			if (GameController.getFinalScore() >= 50000f)
			{
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_08");
			}
			if (GameController.getFinalScore() >= 100000f)
			{
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_09");
			}
			if (GameController.maxScoreMultiplier >= 10)
			{
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_10");
			}
			if (GameController.maxScoreMultiplier >= 30)
			{
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_11");
			}
			if (GameController.maxScoreMultiplier >= 50)
			{
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_12");
			}
			// Time-attack duration tiers apply only in TIME_ATTACK mode.
			if (ApplicationController.gameType == GameType.TIME_ATTACK)
			{
				if (GameController.timeAttackTotalDuration >= 120f)
				{
					Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_13");
				}
				if (GameController.timeAttackTotalDuration >= 300f)
				{
					Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_14");
				}
				if (GameController.timeAttackTotalDuration >= 600f)
				{
					Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_15");
				}
			}
			if (GameController.getFinalNearPass() >= 30)
			{
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_16");
			}
			if (GameController.getFinalNearPass() >= 80)
			{
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_17");
			}
			if (GameController.getFinalNearPass() >= 150)
			{
				Achievements.prepareAchievementForUnlock("ACHIEVEMENT_ID_18");
			}
			Achievements.unlockPendingAchievements();
		}
	}

	private void Update()
	{
		// Each label runs on its own delay and duration: score from 0 to 0.4 s; distance,
		// near-pass, high-speed and wrong-lane starting at 0.1, 0.3, 0.5 and 0.7 s for 0.5 s each;
		// total over 1.1 s. Mathf.Lerp clamps t, so a label shows +0 before its delay and its full
		// value once finished. Example: at 0.45 s the near-pass t is 0.3, showing 30% of
		// nearpassCoins.
		if (coinAnimationStartTime < Time.time && coinAnimationEndTime > Time.time)
		{
			scoreCoinsLabel.text = "+" + Mathf.Lerp(0f, scoreCoins, (Time.time - (coinAnimationStartTime)) / 0.4f).ToString("0");
			distanceCoinsLabel.text = "+" + Mathf.Lerp(0f, distanceCoins, (Time.time - (coinAnimationStartTime + 0.1f)) / 0.5f).ToString("0");
			nearpassCoinsLabel.text = "+" + Mathf.Lerp(0f, nearpassCoins, (Time.time - (coinAnimationStartTime + 0.3f)) / 0.5f).ToString("0");
			highspeedCoinsLabel.text = "+" + Mathf.Lerp(0f, highspeedCoins, (Time.time - (coinAnimationStartTime + 0.5f)) / 0.5f).ToString("0");
			wronglaneCoinsLabel.text = "+" + Mathf.Lerp(0f, wronglaneCoins, (Time.time - (coinAnimationStartTime + 0.7f)) / 0.5f).ToString("0");
			totalCoinsLabel.text = "+" + Mathf.Lerp(0f, totalCoins, (Time.time - (coinAnimationStartTime)) / 1.1f).ToString("0");
		}
	}
}
