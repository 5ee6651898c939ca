/*
 * Runs a ticket-paid prize wheel: a leftward drag or the swipe button calls startMovement, which
 * spends a ticket, draws a weighted prize, and sets a spin target and duration. Update then moves
 * the strip of pieces along wheelAnimation until spinEndTime, plays tick sounds and mirrors the
 * bottom pin onto the top pin. When the spin ends, displayResult pays out whatever activePiece
 * holds and darkens the screen. The piece then calls fadeOutBG, which rewinds the strip and clears
 * isBusy so another spin is allowed. The reward helpers are static so MiniGamePiece can reach
 * them, and they share unlockedCarModel and unlockedTireModel with it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MiniGameController : MonoBehaviour {
    public Transform container;
    public Text freeTicketLabel;
    public RectTransform pieces;
    public Transform topPin;
    public Transform bottomPin;
    public Vector3 bottomPinOffset;
    public float bottomPinRotationOffset;
    public bool topPinShouldSound = false;
    public float nextPinSoundTime;
    public Color[] colors;
    /// <summary>
    /// Width of one full cycle of the piece strip. The spin position is taken modulo this value so
    /// the strip wraps around.
    /// </summary>
    public float totalLength;
    /// <summary>
    /// Prize table for the draw. realCount is the weight of each entry, and type plus amount must
    /// match a child MiniGamePiece for a draw to land on it.
    /// </summary>
    public MiniGamePieceData[] pieceDatas;
    public float topSpeed;
    public Image fadeSprite;
    public GameObject coinRain7Seconds;
    public GameObject coinRain3Seconds;
    public GameObject confettiRain2Seconds;
    /// <summary>
    /// Held from startMovement until fadeOutBGAnimation finishes. While it is set, back, swipe and
    /// new spins are ignored.
    /// </summary>
    public bool isBusy;
    /// <summary>
    /// Time.time at spin start, or 0 when no spin is running. Update treats any value above 0 as an
    /// active spin.
    /// </summary>
    public float hasStartedSpinning;
    public float totalSpinDuration;
    public float spinEndTime;
    /// <summary>
    /// Only sets the stopping position. The reward paid is whatever activePiece holds when the spin
    /// ends.
    /// </summary>
    public MiniGamePiece winningPiece;
    public float currentWheelVelocity;
    public float finalPos;
    public float startPos;
    public float originalFixedDeltaTime;
    public Text ticketCountLabel;
    /// <summary>
    /// Maps normalized spin time (0 to 1) to the fraction of the distance travelled. It is sampled
    /// in Update.
    /// </summary>
    public AnimationCurve wheelAnimation;

    public string tickets_id;
    private bool isSwipeStarted;

    private Rigidbody2D piecesRB;
    /// <summary>
    /// Set by MiniGamePiece.OnTriggerEnter2D and read when the spin ends to decide the payout.
    /// </summary>
    public static MiniGamePiece activePiece;
    public static bool isOpen;
    public static CarTire unlockedTireModel;

    /// <summary>
    /// Horizontal drag deltas from the last up to 10 frames of a swipe, oldest first.
    /// </summary>
    private List<float> lastSpeeds;
    private static MiniGameController _instance;
    private float swipeStartWorldPosX;
    public static CarData unlockedCarModel;
    private float swipeStartTransformPosX;

    public GameObject ContainTickets;

    /// <summary>
    /// Ignored during a spin or a result display, so the screen can't be left before isBusy is
    /// cleared.
    /// </summary>
    public void buttonBackClicked() {
        if (isBusy) {
            return;
        }
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        hide();
        MenuController.instance.displayActiveScreen();
        MenuSoundController.startMenuMusic();
    }
    IEnumerator hideLoading()
    {
        yield return new WaitForSeconds(1f);
        LoadingController.hide();
    }
    public void TicketsAddClick()
    {
    }
    /// <summary>
    /// Shows the loading overlay, credits 10 tickets through DataController.ticketsadd, and hides
    /// the overlay one second later through hideLoading.
    /// </summary>
    public void buttonBuyTicketsClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        LoadingController.display();
        DataController.instance.ticketsadd(10);
        StartCoroutine(hideLoading());
    }


    public void buttonSwipeClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        startMovement();
    }

    /// <summary>
    /// Static so a result card can call it. It relies on displayResult having set unlockedCarModel.
    /// </summary>
    public static void buttonViewCarClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        instance.hide();
        MenuController.instance.displaySelectedCarModelInGarage(unlockedCarModel.model);
    }

    /// <summary>
    /// Sets the won rim as the car's selected tire before opening the garage on that car.
    /// </summary>
    public static void buttonViewTireClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        instance.hide();
        ApplicationController.getCarWithModel(unlockedCarModel.model).lastSelectedTire = unlockedTireModel;
        MenuController.instance.displaySelectedCarModelInGarage(unlockedCarModel.model);
    }

    /// <summary>
    /// Picks a prize with chance proportional to realCount, then finds a matching piece on the
    /// wheel. For example, entries with realCount 3 and 1 give 75% and 25%. Returns null when no
    /// child piece matches the drawn type and amount.
    /// </summary>
    MiniGamePiece chooseWinningPiece() {
        List<MiniGamePieceData> tempDatas = new List<MiniGamePieceData>();
        for (int i = 0; i < pieceDatas.Length; i++) {
            for (int j = 0; j < pieceDatas[i].realCount; j++) {
                tempDatas.Add(pieceDatas[i]);
            }
        }

        MiniGamePieceData wonPieceData = tempDatas[Random.Range(0, tempDatas.Count)];

        // A Fisher–Yates shuffle of the child pieces, so when several pieces share a prize, a
        // random one becomes the target.
        MiniGamePiece[] childPieces = GetComponentsInChildren<MiniGamePiece>();
        for (int i = 0; i < childPieces.Length; i++) { // swap them
            int index = Random.Range(i, childPieces.Length);
            MiniGamePiece temp = childPieces[i];
            childPieces[i] = childPieces[index];
            childPieces[index] = temp;
        }

        for (int i = 0; i < childPieces.Length; i++) {
            MiniGamePiece piece = childPieces[i];
            if (piece.data.type == wonPieceData.type && piece.data.amount == wonPieceData.amount) {
                return piece;
            }
        }

        return null;
    }

    /// <summary>
    /// Turns off the garage camera while the wheel is shown. hide turns it back on.
    /// </summary>
    public void display() {
        GarageCameraController.instance.GetComponent<Camera>().enabled = false;
        isOpen = true;
        container.gameObject.SetActive(true);
        SharedMenusController.instance.displayMiniGameBG();
        MenuSoundController.stopMenuMusic();
        MenuSoundController.startMiniGameMusic();
    }
    
    /// <summary>
    /// StartCoroutine runs this synchronously up to the first yield, so clearing hasStartedSpinning
    /// here stops Update from starting it again on the next frame.
    /// </summary>
    IEnumerator displayResult() {
        MenuSoundController.stopMiniGameMusic(true);

        hasStartedSpinning = 0;
        yield return new WaitForSeconds(1);
        fadeSprite.enabled = true;
        fadeSprite.color = new Color(1, 1, 1, 0);
        // Pays out the piece under the trigger, which may differ from winningPiece if the final
        // random offset stops the strip elsewhere.
        activePiece.scaleAndDisplay();

        if (activePiece.data.particleGO != null) {
            activePiece.data.particleGO.SetActive(true);
        }

        if (activePiece.data.type == MiniGamePieceType.COIN) {
            // Sets the coin animation length to the piece's waitDuration before the coin total
            // changes.
            SharedMenusController.coinChangeAnimationDuration = activePiece.data.waitDuration;
            DataController.instance.coins += activePiece.data.amount;
        }
        else if (activePiece.data.type == MiniGamePieceType.TICKET) {
            DataController.instance.tickets += activePiece.data.amount;
        }
        else if (activePiece.data.type == MiniGamePieceType.CAR) {
            // The first car in list order that isn't purchased. If every car is owned, the last
            // car is used instead.
            unlockedCarModel = getNextLockedCar();
            DataController.instance.setCarPurchased(unlockedCarModel.model, true);
            DataController.instance.lastSelectedCarIndex = unlockedCarModel.index;
        }
        else if (activePiece.data.type == MiniGamePieceType.TIRE) {
            // The rim goes to a random owned car. getRandomLockedTireForCar then picks a rim not
            // yet owned for that car.
            unlockedCarModel = getRandomUnlockedCar();
            unlockedTireModel = getRandomLockedTireForCar(unlockedCarModel);
            DataController.instance.lastSelectedCarIndex = unlockedCarModel.index;
            DataController.instance.setLastSelectedTiresForCar(unlockedCarModel.model, unlockedTireModel.index);
            DataController.instance.setGarageItemPurchased(unlockedCarModel.model, unlockedTireModel);
        }


        // Darkens the screen over 0.5 s. Alpha rises from 0 to about 0.5, because alpha equals the
        // seconds elapsed.
        float startTime = Time.time;
        while (startTime + 0.5f > Time.time) {
            fadeSprite.color = new Color(0, 0, 0, Time.time - startTime);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Called by MiniGamePiece once a result is dismissed. startMusic is false when leaving for the
    /// garage.
    /// </summary>
    public static void fadeOutBG(bool startMusic) {
        instance.StartCoroutine(instance.fadeOutBGAnimation(startMusic));
    }

    IEnumerator fadeOutBGAnimation(bool startMusic) {
        float startTime = Time.time;
        while (startTime + 0.5f > Time.time) {
            // Reverses the darkening. Alpha goes from 0.5 down to 0 over 0.5 s.
            fadeSprite.color = new Color(0, 0, 0, 0.5f + startTime - Time.time);
            yield return new WaitForEndOfFrame();
        }

        fadeSprite.enabled = false;

        // Tweens the strip back to anchored x = 0 so the next spin starts from the same place.
        Go.to(pieces, 0.5f, new GoTweenConfig()
            .anchoredPosition(new Vector2(0, 0), false)
            .setEaseType(GoEaseType.CircInOut));

        yield return new WaitForSeconds(0.5f);

        coinRain3Seconds.SetActive(false);
        coinRain7Seconds.SetActive(false);
        confettiRain2Seconds.SetActive(false);

        // Clears the spin lock only after the strip has returned. This is the point where a new
        // spin is accepted.
        isBusy = false;

        if (startMusic) {
            MenuSoundController.startMiniGameMusic();
        }
    }

    public static CarData getNextLockedCar() {
        foreach (CarData data in ApplicationController.instance.cars) {
            if (!data.isPurchased) {
                return data;
            }
        }

        return ApplicationController.instance.cars[ApplicationController.instance.cars.Count - 1];
    }

    /// <summary>
    /// Returns a random rim the car doesn't own yet. If all are owned, it returns the car's last
    /// available rim.
    /// </summary>
    public static CarTire getRandomLockedTireForCar(CarData car) {
        List<CarTire> lockedTires = new List<CarTire>();
        foreach (CarTire tire in car.availableTires) {
            if (!DataController.instance.isGarageItemPurchased(car.model, tire)) {
                lockedTires.Add(tire);
            }
        }

        if (lockedTires.Count == 0) {
            return car.availableTires[car.availableTires.Length - 1];
        }
        else {
            return lockedTires[Random.Range(0, lockedTires.Count)];
        }
    }

    /// <summary>
    /// A purchased car is added once for each rim it owns, so a car with three owned rims is three
    /// times as likely as one with a single rim. With no match, it falls back to the first car.
    /// </summary>
    public static CarData getRandomUnlockedCar() {
        List<CarData> unlockedCars = new List<CarData>();
        foreach (CarData car in ApplicationController.instance.cars) {
            if (car.isPurchased) {
                foreach (CarTire tire in car.availableTires) {
                    if (DataController.instance.isGarageItemPurchased(car.model, tire)) {
                        unlockedCars.Add(car);
                    }
                }
            }
        }
        
        if (unlockedCars.Count == 0) {
            return ApplicationController.instance.cars[0];
        }
        else {
            return unlockedCars[Random.Range(0, unlockedCars.Count)];
        }
    }

    public void hide() {
        MenuSoundController.stopMiniGameMusic(false);

        GarageCameraController.instance.GetComponent<Camera>().enabled = true;
        isOpen = false;

        SharedMenusController.instance.hideMiniGameBG();
        container.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pairs with OnEnable so the label handler is only subscribed while this component is enabled.
    /// </summary>
    void OnDisable() {
        DataController.ticketsChanged -= ticketsChanged;

    }

    void OnEnable() {
        DataController.ticketsChanged += ticketsChanged;
    }

    /// <summary>
    /// Both helpers grant exactly one ticket. The int parameter is not used.
    /// </summary>
    void GetFreeTicket(int ticket)
    {
        DataController.instance.ticketsadd(1);


    }
    void GetFreeTicket_GP()
    {
        DataController.instance.ticketsadd(1);


    }
    // Use this for initialization
    void Start()
    {
        ticketCountLabel.text = DataController.instance.tickets.ToString();
        piecesRB = pieces.gameObject.GetComponent<Rigidbody2D>();
        // Stored at start and not changed anywhere in this class.
        originalFixedDeltaTime = Time.fixedDeltaTime;
        lastSpeeds = new List<float>();
    }

    public void startMovement() {
        if (isBusy) {
            return;
        }

        // With no tickets, opens the ticket popup with the localized message and snaps the strip
        // back to where the drag began.
        if (DataController.instance.tickets < 1)
        {

            isSwipeStarted = false;
            Ticketspop.instance.des.text =ScriptLocalization.noticketsleft;
            Ticketspop.instance.container.SetActive(true);
            pieces.GetComponent<RectTransform>().localPosition = Vector3.zero;
        }
        else
        {
            isBusy = true;
            DataController.instance.tickets--;

            float sum = 0;
            foreach (float speed in lastSpeeds) {
                sum += speed;
            }

            // Average of the recent drag deltas, clamped to the range -12 to -1.
            float avgSpeed = 0;
            if (lastSpeeds.Count > 0) {
                avgSpeed = sum / lastSpeeds.Count;
                avgSpeed = Mathf.Clamp(avgSpeed, -12, -1);
            }

            topSpeed = Random.Range(-12f, -8f);

            hasStartedSpinning = Time.time;
            // Each spin lasts a random 11 to 14 s. spinEndTime is the absolute time at which
            // Update hands over to displayResult.
            totalSpinDuration = Random.Range(11f, 14f);
            spinEndTime = hasStartedSpinning + totalSpinDuration;

            winningPiece = chooseWinningPiece();
            startPos = pieces.anchoredPosition.x;
            // The target is the winning piece's x plus as many whole strip lengths as fit in
            // 10000, plus a random offset from -94 to 120. For example, with totalLength 2000 this
            // adds 5 × 2000 = 10000, so the strip travels five full cycles before reaching the
            // piece.
            finalPos = winningPiece.transform.localPosition.x + totalLength * Mathf.FloorToInt(10000 / totalLength) + Random.Range(-94f, 120f);
        }
    }

    void ticketsChanged() {
        ticketCountLabel.text = DataController.instance.tickets.ToString();
    }

    // Update is called once per frame
    void Update() {
        // All input and animation pause while the ticket popup is open.
        if (!isTicketPopupOpen)
        {
            if (isOpen)
            {

                if (!(isBusy))
                {
                    // Records the strip's world x and the pointer's world x at press. Later frames
                    // measure the drag from these two values.
                    if (Input.GetMouseButtonDown(0))
                    {
                        isSwipeStarted = true;
                        swipeStartTransformPosX = pieces.transform.position.x;
                        swipeStartWorldPosX = MenuController.instance.menuCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1.247f)).x;

                    }
                    else if (isSwipeStarted && Input.GetMouseButton(0))
                    {
                        float delta = MenuController.instance.menuCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1.247f)).x - swipeStartWorldPosX;
                        lastSpeeds.Add(delta);
                        if (lastSpeeds.Count > 10)
                        {
                            lastSpeeds.RemoveAt(0);
                        }

                        // Only leftward drags move the strip. Rightward drags are recorded but
                        // leave the strip where it is.
                        if (delta < 0)
                        {
                            pieces.transform.position = new Vector3(delta + swipeStartTransformPosX, pieces.transform.position.y, pieces.transform.position.z);
                        }

                    }
                    else if (Input.GetMouseButtonUp(0))
                    {
                        isSwipeStarted = false;
                    }
                    if (isSwipeStarted == true)
                    {

                        // Dragging the strip more than 100 units left starts a spin. isBusy then
                        // blocks further drag handling.
                        if (pieces.anchoredPosition.x < -100)
                        {
                            startMovement();
                        }

                    }
                }
                if (hasStartedSpinning > 0)
                {
                    if (Time.time < spinEndTime)
                    {
                        float lastPos = pieces.anchoredPosition.x;
                        // Position is curve(t) × -(finalPos + startPos) + startPos, wrapped by
                        // totalLength. For example, with startPos 0, finalPos 10050, curve 0.5 and
                        // totalLength 2000, -5025 % 2000 gives -1025, since C# keeps the sign of
                        // the dividend.
                        pieces.anchoredPosition = new Vector2(
                                                    (wheelAnimation.Evaluate((Time.time - hasStartedSpinning) / totalSpinDuration) * (-1) * (finalPos + startPos) + startPos) % totalLength,
                                                    pieces.anchoredPosition.y);
                        // Pixels per second, positive while the strip moves left.
                        currentWheelVelocity = (lastPos - pieces.anchoredPosition.x) / Time.deltaTime;
                    }
                    else
                    {
                        StartCoroutine(displayResult());
                    }

                    // When slow, a tick plays each time the top pin swings past 200 to 350 degrees
                    // and back near 0. When fast, ticks are timed instead.
                    if (currentWheelVelocity < 500)
                    {
                        if (!topPinShouldSound)
                        {
                            if (topPin.localEulerAngles.z > 200 && topPin.localEulerAngles.z < 350)
                            {
                                topPinShouldSound = true;
                            }
                        }

                        if (topPinShouldSound)
                        {
                            if (topPin.localEulerAngles.z < 20 || topPin.localEulerAngles.z > 350)
                            {
                                topPinShouldSound = false;
                                MenuSoundController.instance.playFromPool(AudioType.UI_MINIGAMETICK);
                            }
                        }
                    }
                    else
                    {
                        if (nextPinSoundTime < Time.time)
                        {
                            MenuSoundController.instance.playFromPool(AudioType.UI_MINIGAMETICK);
                            // The interval shrinks as speed rises. At a velocity of 1000 the next
                            // tick is about 0.23 s away.
                            nextPinSoundTime = Time.time + 234.3f / currentWheelVelocity;
                        }
                    }

                }
                // The bottom pin mirrors the top pin vertically: y, rotation and scale are
                // negated, then bottomPinOffset is added.
                bottomPin.localPosition = new Vector3(topPin.localPosition.x, -topPin.localPosition.y, topPin.localPosition.z) + bottomPinOffset;
                bottomPin.localEulerAngles = -topPin.localEulerAngles;
                bottomPin.localScale = -topPin.localScale;

            }
        }
    }

    /// <summary>
    /// Lazily found with FindObjectOfType on first use, then cached.
    /// </summary>
    public static MiniGameController instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<MiniGameController>();
            }
            return _instance;
        }
    }
    /// <summary>
    /// True while the ticket popup's container is active.
    /// </summary>
    public bool isTicketPopupOpen
    {
        get
        {
            return Ticketspop.instance.container.activeSelf;
        }
    }
}
