/*
 * Polls up to four joysticks through Unity's legacy Input API and keeps one ControllerPacket per
 * slot, along with a copy from the previous frame so presses can be caught on their rising edge.
 * Each Update first copies the current packets to the old ones, then reloads the joystick names
 * and fills each active slot with a reader picked by a substring match on its name. Small stick
 * values are zeroed at the end of each slot's read. Queries read one slot, or combine all active
 * slots: any slot for buttons, a clamped sum for analogs. Start has to run before Update, since it
 * allocates both packet arrays.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the state of one pad for one frame: stick and trigger axes as floats, everything else as
/// held flags.
/// </summary>
public class ControllerPacket {


	public float leftStickX;
    public float leftStickY;
    public float rightStickX;
    public float rightStickY;
    
	public bool leftAsDown;
    public bool rightAsDown;
    
    public bool butX;
    public bool butY;
    public bool butA;
    public bool butB;
    
    public bool up;
    public bool down;
    public bool left;
	public bool right;
    
    public bool leftTop;
    public float leftTrigger;
    
    public bool rightTop;
    public float rightTrigger;

	public bool pause;
	
	/// <summary>
	/// Every field is a value type, so the shallow clone is fully independent of the live packet,
	/// which is what lets the old frame's data stay fixed while the readers overwrite the current
	/// packet.
	/// </summary>
	public ControllerPacket Copy() {
        return (ControllerPacket)this.MemberwiseClone();
	}

}

public class PadController : MonoBehaviour {
	 
	/// <summary>
	/// Sizes both packet arrays and caps how many joysticks are read each frame.
	/// </summary>
	static int mMAXCONTROLLERS = 4;
	static string mVersion = "0.03";
	/// <summary>
	/// Set each Update to the smaller of Unity's joystick count and the slot count; the all-slot
	/// queries loop only this far.
	/// </summary>
	private int mActivePadCount = 0;
	private ControllerPacket[] mPadData;
	/// <summary>
	/// Holds the copies taken at the top of Update and is compared against mPadData by isPressed.
	/// </summary>
	private ControllerPacket[] mPadDataOld;
	private string[] mPadName;
	
	//known controller
	private string[] mPADS = {"NVIDIA Corporation NVIDIA Controller v01",
	                        "Controller (Wireless Gamepad F710)",
	                        "XBOX 360 For Windows",
	                        "Afterglow Gamepad for Xbox 360",
	                        "Broadcom Bluetooth HID",
	                        "ExtendedGamepad" };

	/// <summary>
	/// Gives the count found by the last Update, so it is 0 before the first frame.
	/// </summary>
	public int PadCount() {
		return mActivePadCount;
	}

	/// <summary>
	/// Returns true when the slot's name contains any entry of mPADS as a substring; e.g. a name
	/// holding "XBOX 360 For Windows" matches entry 2. It reads the name list that Update loads.
	/// </summary>
	public bool KnownPad(int id) {
		bool res = false;

		// The loop keeps going after a match; the result is the same either way.
		foreach(string pad in mPADS) {
			if(mPadName[id].Contains(pad)) {
				res = true;
			}
		}
		return res;
	}
	
	/// <summary>
	/// Fills every slot with a fresh packet so that Copy and the readers always find an object,
	/// including slots no joystick ever uses.
	/// </summary>
	void Start () {
		//initialise arrays
		mPadData = new ControllerPacket[mMAXCONTROLLERS];
		mPadDataOld = new ControllerPacket[mMAXCONTROLLERS];
		// Slots above the active count are never read again, so they keep whatever they last held.
		for(int i=0;i<mMAXCONTROLLERS;i++) {
			mPadData[i] = new ControllerPacket();
			mPadDataOld[i] = new ControllerPacket();
		}
	}
	
	/// <summary>
	/// The readers write into the existing packets in place; this is only correct because the old
	/// array was given copies first, not shared references.
	/// </summary>
	void Update () {
		//get old data for button edge detection
		for(int i=0;i<mMAXCONTROLLERS;i++) mPadDataOld[i] = mPadData[i].Copy();
		
		//get controller data
		mPadName = Input.GetJoystickNames();
		// The count follows Unity's joystick list every frame, up to the four slots. Slot i is read
		// as joystick number i + 1.
		mActivePadCount = Mathf.Min(mPadName.Length, mMAXCONTROLLERS);
		
		//read pads
		for(int i=0;i<mActivePadCount;i++) {
			// A name matching several entries is read more than once and the last read wins.
			// Unmatched pads keep their old slot values; an unplugged pad's empty name clears them.
			if(mPadName[i] == "") mPadData[i] = new ControllerPacket();
			// Entries 0, 4 and 5 use the SHIELD layout and entries 1 to 3 the XBOX 360 layout; the
			// two differ in which axes and buttons they read.
			if(mPadName[i].Contains(mPADS[0])) this.readSHIELDPAD(i);
			if(mPadName[i].Contains(mPADS[1])) this.readXBOX360(i);
			if(mPadName[i].Contains(mPADS[2])) this.readXBOX360(i);
			if(mPadName[i].Contains(mPADS[3])) this.readXBOX360(i);
			if(mPadName[i].Contains(mPADS[4]))  this.readSHIELDPAD(i);
			if(mPadName[i].Contains(mPADS[5])) this.readSHIELDPAD(i);

			// Runs even for a pad no reader matched, so its stale stick values are filtered too.
			filterAnalogs(i);
		}
	}

	/// <summary>
	/// Each stick axis whose magnitude is below 0.2 becomes 0; e.g. 0.15 turns into 0 while -0.25
	/// stays -0.25. Triggers are left unfiltered.
	/// </summary>
	void filterAnalogs(int id) {
		float DEAD_ZONE = 0.2f;
		if(Mathf.Abs(mPadData[id].leftStickX) < DEAD_ZONE) mPadData[id].leftStickX = 0;
		if(Mathf.Abs(mPadData[id].leftStickY) < DEAD_ZONE) mPadData[id].leftStickY = 0;
		if(Mathf.Abs(mPadData[id].rightStickX) < DEAD_ZONE) mPadData[id].rightStickX = 0;
		if(Mathf.Abs(mPadData[id].rightStickY) < DEAD_ZONE) mPadData[id].rightStickY = 0;

	}

	/// <summary>
	/// The joystick number is the slot plus one, so slot 0 reads "joystick 1 button 2" and axis
	/// "1_X axis"; names of that form must be defined in the project's input settings for GetAxis
	/// to read them.
	/// </summary>
	void readXBOX360(int id) {
		string idx = (id+1).ToString();
		mPadData[id].butX = Input.GetButton("joystick "+idx+" button 2")?true:false;
		mPadData[id].butY = Input.GetButton("joystick "+idx+" button 3")?true:false;
		mPadData[id].butA = Input.GetButton("joystick "+idx+" button 0")?true:false;
		mPadData[id].butB = Input.GetButton("joystick "+idx+" button 1")?true:false;
    	mPadData[id].leftTop = Input.GetButton("joystick "+idx+" button 4")?true:false;
    	mPadData[id].rightTop = Input.GetButton("joystick "+idx+" button 5")?true:false;
    
    	mPadData[id].leftAsDown = Input.GetButton("joystick "+idx+" button 8")?true:false;
    	mPadData[id].rightAsDown = Input.GetButton("joystick "+idx+" button 9")?true:false;
    
    	mPadData[id].leftStickX = Input.GetAxis(idx+"_X axis");
    	mPadData[id].leftStickY = Input.GetAxis(idx+"_Y axis");
    	mPadData[id].rightStickX = Input.GetAxis (idx+"_4th axis");
    	mPadData[id].rightStickY = Input.GetAxis (idx+"_5th axis");
    
    	// The d-pad arrives as an axis: a negative 6th axis sets left and a positive one sets
    	// right, and 0 leaves both false.
    	float d = Input.GetAxis(idx+"_6th axis");
    	mPadData[id].left = (d<0f)?true:false;
    	mPadData[id].right = (d>0f)?true:false;
    
    	float u = Input.GetAxis(idx+"_7th axis");
    	// On this layout a positive 7th axis means up, the opposite sign from the SHIELD reader.
    	mPadData[id].up = (u>0)?true:false;
    	mPadData[id].down = (u<0f)?true:false;
    
    	// Triggers are stored raw from the 9th and 10th axes, with no dead zone.
    	mPadData[id].leftTrigger = Input.GetAxis(idx+"_9th axis");
    	mPadData[id].rightTrigger = Input.GetAxis(idx+"_10th axis");
		mPadData[id].pause = Input.GetButton("joystick "+idx+" button 7")?true:false;	
	}
	
	/// <summary>
	/// Uses the same face, shoulder and stick-click buttons as the XBOX 360 reader, but reads the
	/// right stick from the 3rd and 4th axes, the d-pad from the 5th and 6th, and the triggers from
	/// the 13th and 12th, with pause on button 10.
	/// </summary>
	void readSHIELDPAD(int id) {
		string idx = (id+1).ToString();
		mPadData[id].butX = Input.GetButton("joystick "+idx+" button 2")?true:false;
		mPadData[id].butY = Input.GetButton("joystick "+idx+" button 3")?true:false;
		mPadData[id].butA = Input.GetButton("joystick "+idx+" button 0")?true:false;
		mPadData[id].butB = Input.GetButton("joystick "+idx+" button 1")?true:false;
    	mPadData[id].leftTop = Input.GetButton("joystick "+idx+" button 4")?true:false;
    	mPadData[id].rightTop = Input.GetButton("joystick "+idx+" button 5")?true:false;
    
    	mPadData[id].leftAsDown = Input.GetButton("joystick "+idx+" button 8")?true:false;
    	mPadData[id].rightAsDown = Input.GetButton("joystick "+idx+" button 9")?true:false;
    
    	mPadData[id].leftStickX = Input.GetAxis(idx+"_X axis");
    	mPadData[id].leftStickY = Input.GetAxis(idx+"_Y axis");
    	mPadData[id].rightStickX = Input.GetAxis (idx+"_3rd axis");
    	mPadData[id].rightStickY = Input.GetAxis (idx+"_4th axis");
    
    	float d = Input.GetAxis(idx+"_5th axis");
    	mPadData[id].left = (d<0f)?true:false;
    	mPadData[id].right = (d>0f)?true:false;
    
    	float u = Input.GetAxis(idx+"_6th axis");
    	// On this layout a negative 6th axis means up.
    	mPadData[id].up = (u<0)?true:false;
    	mPadData[id].down = (u>0f)?true:false;
    
    	mPadData[id].leftTrigger = Input.GetAxis(idx+"_13th axis");
    	mPadData[id].rightTrigger = Input.GetAxis(idx+"_12th axis");
		mPadData[id].pause = Input.GetButton("joystick "+idx+" button 10")?true:false;
	}

	/// <summary>
	/// Builds two lines of text for one slot: a 1 or 0 for each held button through isDown, then
	/// the analog values through getAnalog, so the sticks are shown after the dead zone.
	/// </summary>
	private string DebugPadData(int id) {
		string str = " ";
		str += "X:"+(this.isDown(id,ControllerButtons.BUTX)?"1":"0");
		str += " Y:"+(this.isDown(id,ControllerButtons.BUTY)?"1":"0");
		str += " A:"+(this.isDown(id,ControllerButtons.BUTA)?"1":"0");
		str += " B:"+(this.isDown(id,ControllerButtons.BUTB)?"1":"0");
		str += " L: "+(this.isDown(id,ControllerButtons.LEFT)?"1":"0");
		str += " R:"+(this.isDown(id,ControllerButtons.RIGHT)?"1":"0");
		str += " U:"+(this.isDown(id,ControllerButtons.UP)?"1":"0");
		str += " D:"+(this.isDown(id,ControllerButtons.DOWN)?"1":"0");
		str += " LT:"+(this.isDown(id,ControllerButtons.LEFTTOP)?"1":"0");
		str += " RT:"+(this.isDown(id,ControllerButtons.RIGHTTOP)?"1":"0");
		str += " LAS:"+(this.isDown(id,ControllerButtons.LAS_BUTTON)?"1":"0");
		str += " RAS:"+(this.isDown(id,ControllerButtons.RAS_BUTTON)?"1":"0");
		str += " Pause:"+(this.isDown(id,ControllerButtons.PAUSE)?"1":"0");
		str += "\n";
		
		str += "LX:"+(this.getAnalog(id,ControllerAnalogs.LEFTX)).ToString();
		str += " LY:"+(this.getAnalog(id,ControllerAnalogs.LEFTY)).ToString();
		str += " RX:"+(this.getAnalog(id,ControllerAnalogs.RIGHTX)).ToString();
		str += " RY:"+(this.getAnalog(id,ControllerAnalogs.RIGHTY)).ToString();
		str += " LTRIG:"+(this.getAnalog(id,ControllerAnalogs.LEFTTRIGGER)).ToString();
		str += " RTRIG:"+(this.getAnalog(id,ControllerAnalogs.RIGHTTRIGGER)).ToString();
		str += "\n\n";
		return str;
	}

	/// <summary>
	/// Reads buttons 0 to 19 and axes X, Y and 3rd to 13th straight from Input for the joystick in
	/// this slot, ignoring the packets, so it shows raw values whatever the layout.
	/// </summary>
	private string DebugPadUnknown(int id) {
		string idx = (id+1).ToString();
		string str = " ";
		
		str += " but0:"+(Input.GetButton ("joystick "+idx+" button 0")?"1":"0");
		str += " but1:"+(Input.GetButton ("joystick "+idx+" button 1")?"1":"0");
		str += " but2:"+(Input.GetButton ("joystick "+idx+" button 2")?"1":"0");
		str += " but3:"+(Input.GetButton ("joystick "+idx+" button 3")?"1":"0");
		str += " but4:"+(Input.GetButton ("joystick "+idx+" button 4")?"1":"0");
		str += " but5:"+(Input.GetButton ("joystick "+idx+" button 5")?"1":"0");
		str += " but6:"+(Input.GetButton ("joystick "+idx+" button 6")?"1":"0");
		str += " but7:"+(Input.GetButton ("joystick "+idx+" button 7")?"1":"0");
		str += " but8:"+(Input.GetButton ("joystick "+idx+" button 8")?"1":"0");
		str += " but9:"+(Input.GetButton ("joystick "+idx+" button 9")?"1":"0");
		str += " but10:"+(Input.GetButton ("joystick "+idx+" button 10")?"1":"0");
		str += " but11:"+(Input.GetButton ("joystick "+idx+" button 11")?"1":"0");
		str += " but12:"+(Input.GetButton ("joystick "+idx+" button 12")?"1":"0");
		str += " but13:"+(Input.GetButton ("joystick "+idx+" button 13")?"1":"0");
		str += " but14:"+(Input.GetButton ("joystick "+idx+" button 14")?"1":"0");
		str += " but15:"+(Input.GetButton ("joystick "+idx+" button 15")?"1":"0");
		str += " but16:"+(Input.GetButton ("joystick "+idx+" button 16")?"1":"0");
		str += " but17:"+(Input.GetButton ("joystick "+idx+" button 17")?"1":"0");
		str += " but18:"+(Input.GetButton ("joystick "+idx+" button 18")?"1":"0");
		str += " but19:"+(Input.GetButton ("joystick "+idx+" button 19")?"1":"0");
		str += "\n";
		
		str += " X axis:"+(Input.GetAxis(idx+"_X axis")).ToString();
		str += " Y axis:"+(Input.GetAxis(idx+"_Y axis")).ToString();
		str += " 3rd axis:"+(Input.GetAxis(idx+"_3rd axis")).ToString();
		str += " 4th axis:"+(Input.GetAxis(idx+"_4th axis")).ToString();
		str += " 5th axis:"+(Input.GetAxis(idx+"_5th axis")).ToString();
		str += " 6th axis:"+(Input.GetAxis(idx+"_6th axis")).ToString();
		str += " 7th axis:"+(Input.GetAxis(idx+"_7th axis")).ToString();
		str += " 8th axis:"+(Input.GetAxis(idx+"_8th axis")).ToString();
		str += " 9th axis:"+(Input.GetAxis(idx+"_9th axis")).ToString();
		str += "10th axis:"+(Input.GetAxis(idx+"_10th axis")).ToString();
		str += "11th axis:"+(Input.GetAxis(idx+"_11th axis")).ToString();
		str += "12th axis:"+(Input.GetAxis(idx+"_12th axis")).ToString();
		str += "13th axis:"+(Input.GetAxis(idx+"_13th axis")).ToString();
		str += "\n\n";
		return str;
	}
	
	void OnGUI() {

	}
	
	//NEW interface
	
	public bool isDown(int id, ControllerButtons b) {
		// Reports the held state from this frame's packet; ids 0 to 3 are all accepted, and a
		// button not listed falls through to false.
		switch(b) {
			case ControllerButtons.LAS_BUTTON: return (mPadData[id].leftAsDown)?true:false;
			case ControllerButtons.RAS_BUTTON: return (mPadData[id].rightAsDown)?true:false;
			case ControllerButtons.BUTX: return (mPadData[id].butX)?true:false;
			case ControllerButtons.BUTY: return (mPadData[id].butY)?true:false;
			case ControllerButtons.BUTA: return (mPadData[id].butA)?true:false;
			case ControllerButtons.BUTB: return (mPadData[id].butB)?true:false;
			case ControllerButtons.UP: return (mPadData[id].up)?true:false;
			case ControllerButtons.DOWN: return (mPadData[id].down)?true:false;
			case ControllerButtons.LEFT: return (mPadData[id].left)?true:false;
			case ControllerButtons.RIGHT: return (mPadData[id].right)?true:false;
			case ControllerButtons.LEFTTOP: return (mPadData[id].leftTop)?true:false;
			case ControllerButtons.RIGHTTOP: return (mPadData[id].rightTop)?true:false;
			case ControllerButtons.PAUSE: return (mPadData[id].pause)?true:false;
		}
		return false;
	}
	
	/// <summary>
	/// True only on the frame a button goes from up to down; a button held for three frames reports
	/// true on the first frame only.
	/// </summary>
	public bool isPressed(int id, ControllerButtons b) {
		switch(b) {
			case ControllerButtons.LAS_BUTTON: return (mPadData[id].leftAsDown && !mPadDataOld[id].leftAsDown)?true:false;
			case ControllerButtons.RAS_BUTTON: return (mPadData[id].rightAsDown && !mPadDataOld[id].rightAsDown)?true:false;
			case ControllerButtons.BUTX: return (mPadData[id].butX && !mPadDataOld[id].butX)?true:false;
			case ControllerButtons.BUTY: return (mPadData[id].butY && !mPadDataOld[id].butY)?true:false;
			case ControllerButtons.BUTA: return (mPadData[id].butA && !mPadDataOld[id].butA)?true:false;
			case ControllerButtons.BUTB: return (mPadData[id].butB && !mPadDataOld[id].butB)?true:false;
			case ControllerButtons.UP: return (mPadData[id].up && !mPadDataOld[id].up)?true:false;
			case ControllerButtons.DOWN: return (mPadData[id].down && !mPadDataOld[id].down)?true:false;
			case ControllerButtons.LEFT: return (mPadData[id].left && !mPadDataOld[id].left)?true:false;
			case ControllerButtons.RIGHT: return (mPadData[id].right && !mPadDataOld[id].right)?true:false;
			case ControllerButtons.LEFTTOP: return (mPadData[id].leftTop && !mPadDataOld[id].leftTop)?true:false;
			case ControllerButtons.RIGHTTOP: return (mPadData[id].rightTop && !mPadDataOld[id].rightTop)?true:false;
			case ControllerButtons.PAUSE: return (mPadData[id].pause && !mPadDataOld[id].pause)?true:false;
		}
		return false;
	}
	
	/// <summary>
	/// Returns this frame's value for one slot, with the sticks already through the dead zone; an
	/// analog not listed returns 0.
	/// </summary>
	public float getAnalog(int id, ControllerAnalogs c) {
		switch(c) {
			case ControllerAnalogs.LEFTX: return mPadData[id].leftStickX;
			case ControllerAnalogs.LEFTY: return mPadData[id].leftStickY;
			case ControllerAnalogs.RIGHTX: return mPadData[id].rightStickX;
			case ControllerAnalogs.RIGHTY: return mPadData[id].rightStickY;
			case ControllerAnalogs.LEFTTRIGGER: return mPadData[id].leftTrigger;
			case ControllerAnalogs.RIGHTTRIGGER: return mPadData[id].rightTrigger;
		}
		return 0;
	}

	/// <summary>
	/// True if the button is held on any active slot, and false when no pad is active.
	/// </summary>
	public bool isDown(ControllerButtons b) {
		for(int i=0;i<mActivePadCount;i++) {
			if(this.isDown(i,b)) return true;
		}
		return false;
	}

	/// <summary>
	/// True if any active slot saw the button go down this frame.
	/// </summary>
	public bool isPressed(ControllerButtons b) {
		for(int i=0;i<mActivePadCount;i++) {
			if(this.isPressed(i,b)) return true;
		}
		return false;
	}

	/// <summary>
	/// Adds the value from every active slot and clamps the sum to -1..1; e.g. left X of 0.8 and
	/// 0.5 gives 1.3, returned as 1, while 0.8 and -0.5 give 0.3.
	/// </summary>
	public float getAnalog(ControllerAnalogs c) {
		float val = 0;
		for(int i=0;i<mActivePadCount;i++) {
			val += this.getAnalog(i,c);
		}
		if(val < -1) val = -1;
		if(val > 1) val = 1;
		return val;
	}
	
}
