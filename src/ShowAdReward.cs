/*
 * Controls a reward button whose cooldown is shared by every instance through the static
 * _rewardCooldownTime. That time is persisted in PlayerPrefs under "RewardTicket_" in
 * invariant-culture form. OnEnable disables the button and loads the cooldown. Update then enables
 * the button once the cooldown has passed, shows a countdown while the timekeeping object is
 * active, and recomputes from DataController.nextfreeDate whether grants are allowed today.
 * Granting tickets counts the grants and starts a new cooldown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ShowAdReward : MonoBehaviour
{
    public float rewardCooldown = 50f;

    public string zoneID;
    public int rewardcount = 1;
    private float timelimit;

    public bool interactable;
    public GameObject timekeeping;

    private bool canreceived;

    private Button _button;

    void Start()
    {
    }

    void OnEnable()
    {
        _button = GetComponent<Button>();
        _button.interactable = false;

        _rewardCooldownTime = GetRewardCooldownTime();
    }


    private void Update()
    {
        
        if (interactable)
        {
            _button.interactable = IsReady();
        }


        if (isActive)
        {
            Showtime();
           
        }

        // Compares calendar dates only, so grants reopen at local midnight of the day stored in
        // nextfreeDate.
        if (System.DateTime.Now.Date >= DataController.instance.nextfreeDate.Date)
        {
            canreceived = true;
        }
        else 
        {
            canreceived = false;
        }
    }

    bool IsReady()
    {
        // Compare must return a positive value, so the button becomes ready only once the current
        // time is past the stored moment. In every other case the countdown object is shown.
        if (System.DateTime.Compare(DateTime.Now, _rewardCooldownTime) > 0)
        {
            timekeeping.SetActive(false);
            return true;
        }
        else
        {
            timekeeping.SetActive(true);

            return false;
        }
    }

    public void ShowAd()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable && canreceived)
        {
        }
    }

    void GetTicketreward()
    {
        DataController.instance.ticketsadd(rewardcount);
        int tickettimesget_ =  PlayerPrefs.GetInt("tickettimesget_", 0); //獲得次數
        tickettimesget_++;
        PlayerPrefs.SetInt("tickettimesget_", tickettimesget_);
        // On the third counted grant the next free date moves one day ahead and the counter
        // restarts at 0.
        if(tickettimesget_ == 3) {
            DataController.instance.nextfreeDate = DateTime.Now.AddDays(1);
            PlayerPrefs.SetInt("tickettimesget_", 0);
        }


        SetRewardCooldownTime(System.DateTime.Now.AddSeconds(rewardCooldown));

    }

    void Showtime()
    {
        System.TimeSpan ts = _rewardCooldownTime - System.DateTime.Now;
        // Minutes and Seconds are TimeSpan components, so a 50-second cooldown shows "00:50" and
        // any whole hours are left out.
        timekeeping.GetComponent<Text>().text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);

    }

    void RewardUserAndUpdateCooldownTime()
    {
        SetRewardCooldownTime(System.DateTime.Now.AddSeconds(rewardCooldown));
    }

    public bool isActive {
        get {
            return timekeeping.activeSelf;
        }
    }

    static DateTime _rewardCooldownTime;

    public static DateTime GetRewardCooldownTime()
    {
        // default(DateTime) means not loaded yet. A stored value wins; otherwise the cooldown
        // starts as already reached.
        if (object.Equals(_rewardCooldownTime, default(DateTime)))
        {
            if (PlayerPrefs.HasKey("RewardTicket_"))
            {
                _rewardCooldownTime = DateTime.Parse(PlayerPrefs.GetString("RewardTicket_"), System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                 _rewardCooldownTime = System.DateTime.Now;
            }            
        }

        return _rewardCooldownTime;
    }

    public static void SetRewardCooldownTime(DateTime dateTime)
    {
        _rewardCooldownTime = dateTime;
        PlayerPrefs.SetString("RewardTicket_", dateTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    public static void ResetRewardCooldownTime()
    {
        SetRewardCooldownTime(System.DateTime.Now);
    }

}
