/*
 * Keeps the game's saved player data in Unity PlayerPrefs and exposes it as properties and methods
 * on one MonoBehaviour, which other code reaches through the static instance property. Many int
 * and float values are cached in fields that start at a negative sentinel and are loaded from
 * PlayerPrefs on first read. Their setters write the cache and PlayerPrefs together, and several
 * also raise static change events so listeners can react. Per-car, per-level and asset bundle
 * state is stored under keys built by appending a model name or level ID to a fixed prefix.
 * clearAll wipes PlayerPrefs but carries a few values across the wipe.
 */
using System.Linq;
using UnityEngine;

public class DataController : MonoBehaviour
{
    #region public enums

    /// <summary>
    /// Each delegate type is paired with a static event below. The volume, quality and sensitivity
    /// delegates pass the new value, while the others pass nothing, so their listeners must read
    /// the property again.
    /// </summary>
    public delegate void accelerationChangedDelegate ();

    public delegate void cameraChangedDelegate ();

    public delegate void coinChangedDelegate ();

    public delegate void controlChangedDelegate ();

    public delegate void musicVolumeChangedDelegate (float newVolume);

    public delegate void qualityChangedDelegate (int newQuality);

    public delegate void sensitivityChangedDelegate (float newSensitivity);

    public delegate void sfxVolumeChangedDelegate (float newVolume);

    public delegate void ticketsChangedDelegate ();

    public const string KEY_TIME="RewardCooldownTime";

    /// <summary>
    /// These prefixes are joined directly to a level ID or car name with no separator, so "LEVELAB"
    /// plus "city" becomes the key "LEVELABcity".
    /// </summary>
    const string levelab = "LEVELAB";
    const string levelabVersion = "LEVELABVERSION";
    const string CarabIsDownloaded="CARABISDOWNLOADED";


    #endregion

    private bool _ispayed = false;
    int _videotimes1 = -1;
    int _videotimes2 = -1;
    int _videotimes3 = -1;
    int _pick = -1;

    string lempstr = System.DateTime.Now.ToString();

    #region static variables

    /// <summary>
    /// Filled lazily by the instance property; nothing in this class assigns it in Awake.
    /// </summary>
    static DataController _instance;

    #endregion

    #region private global variables

    System.Nullable<bool> _shouldDisplayInterstitials;

    /// <summary>
    /// Should the basic control tutorial be displayed.
    /// </summary>
    System.Nullable<bool> _shouldDisplayTutorialForControls;

    /// <summary>
    /// Should the high speed tutorial be displayed.
    /// </summary>
    System.Nullable<bool> _shouldDisplayTutorialForHighSpeed;

    /// <summary>
    /// Should the slow motion tutorial be displayed.
    /// </summary>
    System.Nullable<bool> _shouldDisplayTutorialForSlowMotion;

    #endregion

    #region public variables

    public int[] times=new int[10];
    public int free_time=0;
    /// <summary>
    /// Number of tickets AddPayTickets adds per call; with the default of 0 that call leaves the
    /// count unchanged.
    /// </summary>
    public int tickets_pay_add=0;

    #endregion

    #region events

    /// <summary>
    /// The events are static, so subscribers do not need a reference to the instance. Every raiser
    /// checks for null first, because an event with no subscribers is null.
    /// </summary>
    public static event accelerationChangedDelegate accelerationChanged;

    public static event cameraChangedDelegate cameraChanged;

    public static event coinChangedDelegate coinsChanged;

    public static event controlChangedDelegate controlChanged;

    public static event musicVolumeChangedDelegate musicVolumeChanged;

    public static event qualityChangedDelegate qualityChanged;

    public static event sensitivityChangedDelegate sensitivityChanged;

    public static event sfxVolumeChangedDelegate sfxVolumeChanged;

    public static event ticketsChangedDelegate ticketsChanged;

    #endregion

    #region private constant variables

    /// <summary>
    /// Initial amount of coins.
    /// </summary>
    int init_coin=1000;

    #endregion

    #region private variables

    /// <summary>
    /// Cached coins value for PlayerPrefs.
    /// </summary>
    int _coins = -1;    
    
    /// <summary>
    /// -1 means "not loaded yet". Any negative value makes the getter read PlayerPrefs again.
    /// </summary>
    int _installTimeStamp = -1;

    int _lastInterstitialDisplayTime = -1;

    int _launchCount = -1;

    /// <summary>
    /// Cached music volume value for PlayerPrefs.
    /// </summary>
    float _musicVolume = -1.0f;

    /// <summary>
    /// Number of push #1.
    /// </summary>
    int _pushID1 = -1;

    /// <summary>
    /// Number of push #2.
    /// </summary>
    int _pushID2 = -1;

    /// <summary>
    /// Number of push #3.
    /// </summary>
    int _pushID3 = -1;

    /// <summary>
    /// Number of push #4.
    /// </summary>
    int _pushID4 = -1;

    /// <summary>
    /// Number of push #5.
    /// </summary>
    int _pushID5 = -1;

    /// <summary>
    /// Quality of the graphics. 0 - low quality, 1 - medium quality, 2 - high quality.
    /// </summary>
    int _qualityLevel = -1;

    /// <summary>
    /// Cached sensitivity value for PlayerPrefs.
    /// </summary>
    float _sensitivity = -1.0f;

    /// <summary>
    /// Cached sound effects volume value for PlayerPrefs.
    /// </summary>
    float _sfxVolume = -1.0f;

    int _tickets = -1;    

    #endregion

    #region properties

    /// <summary>
    /// Neither this property nor cameraMode or controlMode is cached: every read goes to
    /// PlayerPrefs. Every assignment fires the change event, even when the value is the same.
    /// </summary>
    public AccelerationMode accelerationMode
    {
        get
        {
            return (AccelerationMode)PlayerPrefs.GetInt("accelerationMode", (int)AccelerationMode.AUTO);
        }
        set
        {
            PlayerPrefs.SetInt("accelerationMode", (int)value);
            
            if (DataController.accelerationChanged != null)
            {
                DataController.accelerationChanged.Invoke();
            }
        }
    }

    public CameraMode cameraMode
    {
        get
        {
            return (CameraMode)PlayerPrefs.GetInt("cameraMode", (int)CameraMode.BACK);
        }
        set
        {
            PlayerPrefs.SetInt("cameraMode", (int)value);
            
            if (DataController.cameraChanged != null)
            {
                DataController.cameraChanged.Invoke();
            }
        }
    }

    public int codes
    {
        get
        {
            // Without an explicit default, PlayerPrefs.GetInt returns 0 for a missing key.
            return PlayerPrefs.GetInt("codeCount");
        }
        set
        {
            PlayerPrefs.SetInt("codeCount", value);
        }
    }

    public System.DateTime paytime
    {
        get
        {
            // The "_" default marks a missing key. On first read the current local time is stored
            // as text, so later reads return that moment rather than a fresh "now".
            string temp = PlayerPrefs.GetString("paytime","_");
            if (temp.Equals("_")) {
                temp = System.DateTime.Now.ToString();
                PlayerPrefs.SetString ("paytime", temp);
            }
            // Parsing uses the current culture, as does the ToString that wrote the value, and the
            // text keeps only whole seconds.
            return System.DateTime.Parse(temp);
        }
        set
        {
            PlayerPrefs.SetString ("paytime", value.ToString());
        }
    }

    /// <summary>
    /// Returns the absolute gap between paytime and now in whole minutes; Duration() makes the
    /// order of the two times irrelevant. Days, hours and minutes are combined, and seconds are
    /// dropped: a gap of 1 day, 2 hours, 5 minutes and 40 seconds gives 1440 + 120 + 5 = 1565.
    /// Reading paytime here may create the key, and then the gap is about 0.
    /// </summary>
    public int time_D_value() {
        System.TimeSpan ts0 = new System.TimeSpan (paytime.Ticks);
        System.TimeSpan ts1 = new System.TimeSpan (System.DateTime.Now.Ticks);
        System.TimeSpan ts2 = ts0.Subtract (ts1).Duration ();
        int min_value = ts2.Days * 24 * 60 + ts2.Hours * 60 + ts2.Minutes;
        return min_value;
    }

    public bool ispayed
    {
        get
        {
            // Backed directly by the "freeAd" key (1 is true, 0 or missing is false) and not by
            // the _ispayed field.
            return (PlayerPrefs.GetInt("freeAd",0) == 1) ? true : false;
        }        
        set
        {
            PlayerPrefs.SetInt("freeAd", (value? 1 : 0));
        }
    }

    public int videotimes1
    {
        get
        {
            // The cache is filled from "video1" the first time it is read, with a default of 0.
            // The setter updates the cache and the key together, so the two stay equal.
            if (_videotimes1 < 0)
            {
                _videotimes1 = PlayerPrefs.GetInt("video1", 0);
            }
            return _videotimes1;
        }

        set
        {
            this._videotimes1 = value;
            PlayerPrefs.SetInt("video1", this._videotimes1);
        }
    }

    public int videotimes2
    {
        get
        {
            if (_videotimes2 < 0)
            {
                _videotimes2 = PlayerPrefs.GetInt("video2", 0);
            }
            return _videotimes2;
        }

        set
        {
            this._videotimes2 = value;
            PlayerPrefs.SetInt("video2", this._videotimes2);
        }
    }

    public int videotimes3
    {
        get
        {
            if (_videotimes3 < 0)
            {
                _videotimes3 = PlayerPrefs.GetInt("video3", 0);
            }
            return _videotimes3;
        }

        set
        {
            _videotimes3 = value;
            PlayerPrefs.SetInt("video3", this._videotimes3);
        }
    }

    public int coins
    {
        get
        {
            // The negative sentinel triggers a read from "coins", defaulting to init_coin. If
            // coins are ever set below zero, each read re-reads the stored negative value, which
            // still returns the same number.
            if (_coins < 0)
            {
                _coins = PlayerPrefs.GetInt("coins",init_coin);
            }
            return _coins;
        }
        
        set
        {
            // The cache is updated before PlayerPrefs and before the event, so listeners that read
            // coins in their handler see the new total.
            this._coins = value;
            PlayerPrefs.SetInt("coins", this._coins);

            if (DataController.coinsChanged != null)
            {
                DataController.coinsChanged.Invoke();
            }
        }
    }

    public ControlMode controlMode
    {
        get
        {
            return (ControlMode)PlayerPrefs.GetInt("controlMode", (int)Utilities.defaultControlMode);
        }
        set
        {
            PlayerPrefs.SetInt("controlMode", (int)value);

            if (DataController.controlChanged != null)
            {
                DataController.controlChanged.Invoke();
            }
        }
    }

    public int featureUsageDailyBonus
    {
        get
        {
            return PlayerPrefs.GetInt("featureUsageDailyBonus", 0);
        }
        set
        {
            PlayerPrefs.SetInt("featureUsageDailyBonus", value);
        }
    }

    public int featureUsagePasscode
    {
        get
        {
            return PlayerPrefs.GetInt("featureUsagePasscode", 0);
        }
        set
        {
            PlayerPrefs.SetInt("featureUsagePasscode", value);
        }
    }

    public int featureUsageQuests
    {
        get
        {
            return PlayerPrefs.GetInt("featureUsageQuests", 0);
        }
        set
        {
            PlayerPrefs.SetInt("featureUsageQuests", value);
        }
    }

    public int featureUsageShareCar
    {
        get
        {
            return PlayerPrefs.GetInt("featureUsageShareCar", 0);
        }
        set
        {
            PlayerPrefs.SetInt("featureUsageShareCar", value);
        }
    }

    public float freeModeDensity
    {
        get
        {
            return PlayerPrefs.GetFloat("freeModeDensity", 0.5f);
        }
        set
        {
            PlayerPrefs.SetFloat("freeModeDensity", value);
        }
    }

    public float freeModeSpeed
    {
        get
        {
            return PlayerPrefs.GetFloat("freeModeSpeed", 0.5f);
        }
        set
        {
            PlayerPrefs.SetFloat("freeModeSpeed", value);
        }
    }

    public float highscoreForMaxDistance
    {
        get
        {
            return PlayerPrefs.GetFloat("highscoreForMaxDistance", 0f);
        }
        set
        {
            // The stored value only grows: it keeps the larger of the new and current score, so
            // setting 50 over a saved 80 leaves 80. The three int high score properties below
            // follow the same rule.
            PlayerPrefs.SetFloat("highscoreForMaxDistance", Mathf.Max(value, highscoreForMaxDistance));
        }
    }

    public int highscoreForOneWay
    {
        get
        {
            return PlayerPrefs.GetInt("highscoreForOneWay", 0);
        }
        set
        {
            PlayerPrefs.SetInt("highscoreForOneWay", Mathf.Max(value, highscoreForOneWay));
        }
    }

    public int highscoreForTimeAttack
    {
        get
        {
            return PlayerPrefs.GetInt("highscoreForTimeAttack", 0);
        }
        set
        {
            PlayerPrefs.SetInt("highscoreForTimeAttack", Mathf.Max(value, highscoreForTimeAttack));
        }
    }

    public int highscoreForTwoWay
    {
        get
        {
            return PlayerPrefs.GetInt("highscoreForTwoWay", 0);
        }
        set
        {
            PlayerPrefs.SetInt("highscoreForTwoWay", Mathf.Max(value, highscoreForTwoWay));
        }
    }

    public int installTimeStamp
    {
        get
        {
            if (_installTimeStamp < 0)
            {
                // Seconds since the Unix epoch in UTC, truncated to int.
                int unixTimestamp = (int)(System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1))).TotalSeconds;
                // The current time is only a default. If the key already exists the saved install
                // time wins, and it is written back at once so the first-read time persists.
                _installTimeStamp = PlayerPrefs.GetInt("installTimeStamp", unixTimestamp);

                PlayerPrefs.SetInt("installTimeStamp", _installTimeStamp);
            }
            return _installTimeStamp;
        }

        set
        {
            _installTimeStamp = value;
            PlayerPrefs.SetInt("installTimeStamp", _installTimeStamp);
        }
    }

    /// <summary>
    /// Returns the current instance of the DataController.
    /// </summary>
    /// <value>The current instance.</value>
    public static DataController instance
    {
        get
        {
            // FindObjectOfType returns null when no DataController is in the loaded scenes, so
            // callers get null until one exists. After one is found it stays cached.
            if (_instance == null)
            {
                _instance = FindObjectOfType<DataController>();
            }
            return _instance;
        }
    }

    public int lastClaimedDailyBonusDayNumber
    {
        get
        {
            return PlayerPrefs.GetInt("lastClaimedDailyBonusDayNumber", 0);
        }
        set
        {
            PlayerPrefs.SetInt("lastClaimedDailyBonusDayNumber", value);
        }
    }

    public int lastInterstitialDisplayTime
    {
        get
        {
            if (_lastInterstitialDisplayTime < 0)
            {
                // A default of 0 means no interstitial has been shown yet, so
                // shouldDisplayInterstitials is true on first run for any minimum interval below
                // the current Unix time.
                _lastInterstitialDisplayTime = PlayerPrefs.GetInt("lastInterstitialDisplayTime", 0);
            }
            return _lastInterstitialDisplayTime;
        }

        set
        {
            _lastInterstitialDisplayTime = value;
            PlayerPrefs.SetInt("lastInterstitialDisplayTime", _lastInterstitialDisplayTime);
        }
    }

    public int lastSelectedCarIndex
    {
        get
        {
            return PlayerPrefs.GetInt("carSelected", 0);
        }
        set
        {
            PlayerPrefs.SetInt("carSelected", value);
        }
    }

    public int launchCount
    {
        get
        {
            if (_launchCount < 0)
            {
                _launchCount = PlayerPrefs.GetInt("launchCount", 0);
            }
            return _launchCount;
        }

        set
        {
            _launchCount = value;
            PlayerPrefs.SetInt("launchCount", _launchCount);
        }
    }

    public float musicVolume
    {
        get
        {
            // -1.0f is the "not loaded" marker, and the equality test works because the literal is
            // stored exactly. If no volume is saved the default is 1.
            if (_musicVolume == -1.0f)
            {
                _musicVolume = PlayerPrefs.GetFloat("music", 1f);
            }
            return _musicVolume;
        }
        
        set
        {
            // Compared against the cache, which may still be -1 if never read. Any other value is
            // then written, but setting the same value again does nothing and raises no event.
            if (_musicVolume != value)
            {
                _musicVolume = value;
                PlayerPrefs.SetFloat("music", value);
                
                if (DataController.musicVolumeChanged != null)
                {
                    DataController.musicVolumeChanged.Invoke(value);
                }
            }
        }
    }

    public System.DateTime nextBonusDate
    {
        get
        {
            // Same missing-key scheme as paytime, with "-" as the marker. The first value comes
            // from UnbiasedTime.Instance.Now() rather than the system clock.
            string temp = PlayerPrefs.GetString("nextBonusDate","-");
            if (temp.Equals("-")) {
                temp = UnbiasedTime.Instance.Now().ToString();
                PlayerPrefs.SetString ("nextBonusDate", temp);
            }

            return System.DateTime.Parse (temp);
        }
        set
        {
            // Only the date part is stored, so a later read parses it as midnight of that day in
            // the current culture. Setting 14:30 on some day reads back as 00:00 on that day.
            PlayerPrefs.SetString("nextBonusDate", value.ToShortDateString());
        }
    }

    public System.DateTime nextfreeDate
    {
        get
        {
            string temp = PlayerPrefs.GetString("nextfreeDate","#");
            if (temp.Equals("#")) {
                // The getter seeds the key with the full local time, but the setter stores only
                // the short date, so stored values lose their time of day after the first
                // assignment.
                temp = System.DateTime.Now.ToString();
                PlayerPrefs.SetString ("nextfreeDate", temp);
            }

            return System.DateTime.Parse (temp);
        }
        set
        {
            PlayerPrefs.SetString("nextfreeDate", value.ToShortDateString());
        }
    }

    public System.DateTime nextfreeCoinDate
    {
        get
        {
            string temp = PlayerPrefs.GetString("nextfreeCoinDate","*");
            if (temp.Equals("*")) {
                temp = System.DateTime.Now.ToString();
                PlayerPrefs.SetString ("nextfreeCoinDate", temp);
            }

            return System.DateTime.Parse (temp);
        }
        set
        {
            // As with nextfreeDate, the stored text keeps only the date, so the next read returns
            // midnight.
            PlayerPrefs.SetString("nextfreeCoinDate", value.ToShortDateString());
        }
    }

    public bool offerFacebookCompleted
    {
        get
        {
            return (PlayerPrefs.GetInt("offerFBComplete", 0) == 1)?true:false;
        }
        set
        {
            PlayerPrefs.SetInt("offerFBComplete", (value)?1:0);
        }
    }

    public string offerGamesCompleted
    {
        get
        {
            return PlayerPrefs.GetString("offerGame", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("offerGame", value);
        }
    }

    public bool offerGooglePlusCompleted
    {
        get
        {
            // Unlike the other offer flags, a missing key defaults to 1, so this reads true until
            // it is explicitly set to false.
            return (PlayerPrefs.GetInt("offerGoogleComplete", 1) == 1) ? true : false;
        }
        set
        {
            PlayerPrefs.SetInt("offerGoogleComplete", (value) ? 1 : 0);
        }
    }

    public bool offerPlusOneCompleted
    {
        get
        {
            return (PlayerPrefs.GetInt("offerPlusOneComplete", 0) == 1) ? true : false;
        }
        set
        {
            PlayerPrefs.SetInt("offerPlusOneComplete", (value) ? 1 : 0);
        }
    }

    public bool offerRateCompleted
    {
        get
        {
            return (PlayerPrefs.GetInt("offerRateComplete", 0) == 1) ? true : false;
        }
        set
        {
            PlayerPrefs.SetInt("offerRateComplete", (value) ? 1 : 0);
        }
    }

    public int pushID1
    {
        get
        {
            if (_pushID1 < 0)
            {
                // Each of the five push IDs follows the same lazy-cache pattern, using its own key
                // with a default of 0.
                _pushID1 = PlayerPrefs.GetInt("pushID1", 0);
            }
            return _pushID1;
        }

        set
        {
            this._pushID1 = value;
            PlayerPrefs.SetInt("pushID1", this._pushID1);
        }
    }

    public int pushID2
    {
        get
        {
            if (_pushID2 < 0)
            {
                _pushID2 = PlayerPrefs.GetInt("pushID2", 0);
            }
            return _pushID2;
        }

        set
        {
            this._pushID2 = value;
            PlayerPrefs.SetInt("pushID2", this._pushID2);
        }
    } 

    public int pushID3
    {
        get
        {
            if (_pushID3 < 0)
            {
                _pushID3 = PlayerPrefs.GetInt("pushID3", 0);
            }
            return _pushID3;
        }

        set
        {
            this._pushID3 = value;
            PlayerPrefs.SetInt("pushID3", this._pushID3);
        }
    } 

    public int pushID4
    {
        get
        {
            if (_pushID4 < 0)
            {
                _pushID4 = PlayerPrefs.GetInt("pushID4", 0);
            }
            return _pushID4;
        }

        set
        {
            this._pushID4 = value;
            PlayerPrefs.SetInt("pushID4", this._pushID4);
        }
    } 

    public int pushID5
    {
        get
        {
            if (_pushID5 < 0)
            {
                _pushID5 = PlayerPrefs.GetInt("pushID5", 0);
            }
            return _pushID5;
        }

        set
        {
            this._pushID5 = value;
            PlayerPrefs.SetInt("pushID5", this._pushID5);
        }
    } 

    public int qualityLevel
    {
        get
        {
            // The value is fixed at 2 regardless of what was saved; assignments are ignored and
            // qualityChanged is never raised here.
            return 2;
        }

        set
        {
        }
    }

    public bool rejectedSignIn
    {
        // Held only in memory; it is not written to PlayerPrefs and starts false on each run.
        get; set;
    }

    public float sensitivity
    {
        get
        {
            if (_sensitivity == -1.0f)
            {
                // With no saved value the default sensitivity is 6.
                _sensitivity = PlayerPrefs.GetFloat("sensitivity", 6f);
            }
            return _sensitivity;
        }
        
        set
        {
            if (_sensitivity != value)
            {
                _sensitivity = value;
                PlayerPrefs.SetFloat("sensitivity", value);
                
                if (DataController.sensitivityChanged != null)
                {
                    DataController.sensitivityChanged.Invoke(value);
                }
            }
        }
    }

    public float sfxVolume
    {
        get
        {
            if (_sfxVolume == -1.0f)
            {
                _sfxVolume = PlayerPrefs.GetFloat("sfx", 1f);
            }
            return _sfxVolume;
        }

        set
        {
            // Writes and raises sfxVolumeChanged only when the value differs from the cache.
            if (_sfxVolume != value)
            {
                _sfxVolume = value;
                PlayerPrefs.SetFloat("sfx", value);
                
                if (DataController.sfxVolumeChanged != null)
                {
                    DataController.sfxVolumeChanged.Invoke(value);
                }
            }
        }
    }

    public bool shouldDisplayInterstitials
    {
        get
        {
            // Current time in UTC Unix seconds, the same scale used by recordInterstitialDisplay.
            int unixTimestamp = (int)(System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1))).TotalSeconds;

            // True when the last display is older than the minimum interval from OnlineSettings.
            // With an interval of 120 and a last display 100 seconds ago, 100 < 120 gives false;
            // after 121 seconds it gives true.
            return (lastInterstitialDisplayTime < unixTimestamp - OnlineSettings.instance.settings.interstitialsMinInterval);
        }
    }

    /// <summary>
    /// Should the basic control tutorial be displayed.
    /// </summary>
    public bool shouldDisplayTutorialForControls
    {
        get
        {
            // Reads return false no matter what is stored; the setter still records the value in
            // the cache and under "tutorialControls".
            return false;
        }

        set
        {
            // A null cache always compares unequal to a bool, so the first assignment is always
            // written; later ones are written only when the value changes.
            if (_shouldDisplayTutorialForControls != value || !_shouldDisplayTutorialForControls.HasValue)
            {
                _shouldDisplayTutorialForControls = value;
                PlayerPrefs.SetInt("tutorialControls", (value)?1:0);
            }
        }
    }

    /// <summary>
    /// Should the high speed tutorial be displayed.
    /// </summary>
    public bool shouldDisplayTutorialForHighSpeed
    {
        get
        {
            if (!_shouldDisplayTutorialForHighSpeed.HasValue)
            {
                // Loaded once from "tutorialHighSpeed", where 1 means show; a missing key means do
                // not show.
                _shouldDisplayTutorialForHighSpeed = (PlayerPrefs.GetInt("tutorialHighSpeed", 0) == 1)?true:false;
            }
            
            return (_shouldDisplayTutorialForHighSpeed.Value == true) ? true : false;
        }
        
        set
        {
            if (_shouldDisplayTutorialForHighSpeed != value || !_shouldDisplayTutorialForHighSpeed.HasValue)
            {
                _shouldDisplayTutorialForHighSpeed = value;
                PlayerPrefs.SetInt("tutorialHighSpeed", (value)?1:0);
            }
        }
    }

    /// <summary>
    /// Should the slow motion tutorial be displayed.
    /// </summary>
    public bool shouldDisplayTutorialForSlowMotion
    {
        get
        {
            // Only a cached true returns true; a null cache reads as false.
            return (_shouldDisplayTutorialForSlowMotion == true)?true:false;
        }

        set
        {
            if (_shouldDisplayTutorialForSlowMotion != value || !_shouldDisplayTutorialForSlowMotion.HasValue)
            {
                // Kept only in the nullable field, with nothing written to PlayerPrefs, so the
                // value lasts only as long as this instance.
                _shouldDisplayTutorialForSlowMotion = value;
            }
        }
    }

    public void ticketsadd(int add) {
        // Goes through the tickets setter, so the sum is saved and ticketsChanged fires. A
        // negative argument lowers the count.
        this.tickets += add;

    }

    public int tickets
    {
        get
        {
            if (_tickets < 0)
            {

                // New players start with 3 tickets when "ticketCount" is missing.
                _tickets = PlayerPrefs.GetInt("ticketCount", 3);
            }
            return _tickets;
        }

        set
        {
            this._tickets = value;
            PlayerPrefs.SetInt("ticketCount", this._tickets);

            if (DataController.ticketsChanged != null)
            {
                DataController.ticketsChanged.Invoke();
            }
        }
    }

    #endregion

    #region public functions

    public int addCoins(int addedCoins)
    {
        // Uses the coins property for both the read and the write, so the change is saved and
        // coinsChanged fires. The new total is returned, and there is no upper or lower bound.
        coins += addedCoins;
        return coins;
    }

    public void AddPayTickets() {
        this.tickets += tickets_pay_add;
    }

    public void clearAll()
    {
        // These values are read before DeleteAll because their getters read from PlayerPrefs,
        // which is about to be wiped.
        System.DateTime nextBonusDate = this.nextBonusDate;
        int lastClaimedDailyBonusDayNumber = this.lastClaimedDailyBonusDayNumber;
        // Reading installTimeStamp here also fills its cache, and creates the key from the current
        // time if it did not exist.
        int installTimeStamp = this.installTimeStamp;

        bool offerPlusOneCompleted = this.offerPlusOneCompleted;
        bool offerRateCompleted = this.offerRateCompleted;

        // Removes every PlayerPrefs key, including the ones this class does not wrap.
        PlayerPrefs.DeleteAll();

        // Restored through the setters, so nextBonusDate comes back as its short date only.
        this.nextBonusDate = nextBonusDate;
        this.installTimeStamp = installTimeStamp;
        this.lastClaimedDailyBonusDayNumber = lastClaimedDailyBonusDayNumber;

        this.offerRateCompleted = offerRateCompleted;
        this.offerPlusOneCompleted = offerPlusOneCompleted;

        // Resetting these caches to -1 makes the next read pick up defaults from the now-empty
        // prefs: coins 1000, tickets 3, video counts 0. Only these caches are reset; the others
        // keep their in-memory values until changed.
        _coins = -1;
        _tickets = -1;
        _videotimes1 = -1;
        _videotimes2 = -1;
        _videotimes3 = -1;
        // The volume caches are set straight to the default 1.0 rather than to -1, so reads return
        // 1.0 without touching PlayerPrefs, and the events below announce 1.0.
        _sfxVolume = 1.0f;
        _musicVolume = 1.0f;

        // coinsChanged fires without a value, so listeners re-read coins and trigger the reload to
        // 1000. ticketsChanged is not raised here.
        if (DataController.coinsChanged != null)
        {
            DataController.coinsChanged.Invoke();
        }

        if (DataController.sfxVolumeChanged != null)
        {
            DataController.sfxVolumeChanged.Invoke(sfxVolume);
        }
        
        if (DataController.musicVolumeChanged != null)
        {
            DataController.musicVolumeChanged.Invoke(musicVolume);
        }

    }
    
    public int getAccelerationUpgradeLevelForCar(string carModel)
    {
        // Every per-car getter returns 0 for a car with no saved value; these are the same keys
        // the increase methods update.
        return PlayerPrefs.GetInt("carAcceleration_" + carModel, 0);
    }
    
    public int getBrakingUpgradeLevelForCar(string carModel)
    {
        return PlayerPrefs.GetInt("carBrakingSpeed_" + carModel, 0);
    }
    
    public int getHandlingUpgradeLevelForCar(string carModel)
    {
        // Handling is stored under the "carStrafeSpeed_" key, which
        // increaseStrafeSpeedUpgradeLevel also uses.
        return PlayerPrefs.GetInt("carStrafeSpeed_" + carModel, 0);
    }
    
    public int getLastSelectedColorForCar(string carModel)
    {
        return PlayerPrefs.GetInt("carLastSelectedColor_" + carModel, 0);
    }
    
    public int getLastSelectedDecalForCar(string carModel)
    {
        return PlayerPrefs.GetInt("carLastSelectedDecal_" + carModel, 0);
    }
    
    public int getLastSelectedTiresForCar(string carModel)
    {
        return PlayerPrefs.GetInt("carLastSelectedTires_" + carModel, 0);
    }

    public int getMaxSpeedUpgradeLevelForCar(string carModel)
    {
        return PlayerPrefs.GetInt("carMaxSpeed_" + carModel, 0);
    }

    public string getPlateForCar(string carModel)
    {
        // "_EMPTY_" marks a missing plate. On first request the fixed default plate is saved and
        // then returned, so later calls read it from PlayerPrefs.
        string plate = PlayerPrefs.GetString("carPlate_" + carModel, "_EMPTY_");
        if (plate.Equals("_EMPTY_"))
        {
            setPlateForCar(carModel, "DRARERO");
            return "DRARERO";
        }

        return plate;
    }
    
    public int getPurchasedCarCount()
    {
        int count = 0;
        // Counts entries in ApplicationController.instance.cars whose isPurchased is true. It does
        // not read PlayerPrefs directly.
        for (int i = 0; i < ApplicationController.instance.cars.Count; i++)
        {
            if (ApplicationController.instance.cars[i].isPurchased)
            {
                ++count;
            }
        }
        
        return count;
    }
    
    public int hoursLeftForFreeCar(string carModel)
    {
        // The key holds a UTC Unix second until which the car is free; 0 or missing means not
        // free.
        int freeUntil = PlayerPrefs.GetInt("carFree_" + carModel, 0);
        int currentTimestamp = (int)(System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1))).TotalSeconds;

        if (freeUntil == 0)
        {
            return 0;
        }

        // An expired free period deletes its key as a side effect, so calls that look like reads
        // (including isCarPurchased) can change stored data.
        if (freeUntil < currentTimestamp)
        {
            PlayerPrefs.DeleteKey("carFree_" + carModel);
            return 0;
        }
        
        // Rounds partial hours up: 5400 seconds left is 1.5 hours, which becomes 2, and even one
        // second left counts as 1.
        return Mathf.CeilToInt((freeUntil - currentTimestamp) / 3600f);
    }

    public void increaseAccelerationUpgradeLevel(string carModel)
    {
        // Read-then-write with no upper limit, so each call adds exactly one level; a car with no
        // key goes from 0 to 1.
        PlayerPrefs.SetInt("carAcceleration_" + carModel, getAccelerationUpgradeLevelForCar(carModel) + 1);
    }

    public void increaseBrakingSpeedUpgradeLevel(string carModel)
    {
        PlayerPrefs.SetInt("carBrakingSpeed_" + carModel, getBrakingUpgradeLevelForCar(carModel) + 1);
    }    

    public void increaseMaxSpeedUpgradeLevel(string carModel)
    {
        PlayerPrefs.SetInt("carMaxSpeed_" + carModel, getMaxSpeedUpgradeLevelForCar(carModel) + 1);
    }
    
    public void increaseStrafeSpeedUpgradeLevel(string carModel)
    {
        PlayerPrefs.SetInt("carStrafeSpeed_" + carModel, getHandlingUpgradeLevelForCar(carModel) + 1);
    }

    public bool isCarPurchased(string carModel)
    {
        // A car counts as purchased if its purchase key exists in any form, or if a free period
        // still has time left.
        return (PlayerPrefs.HasKey("carPurchased_" + carModel) || hoursLeftForFreeCar(carModel) > 0);
    }

    public bool isGarageItemPurchased(string carModel, GarageItem item)
    {
        // The key combines the model, item type and item index with underscores, for example
        // "carItems_" + model + "_" + type + "_" + 2. Only the key's presence matters.
        return PlayerPrefs.HasKey("carItems_" + carModel + "_" + item.type + "_" + item.index);
    }
    
    public bool isLevelUnlocked(string levelID)
    {
        // "village" and "cityday" are always unlocked; any other level needs a key written by
        // unlockLevel.
        return (levelID == "village" || levelID == "cityday" || PlayerPrefs.HasKey("levelUnlocked_" + levelID));
    }

    public bool offerGameCompleted(string url)
    {
        // This is a substring search over the colon-joined list, so it also matches any URL
        // contained within a stored one.
        return (PlayerPrefs.GetString("offerGame", string.Empty).IndexOf(url) != -1);
    }

    public void offerGameSetCompleted(string url)
    {
        // Appends ":" plus the URL each time, with no duplicate check: starting empty, adding a
        // then b gives ":a:b".
        PlayerPrefs.SetString("offerGame", PlayerPrefs.GetString("offerGame", string.Empty) + ":" + url);
    }
    
    public void recordInterstitialDisplay()
    {
        // Saves the current UTC Unix second through the property, so the cache and PlayerPrefs
        // both update and shouldDisplayInterstitials starts its interval from now.
        lastInterstitialDisplayTime = (int)(System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1))).TotalSeconds;
    }

    public int removeCoins(int removedCoins)
    {
        // Subtracts without a floor, so the total can go negative; the new total is returned.
        coins -= removedCoins;
        return coins;
    }
    
    public void setCarFreeUntil(string carModel, int untilTimeStamp)
    {
        // untilTimeStamp must be in UTC Unix seconds to match the comparison in
        // hoursLeftForFreeCar.
        PlayerPrefs.SetInt("carFree_" + carModel, untilTimeStamp);
    }

    public void setCarPurchased(string carModel, bool isPurchased)
    {
        // False deletes the key instead of storing 0, because isCarPurchased only checks whether
        // the key exists.
        if (isPurchased)
        {
            PlayerPrefs.SetInt("carPurchased_" + carModel, 1);
        }
        else
        {
            PlayerPrefs.DeleteKey("carPurchased_" + carModel);
        }
    }

    public void setGarageItemPurchased(string carModel, GarageItem item)
    {
        PlayerPrefs.SetInt("carItems_" + carModel + "_" + item.type + "_" + item.index, 1);
    }
    
    public void setLastSelectedColorForCar(string carModel, int index)
    {
        PlayerPrefs.SetInt("carLastSelectedColor_" + carModel, index);
    }
    
    public void setLastSelectedDecalForCar(string carModel, int index)
    {
        PlayerPrefs.SetInt("carLastSelectedDecal_" + carModel, index);
    }
    
    public void setLastSelectedTiresForCar(string carModel, int index)
    {
        PlayerPrefs.SetInt("carLastSelectedTires_" + carModel, index);
    }

    public void setPlateForCar(string carModel, string newPlate)
    {
        PlayerPrefs.SetString("carPlate_" + carModel, newPlate);
    }
    
    public void unlockLevel(string levelID)
    {
        PlayerPrefs.SetInt("levelUnlocked_" + levelID, 1);
    }

    #endregion

    public static void SaveIsLoadABcar(string carname) {
        // Only the key's presence is checked later, so the stored 1 is just a marker.
        PlayerPrefs.SetInt(CarabIsDownloaded + carname, 1);
    }

    public static bool GetIsLoadABcar(string carname) {
        if (PlayerPrefs.HasKey (CarabIsDownloaded + carname)) {
            return true;
        }
        return false;
    }

    //save laodab state ;
    public static void SaveLoadState(string levelid,ABLevelItemState value){
        PlayerPrefs.SetInt (levelab + levelid, (int)value);
    }
    //get ab load state ;
    public static ABLevelItemState GetLoadState(string levelid)
    {
        if (PlayerPrefs.HasKey (levelab + levelid)) {
            int storedState = PlayerPrefs.GetInt (levelab + levelid);
            // Stored ints are mapped back to known states. Any other int, including a stored
            // NeedUpdate, falls through to NeedUpdate.
            if (storedState == (int)ABLevelItemState.CanPlay) {
                return ABLevelItemState.CanPlay;
            } else if (storedState == (int)ABLevelItemState.NeedLoad) {
                return ABLevelItemState.NeedLoad;
            } else if (storedState == (int)ABLevelItemState.NeedRelease) {
                return ABLevelItemState.NeedRelease;
            } else {
                return ABLevelItemState.NeedUpdate;
            }
        } else {
            // A level with no saved state reports Error rather than a default state.
            return ABLevelItemState.Error;
        }
    }

    //save scene version;
    public static void SaveLoadSceneVersion(string levelid,string version)
    {
        PlayerPrefs.SetString (levelabVersion + levelid, version);
    }
        
    //get scene version;
    public static string GetLoadSceneVersion(string levelid)
    {
        if (PlayerPrefs.HasKey (levelabVersion + levelid)) {
            return PlayerPrefs.GetString (levelabVersion + levelid);
        } else {
            // A missing version comes back as the literal "error", so callers must compare against
            // that text rather than null.
            return "error";
        }
    }
}
