/*
 * Runs a daily login bonus streak. It compares today's date from UnbiasedTime with the next-bonus
 * date stored in DataController to decide whether a claim is open and which streak day comes next.
 * It then fills four consecutive day slots from a fixed reward table. calculateBonus must run
 * before canClaim or nextBonusDayNumber are read, and updateDays, succeed and canClaimBonus each
 * call it first. A claim records the day, moves the next date to tomorrow, credits the rewards,
 * redraws the slots and hides the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class DailyBonusController : MonoBehaviour {

    public GameObject container;
    public List<DailyBonus> dailyBonuses;

    private static DailyBonusController _instance;

    private bool canClaim;
    private float lastUpdate;

    private int nextBonusDayNumber;

    /// <summary>
    /// Fixed reward table: day 1 gives one ticket, and days 2 and 3 give 2000 and 5000 coins plus
    /// one ticket. Every other number, including 0 or negatives, gives 7000 coins and two tickets.
    /// </summary>
    private DailyBonus bonusForDay(int daynumber) {
        var result = new DailyBonus();

        if (daynumber == 1) {
            result.coins = 0;
            result.tickets = 1;
            return result;
        }else if (daynumber == 2) {
            result.coins = 2 * 1000;
            result.tickets = 1;
            return result;
        }else if (daynumber == 3) {
            result.coins = 5 * 1000;
            result.tickets = 1;
            return result;
        } else {
            result.coins = 7 * 1000;
            result.tickets = 2;
            return result;
        }
    }

    public void buttonClaimNowClicked() {
        succeed();
    }

    /// <summary>
    /// Recomputing first judges the claim against the current date rather than against state left
    /// over from the last refresh.
    /// </summary>
    public void succeed() {                  
        calculateBonus();

        if (canClaim) {
            DataController.instance.lastClaimedDailyBonusDayNumber = nextBonusDayNumber;
            // Moving the next date to tomorrow makes a repeat claim on the same day fall into the
            // "earlier" branch of calculateBonus, so canClaim is false.
            DataController.instance.nextBonusDate = UnbiasedTime.Instance.Now().Date.AddDays(1);
            
            DailyBonus b = bonusForDay(nextBonusDayNumber);
            DataController.instance.coins += b.coins;
            DataController.instance.tickets += b.tickets;
            updateDays();
            hide();
            if (b.coins > 0) {
                MenuSoundController.instance.playFromPool(AudioType.COIN_COUNTING);
                SharedMenusController.playCoinParticles();
            }
            if (b.tickets > 0) {
                MenuController.playTicketParticles(b.tickets);
            }
        }
    }

    public void buttonCloseClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        this.hide();
    }
    
    void calculateBonus() {

        // Only calendar dates are compared. On the same day, the next streak day is claimable.
        // Before that date, today's bonus is already taken. After it, a day was missed, so the
        // streak resets to day 1 and is claimable today. Example: last claimed day 3 with the next
        // date yesterday resets to day 1.
        if (UnbiasedTime.Instance.Now().Date == DataController.instance.nextBonusDate.Date) {
            nextBonusDayNumber = DataController.instance.lastClaimedDailyBonusDayNumber + 1;
            canClaim = true;

        } else if (UnbiasedTime.Instance.Now().Date < DataController.instance.nextBonusDate.Date) {
            canClaim = false;
            nextBonusDayNumber = DataController.instance.lastClaimedDailyBonusDayNumber + 1;

        }else if (UnbiasedTime.Instance.Now().Date > DataController.instance.nextBonusDate.Date) {
            nextBonusDayNumber = 1;
            // This branch writes to DataController, so merely reading canClaimBonus can reset the
            // stored streak.
            DataController.instance.nextBonusDate = UnbiasedTime.Instance.Now().Date;
            DataController.instance.lastClaimedDailyBonusDayNumber = 0;
            canClaim = true;
        }
    }

    public static void display() {
        instance.StartCoroutine(instance.displayDelayed());
    }

    public IEnumerator displayDelayed()
    {
        yield return new WaitForEndOfFrame();
        container.SetActive(true);
    }

    public void hide() {
        container.SetActive(false);
        // Every hide, including the close button, hands control to the menu's next startup action.
        MenuController.executeNextStartupAction();
    }

    void Start () {
        updateDays();
    }

    void Update() {
        // Redraws at most about once per second while open, which keeps the countdown labels
        // current. lastUpdate starts at 0.
        if (isOpen && lastUpdate < Time.time - 1) {
            lastUpdate = Time.time;
            updateDays();
        }

        // Runs every frame, open or not, and passes true while any slot's claim button is active.
        MenuController.instance.PlayAnimation(updatebuttonstate());
    }

    public bool updatebuttonstate()
    {
        foreach (DailyBonus day in dailyBonuses)
        {
            if (day.claimButtonGO.activeSelf) {
                return true;
            }
        }
        return false;
    }

    void updateDays() {
        calculateBonus();

        // The window starts one day before the next day so the last claimed day shows as claimed.
        // Next day 5 gives slots 4 to 7, and next day 1 gives slots 1 to 4. dailyBonuses needs at
        // least four entries.
        var firstDayNumber = Mathf.Max(nextBonusDayNumber - 1, 1);

        int index = 0;
        for (int i = firstDayNumber; i < firstDayNumber + 4; i++) {
            var bonus = dailyBonuses[index];
            var realbonus = bonusForDay(i);

            bonus.dayLabel.text = string.Format(ScriptLocalization.day, i);

            string giftText = string.Empty;
            // With more than one ticket the multiple icon shows. One ticket alongside coins shows
            // the small icon, and one ticket alone (day 1) shows the big one.
            if (realbonus.tickets > 0) {
                giftText += string.Format(ScriptLocalization.bonus_ticket, realbonus.tickets);
                if (realbonus.tickets > 1) {
                    giftText += "S";
                    bonus.giftTicketMultiple.SetActive(true);
                    bonus.giftTicketSmall.SetActive(false);
                    bonus.giftTicketBig.SetActive(false);
                }
                else if (realbonus.coins > 0) {
                    bonus.giftTicketMultiple.SetActive(false);
                    bonus.giftTicketSmall.SetActive(true);
                    bonus.giftTicketBig.SetActive(false);
                }
                else {
                    bonus.giftTicketMultiple.SetActive(false);
                    bonus.giftTicketSmall.SetActive(false);
                    bonus.giftTicketBig.SetActive(true);
                }
            }
            else {
                bonus.giftTicketMultiple.SetActive(false);
                bonus.giftTicketSmall.SetActive(false);
                bonus.giftTicketBig.SetActive(false);
            }

            if (realbonus.coins > 0)
            {
                // The threshold is strict, so day 2's 2000 coins gets the small coin icon.
                if (realbonus.coins > 2000)
                {
                    bonus.giftCoinBig.SetActive(true);
                    bonus.giftCoinSmall.SetActive(false);
                }
                else {
                    bonus.giftCoinSmall.SetActive(true);
                    bonus.giftCoinBig.SetActive(false);
                }

                giftText += string.Format("\n<color=\"#ffd800\">" + ScriptLocalization.bonus_coin + "</color>", realbonus.coins.ToString("N0"));
            }
            else
            {
                bonus.giftCoinSmall.SetActive(false);
                bonus.giftCoinBig.SetActive(false);
            }

            bonus.giftLabel.text = giftText;

            // A slot is claimable only for the next day while a claim is open. Earlier days show
            // as claimed, and everything else, including today's slot after claiming, shows a
            // countdown.
            if (i == nextBonusDayNumber && canClaim) {
                bonus.claimButtonGO.SetActive(true);
                bonus.claimedGO.SetActive(false);
                bonus.waitGO.SetActive(false);
            }
            else if (i < nextBonusDayNumber) {
                bonus.claimButtonGO.SetActive(false);
                bonus.claimedGO.SetActive(true);
                bonus.waitGO.SetActive(false);
            }
            else {
                // The target is the next date plus this slot's offset in days. Folding days into
                // hours means 30 hours left prints as 30:00:00.
                var ts = DataController.instance.nextBonusDate.Date.AddDays(i -nextBonusDayNumber) - UnbiasedTime.Instance.Now();

                bonus.claimButtonGO.SetActive(false);
                bonus.claimedGO.SetActive(false);
                bonus.waitGO.SetActive(true);
                bonus.waitTimeLeftLabel.text = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours + ts.Days * 24, ts.Minutes, ts.Seconds);
            }

            index++;
        }
    }

    /// <summary>
    /// Found lazily with FindObjectOfType and cached in _instance.
    /// </summary>
    public static DailyBonusController instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<DailyBonusController>();
            }
            return _instance;
        }
    }

    public static bool isOpen {
        get {
            return instance.container.activeSelf;
        }
    }

    public static bool canClaimBonus
    {
        get {
            instance.calculateBonus();
            return instance.canClaim;
        }
    }
}
