/// <summary>
/// Enumerations used across the game: game modes, lanes, controls, cameras, menu and game states,
/// car states, collisions, sounds, popups, tutorial steps, mini-game pieces and sign-in follow-ups.
/// With no explicit values, each member's number is its position, starting at zero.
/// </summary>
public enum GameType{
	CLASSIC,
	TIME_ATTACK,
	FREE_RIDE
}

public enum LaneType{
	ONE_WAY,
	TWOLANES
}

/// <summary>
/// The settings screen lists its control options in this same order: GYRO, BUTTONS, STEERING WHEEL,
/// joystick.
/// </summary>
public enum ControlMode{
	GYRO,
	BUTTONS,
	STEERING_WHEEL,
	JOYSTICK
}

public enum CameraMode{
	BACK,
	HOOD,
	TOP,
	CHASE,
	SLOWMOTION
}

public enum MenuState{
	PLAYNOWSCREEN,
	CARSELECT,
	LEVELSELECT,
	MODESELECT,
	INGAME
}

public enum GameStatus{
	STARTING,
	INGAME,
	PAUSED,
	GAMEOVER
}

public enum CarStatus{
	NORMAL,
	SMALL_HIT,
	CRASHED,
	BLINKING
}

public enum CollisionType{
	NONE,
	FRONT,
	BACK,
	LEFT,
	RIGHT
}

public enum AudioType{
	UI_CLICK,
	UI_POPUP,
	UI_PURCHASE,
	UI_HIGHSCORE,
	UI_CLOCK,
	UI_MINIGAMETICK,
	UI_SMALL_WIN,
	UI_MEDIUM_WIN,
	UI_BIG_WIN,
	UI_TICKET_SMALL,
	UI_TICKET_BIG,
	UI_CAR_WIN,
	UI_TIRE_WIN,
	COIN_COUNTING,
	CRASH,
	HIT,
	MUZZLE,
	NEAR_PASS,
	SKID
}

public enum PopupButtonColor{
	YELLOW,
	GRAY
}

/// <summary>
/// TriggerType declares no members, so only its default value zero can be held.
/// </summary>
public enum TriggerType{
}

public enum TutorialStep{
	CLOSED,
	HIGHSPEED,
	SLOWMOTION
}

public enum NotificationType{
	OPPOSITE_DIRECTION
}

public enum MiniGamePieceType{
	COIN,
	TICKET,
	CAR,
	TIRE
}

public enum TaskAfterSignIn{
	NONE,
	DISPLAYQUEST,
	DISPLAYLEADERBOARDS,
	DISPLAYACHIEVEMENTS
}

/// <summary>
/// Global-namespace types are found before types imported with using, so code that imports
/// UnityEngine and writes CameraType gets this enum.
/// </summary>
public enum CameraType{
	NONE,
	PLAYNOW,
	GARAGE,
	TIRE,
	PICKER,
	PLATE
}
