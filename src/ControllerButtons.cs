/// <summary>
/// The pad buttons PadController reads.
/// </summary>
public enum ControllerButtons {
	LAS_BUTTON,
	RAS_BUTTON,
	BUTX,
	BUTY,
	BUTA,
	BUTB,
	UP,
	DOWN,
	LEFT,
	RIGHT,
	LEFTTOP,
	RIGHTTOP,
	PAUSE
}

/// <summary>
/// The pad sticks and triggers PadController reads.
/// </summary>
public enum ControllerAnalogs {
	LEFTX,
	LEFTY,
	RIGHTX,
	RIGHTY,
	LEFTTRIGGER,
	RIGHTTRIGGER
}
