/// <summary>
/// Three plain enums; ABLevelItemState uses -1 for Error, then 0 to 4.
/// </summary>
public enum AIType{
	SHORT,
	LONG
}

public enum ABLevelItemState{
	Error = -1,
	CanPlay = 0,
	NeedLoad = 1,
	NeedRelease = 2,
	NeedUpdate = 3,
	Loading = 4,
}

public enum AccelerationMode{
    MANUEL,
    AUTO,
}
