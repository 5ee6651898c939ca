/*
 * Displays one prize slot on the wheel and plays out its win sequence. Start sets the sound,
 * particle effect and hold time from the prize tier, and prepare sets the icon and label. When
 * chosen, scaleAndDisplay moves the piece under the controller's container and waits waitDuration.
 * Coin and ticket pieces then return on their own through scaleBackAnimation. Car and rim pieces
 * switch to a result card and wait for the view or close button. Every return path ends with
 * MiniGameController.fadeOutBG, which releases the wheel for the next spin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MiniGamePiece : MonoBehaviour {
    public MiniGamePieceData data;
    public Text text;
    public Image bg;
    public Image pon1;
    public Image pon2;
    public Image iconCoin;
    public Image iconTicket;
    public RawImage carTexture;
    public RawImage tireTexture;
    public RawImage tireCarTexture;
    public Image iconCar;
    public Image iconTire;
    public Image iconClose;
    public Image button;
    public Text youwinLabel;
    public RectTransform pon1Transform;
    public RectTransform pon2Transform;

    private Color originalColor;
    private Vector3 originalPosition;

    /// <summary>
    /// Restores the piece at once, then leaves for the garage through the controller's static car
    /// or rim handler.
    /// </summary>
    public void buttonViewITEMClicked() {

        scaleBackAndTurnInstantly();
        if (data.type == MiniGamePieceType.CAR) {
            MiniGameController.buttonViewCarClicked();
        }
        else {
            MiniGameController.buttonViewTireClicked();
        }
    }

    /// <summary>
    /// Restores visuals after 0.5 s. The fade-out and reparenting follow after 1 s, with wheel
    /// music restarted.
    /// </summary>
    public void closeClicked()
    {

        StartCoroutine(turnBackAnimation());
        StartCoroutine(scaleBackAnimation());
    }

    /// <summary>
    /// Any 2D trigger entry makes this the controller's active piece. The last piece entered before
    /// the spin ends is the one paid.
    /// </summary>
    void OnTriggerEnter2D() {
        MiniGameController.activePiece = this;
    }

    public void prepare() {
        if (data.type == MiniGamePieceType.COIN) {
            iconCoin.gameObject.SetActive(true);
            iconTicket.gameObject.SetActive(false);
            iconCar.gameObject.SetActive(false);
            iconTire.gameObject.SetActive(false);
            // "N0" formats with group separators and no decimals, for example 10000 as "10,000" in
            // an English culture.
            text.text = data.amount.ToString("N0");
        }
        else if (data.type == MiniGamePieceType.TICKET) {
            iconCoin.gameObject.SetActive(false);
            iconTicket.gameObject.SetActive(true);
            iconCar.gameObject.SetActive(false);
            iconTire.gameObject.SetActive(false);
            text.text = data.amount.ToString("N0");
        }
        else if (data.type == MiniGamePieceType.CAR) {
            iconCoin.gameObject.SetActive(false);
            iconTicket.gameObject.SetActive(false);
            iconCar.gameObject.SetActive(true);
            iconTire.gameObject.SetActive(false);
            text.text = "FREE CAR";
        }
        else if (data.type == MiniGamePieceType.TIRE) {
            iconCoin.gameObject.SetActive(false);
            iconTicket.gameObject.SetActive(false);
            iconCar.gameObject.SetActive(false);
            iconTire.gameObject.SetActive(true);
            text.text = "FREE RIM";
        }
    }

    public void scaleAndDisplay() {
        MenuSoundController.instance.playFromPool(data.audioType);
        pon1.enabled = false;
        pon2.enabled = false;
        // worldPositionStays is true, so the piece keeps its screen position while moving out of
        // the strip. scaleBackAnimation and scaleBackAndTurnInstantly put it back under pieces.
        transform.SetParent(MiniGameController.instance.container, true);
        transform.localScale = Vector3.one;
        // Saved so the result card's dark background can be undone later.
        originalColor = bg.color;
        StartCoroutine(scaleAnimation());
    }

    IEnumerator scaleAnimation() {
        // Saved so scaleBackAndTurnInstantly can return the piece to its exact spot on the strip.
        originalPosition = transform.localPosition;
        yield return new WaitForSeconds(data.waitDuration);
        // Car and rim pieces wait one more second and then switch to a result card. The coroutine
        // stops there, and the return path depends on which button the player presses.
        if (data.type == MiniGamePieceType.CAR || data.type == MiniGamePieceType.TIRE) {
            yield return new WaitForSeconds(1);

            bg.color = new Color(0.13f, 0.13f, 0.13f);
            iconCar.gameObject.SetActive(false);
            iconTire.gameObject.SetActive(false);

            text.gameObject.SetActive(false);
            button.gameObject.SetActive(true);
            youwinLabel.gameObject.SetActive(true);
            iconClose.gameObject.SetActive(true);

            if (data.type == MiniGamePieceType.CAR) {
                carTexture.texture = Resources.Load<Texture>("Car Pictures/car");
                carTexture.gameObject.SetActive(true);
            }
            else if (data.type == MiniGamePieceType.TIRE) {
                // The rim icon comes from a Resources folder named by the tire that displayResult
                // unlocked.
                tireTexture.texture = Resources.Load<Texture>(
                    "Tires/" + MiniGameController.unlockedTireModel.folder + "/icon");

            tireCarTexture.texture = Resources.Load<Texture>("Car Pictures/car");
                tireTexture.gameObject.SetActive(true);
                tireCarTexture.gameObject.SetActive(true);

            }

            yield break;
        }
        // Only coin and ticket pieces reach this point, so they return to the wheel automatically.
        StartCoroutine(scaleBackAnimation());
    }

    /// <summary>
    /// Undoes the result card and the reparenting in a single frame. fadeOutBG(false) leaves the
    /// music off because the garage opens next.
    /// </summary>
    void scaleBackAndTurnInstantly() {
        transform.localEulerAngles = Vector3.zero;
        transform.localPosition = originalPosition;
        transform.localScale = Vector3.one;
        
        transform.SetParent(MiniGameController.instance.pieces, true);
        // Earlier siblings are drawn first in Unity UI, so the returned piece sits behind the
        // other pieces.
        transform.SetAsFirstSibling();
        bg.color = originalColor;
        if (data.type == MiniGamePieceType.CAR) {
            iconCar.gameObject.SetActive(true);
        }
        else if (data.type == MiniGamePieceType.TIRE) {
            iconTire.gameObject.SetActive(true);
        }
        text.gameObject.SetActive(true);
        tireTexture.gameObject.SetActive(false);
        tireCarTexture.gameObject.SetActive(false);
        carTexture.gameObject.SetActive(false);
        button.gameObject.SetActive(false);
        youwinLabel.gameObject.SetActive(false);
        iconClose.gameObject.SetActive(false);
        MiniGameController.fadeOutBG(false);
        pon1.enabled = true;
        pon2.enabled = true;
    }

    public IEnumerator scaleBackAnimation() {

        yield return new WaitForSeconds(1);

        MiniGameController.fadeOutBG(true);

        transform.SetParent(MiniGameController.instance.pieces, true);
        transform.SetAsFirstSibling();

        pon1.enabled = true;
        pon2.enabled = true;
    }

    /// <summary>
    /// Sets up the prize tier once. Coins of 10000 or more get the long coin rain and a 6 s hold.
    /// Coins of 2000 or more get the short rain and 3 s. Smaller coin amounts get 1.5 s with no
    /// effect. Tickets above 1 get confetti and 3 s. These values replace the serialized default
    /// waitDuration of 4.
    /// </summary>
    void Start() {

        if (data.type == MiniGamePieceType.COIN) {
            if (data.amount >= 10000) {
                data.audioType = AudioType.UI_BIG_WIN;
                data.particleGO = MiniGameController.instance.coinRain7Seconds;
                data.waitDuration = 6;
            }
            else if (data.amount >= 2000) {
                data.audioType = AudioType.UI_MEDIUM_WIN;
                data.particleGO = MiniGameController.instance.coinRain3Seconds;
                data.waitDuration = 3;
            }
            else {
                data.audioType = AudioType.UI_SMALL_WIN;
                data.particleGO = null;
                data.waitDuration = 1.5f;
            }
        }
        else if (data.type == MiniGamePieceType.TICKET) {
            if (data.amount > 1) {
                data.audioType = AudioType.UI_TICKET_BIG;
                data.particleGO = MiniGameController.instance.confettiRain2Seconds;
                data.waitDuration = 3;
            }
            else {
                data.audioType = AudioType.UI_TICKET_SMALL;
                data.particleGO = null;
                data.waitDuration = 1.5f;
            }
        }
        else if (data.type == MiniGamePieceType.CAR) {
            data.audioType = AudioType.UI_CAR_WIN;
            data.particleGO = null;
            data.waitDuration = 2.5f;
            text.text = "FREE CAR";
        }
        else if (data.type == MiniGamePieceType.TIRE) {
            data.audioType = AudioType.UI_TIRE_WIN;
            data.particleGO = null;
            data.waitDuration = 2.5f;
            text.text = "FREE RIM";
        }
    }
    IEnumerator turnBackAnimation()
    {
        
        yield return new WaitForSeconds(0.5f);
        bg.color = originalColor;

        if(data.type==MiniGamePieceType.CAR)
        iconCar.gameObject.SetActive(true);
        else if(data.type==MiniGamePieceType.TIRE)
            iconTire.gameObject.SetActive(true);
        text.gameObject.SetActive(true);

        tireTexture.gameObject.SetActive(false);
        tireCarTexture.gameObject.SetActive(false);
        carTexture.gameObject.SetActive(false);
        button.gameObject.SetActive(false);
        youwinLabel.gameObject.SetActive(false);
        iconClose.gameObject.SetActive(false);
    }

    void Update() {

    }
}

[System.Serializable]
public class MiniGamePieceData {
    public MiniGamePieceType type;
    public int amount;
    public AudioType audioType;
    [HideInInspector]
    public GameObject particleGO;
    /// <summary>
    /// realCount is the weight MiniGameController.chooseWinningPiece uses for the draw.
    /// </summary>
    public int count;
    public int realCount;

    [HideInInspector]
    public float waitDuration = 4;
}
