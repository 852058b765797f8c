/*
 * Runs a line-based scene script inside Unity. On each frame, sequencer moves to the next line
 * unless something is still busy. It has tvmlparser turn that line into a Doit, and trigger
 * dispatches the Doit by event and command name to the character, camera, light, set, prop, sound,
 * drawing, movie and other components on the same GameObject. A command that asks to wait turns on
 * an async flag on its target, and waiting polls those flags every frame to hold the line.
 * Interrupt scripts save the running script and line by depth and restore them when they end;
 * initialize must run before playScript.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Unity adds each listed component when this one is added to a GameObject in the editor.
/// ComponentChecker repeats most of the check when LoadComponents runs, so components missing at
/// run time are added before they are fetched.
/// </summary>
[RequireComponent(typeof(TTS))]
[RequireComponent(typeof(TSubtitle))]
[RequireComponent(typeof(TSuper))]
[RequireComponent(typeof(tvmlparser))]
[RequireComponent(typeof(TDirect))]
[RequireComponent(typeof(TDrawingDB))]
[RequireComponent(typeof(TSoundDB))]
[RequireComponent(typeof(TMovieDB))]
[RequireComponent(typeof(TPropDB))]
[RequireComponent(typeof(TSetDB))]
[RequireComponent(typeof(TLightDB))]
[RequireComponent(typeof(TAutomation))]
[RequireComponent(typeof(TCameraDB))]
[RequireComponent(typeof(TMocap))]
[RequireComponent(typeof(TPose))]
[RequireComponent(typeof(TCharacterDB))]
public class tvmlengine : MonoBehaviour {
	
	// -------------------------------------------------
	//  public Members / Setting value
	// -------------------------------------------------
	
	[HideInInspector]
	public tvmlparser		parser;
	/// <summary>
	/// The command parsed from the current line. sequencer overwrites it each time it reads a line,
	/// and it is null when the parser produced no command for that line.
	/// </summary>
	public Doit doit;
	
	/// <summary>
	/// Lines of the script now running, main or interrupt, split at each newline character.
	/// sequencer indexes it with linenumber, and the interrupt methods swap it for the interrupting
	/// script.
	/// </summary>
	private string[]		tvmlscriptarray;
	[HideInInspector]
	public bool 			flagplay;
	[HideInInspector]
	public bool 			flagwait;
	[HideInInspector]
	public int 				linenumber;
	/// <summary>
	/// Stack of suspended scripts for nested interrupts, indexed by depth. Slot n holds the script
	/// that was running when depth n was entered. Slot 0 is never written, because the depth is
	/// raised before the save.
	/// </summary>
	private string		[][]tvmlscriptarrayEsc;
	/// <summary>
	/// The main script's lines, kept so that returnToMainScript, a type 3 interrupt and the end of
	/// the outermost type 1 interrupt can switch back to the main script from any depth.
	/// </summary>
	private string		[]	maintvmlscriptarrayEsc;
	/// <summary>
	/// Besides the two values named beside it, 2 is set by interruptScriptThenIdling and means stop
	/// when the script ends. 3 is set by interruptScriptThenReturnToMain and means resume the main
	/// script when it ends. sequencer picks its end-of-script branch from this value.
	/// </summary>
	public int flagIntrrType;			// value 0 means original. 1 means Interrupt.
	/// <summary>
	/// Current nesting depth, 0 while the main script runs. interruptScript raises it by one, up to
	/// the cap. The idling and return-to-main variants set it straight to 1, and every return to
	/// the main script sets it to 0.
	/// </summary>
	public int flagIntrrDepth; 
	/// <summary>
	/// -1 from initialize until a script is started, 1 while the main script runs, 0 while any
	/// interrupt runs. Every interrupt method and returnToMainScript return at once on -1, and
	/// returnToMainScript also returns on 1.
	/// </summary>
	public int flagMainScript;			// Script is blong to Main or Depth
	/// <summary>
	/// Line to resume at for each depth from 2 up. An interrupt entered at depth 1 stores its line
	/// in mainlinenumberIntrr instead, and the depth-0 restore in sequencer overrides whatever slot
	/// 1 holds.
	/// </summary>
	public int[]			linenumberIntrr;
	/// <summary>
	/// Last main-script line that ran before an interrupt began. Because sequencer increments
	/// before it reads, play resumes at the line after this one.
	/// </summary>
	public int				mainlinenumberIntrr;
	/// <summary>
	/// The interrupt type each depth returns to when the interrupt above it ends.
	/// </summary>
	public int[]			flagIntrrTypeIntrr;

	/// <summary>
	/// Size of the three per-depth arrays, set to 128 in Awake just before they are allocated.
	/// Changing it after Awake does not resize the arrays.
	/// </summary>
	public int				maxnumberofinterrptnesting;
	
	/// <summary>
	/// These component references are static, so every tvmlengine in the scene shares them. Each
	/// LoadComponents call overwrites them with the components of its own GameObject.
	/// </summary>
	public static TCharacterDB		characterdb;
	public static TPose				posedb;
	public static TMocap			mocapdb;
	public static TCameraDB			cameradb;
	public static TAutomation 		automation;
	public static TLightDB 			lightdb;
	public static TSetDB 			setdb;
	public static TPropDB 			propdb;
	public static TSoundDB 			sounddb;
	public static TDrawingDB 		drawingdb;
	/// <summary>
	/// Name and URL entries added by the prop attachurl command, at most one per prop name.
	/// initialize creates a new list and reset clears it.
	/// </summary>
	public List<PropEvent>			propeventdb;
	public static TMovieDB 			moviedb;
	public static TFilePath 		tfilepath;

	[HideInInspector]
	private bool					firstLoad = false;
	private bool					initialized = false;
	/// <summary>
	/// Set only when initialize has to create the default camera. The cgenv bgcolor command paints
	/// this camera's background, and uses the camera database's active camera when this is null.
	/// </summary>
	private TCamera                 m_ActiveCamera = null;
    /// <summary>
    /// Last set made current by the set change command. initialize does not clear it.
    /// </summary>
    private TSet                    m_ActiveSet = null;
    /// <summary>
    /// Stored by the camera autoswitching command and read back only through
    /// getCameraAutoswitchingSwitch. initialize turns it off.
    /// </summary>
    private bool                    m_CameraAutoswitching = false;
	
	[HideInInspector]
	public TDirect					directcommand;
	[HideInInspector]
	public TSuper					supercommand;

    /// <summary>
    /// Skip mode, switched by the direct skipscript command. Most commands pass it on to the target
    /// object. talk, talkfile, direct wait, and sound and movie playback commands are dropped while
    /// it is on.
    /// </summary>
    private bool                    m_SkipScript = false;
    /// <summary>
    /// Set by stepForwardLine and consumed by the next call to waiting. That call then returns
    /// false once, no matter what is still busy.
    /// </summary>
    private bool flagstepforward = false;


    /// <summary>
    /// Caption attributes. SetCaptionOn fills them with defaults, and the direct setcaption command
    /// overwrites them; both pass them to the subtitle component.
    /// </summary>
    private SubtitleAttribute SubtitleAttributeValue;
    private TSubtitle SubtitleObject;
    /// <summary>
    /// Text queued by talk or talkfile for the subtitle. UpdateSubtitle sends it on the same
    /// frame's Update and empties it, so each caption is sent once.
    /// </summary>
    private string DialogToSubtitle;
    /// <summary>
    /// Value of linenumber when the last caption was sent. UpdateSubtitle compares it with the
    /// current line to tell that the script has moved on.
    /// </summary>
    private int PreviousLineNumber;
    private SetTextAtrribute m_SetTextAtrribute;
    /// <summary>
    /// Name of the camera initialize creates when none by that name exists. It is placed at x 0, y
    /// 1, z 2, turned 180 degrees about y, with a vertical angle of 50.
    /// </summary>
    private string defaultCameraName = "Acam";
    /// <summary>
    /// Gate for UpdateSubtitle in Update. reset sets it true again.
    /// </summary>
    private bool SETCAPTION_ON = true;

    /// <summary>
    /// Unity layer name given to this GameObject and passed to each database in initialize. It is
    /// serialized so it can be chosen in the Inspector.
    /// </summary>
    [SerializeField]
    private string UnitySystemLayner = "Default";

    /// <summary>
    /// First makes sure the needed components exist, then stores them in the static and instance
    /// fields. Awake and initialize both call it, so the references are fetched again every time
    /// the engine is reset.
    /// </summary>
    void LoadComponents() {
		this.ComponentChecker();
		characterdb = GetComponent<TCharacterDB>();
		mocapdb = GetComponent<TMocap>();
		cameradb = GetComponent<TCameraDB>();
		automation = GetComponent<TAutomation>();
		lightdb = GetComponent<TLightDB>();
		setdb = GetComponent<TSetDB>();
		propdb = GetComponent<TPropDB>();
		moviedb = GetComponent<TMovieDB>();
		sounddb = GetComponent<TSoundDB>();
		drawingdb = GetComponent<TDrawingDB>();
		directcommand = GetComponent<TDirect>();
		parser = GetComponent<tvmlparser>();
		supercommand = GetComponent<TSuper>();
		SubtitleObject = GetComponent<TSubtitle>();
        tfilepath = GetComponent<TFilePath>();
    }

    /// <summary>
    /// Adds each component this engine depends on when GetComponent finds none. The lookups in
    /// LoadComponents then find a component for each type checked here.
    /// </summary>
    private void ComponentChecker(){
		if(GetComponent<TCharacterDB>() == null){
			this.gameObject.AddComponent<TCharacterDB>();
		}

		if(GetComponent<TMocap>() == null){
			this.gameObject.AddComponent<TMocap>();
		}

		if(GetComponent<TCameraDB>() == null){
			this.gameObject.AddComponent<TCameraDB>();
		}

		if(GetComponent<TAutomation>() == null){
			this.gameObject.AddComponent<TAutomation>();
		}

		if(GetComponent<TLightDB>() == null){
			this.gameObject.AddComponent<TLightDB>();
		}

		if(GetComponent<TSetDB>() == null){
			this.gameObject.AddComponent<TSetDB>();
		}
		if(GetComponent<TPropDB>() == null){
			this.gameObject.AddComponent<TPropDB>();
		}

		if(GetComponent<TMovieDB>() == null){
			this.gameObject.AddComponent<TMovieDB>();
		}

		if(GetComponent<TSoundDB>() == null){
			this.gameObject.AddComponent<TSoundDB>();
		}

		if(GetComponent<TDrawingDB>() == null){
			this.gameObject.AddComponent<TDrawingDB>();
		}

		if(GetComponent<TDirect>() == null){
			this.gameObject.AddComponent<TDirect>();
		}

		if(GetComponent<tvmlparser>() == null){
			this.gameObject.AddComponent<tvmlparser>();
		}

		if(GetComponent<TSuper>() == null){
			this.gameObject.AddComponent<TSuper>();
		}

		if(GetComponent<TSubtitle>() == null){
			this.gameObject.AddComponent<TSubtitle>();
		}
	}

    /// <summary>
    /// Runs once when Unity loads the component. It clears Unity's cache, stores the components and
    /// allocates the per-depth interrupt arrays. initialize still has to be called before a script
    /// can be played.
    /// </summary>
    private void Awake()
	{
		// Caching.CleanCache deletes the asset bundles Unity has cached for this application, so
		// every run starts with an empty cache.
		Caching.CleanCache();


		LoadComponents ();

		// The three arrays below share this size. Depth 0 is the main script and never uses a
		// slot, so interrupts can nest up to depth 127.
		maxnumberofinterrptnesting = 128;
		tvmlscriptarrayEsc = new string[maxnumberofinterrptnesting][];
		linenumberIntrr = new int[maxnumberofinterrptnesting];
		flagIntrrTypeIntrr = new int[maxnumberofinterrptnesting];
	}
	
	/// <summary>
	/// Moves the script forward at most one line per frame, then sends any caption that the line
	/// queued.
	/// </summary>
	private void Update()
    {
		this.sequencer();
        if(SETCAPTION_ON) UpdateSubtitle();
	}

    /// <summary>
    /// Sends a queued caption to the subtitle component and remembers the line it came from. After
    /// that, LineNumberListner(1) is called on every frame once linenumber has passed that line,
    /// until the next caption resets PreviousLineNumber.
    /// </summary>
    private void UpdateSubtitle()
    {
        if (!string.IsNullOrEmpty(DialogToSubtitle))
        {
            SubtitleObject.SetDialog(DialogToSubtitle);
            PreviousLineNumber = this.linenumber;
            this.DialogToSubtitle = string.Empty;
        }

        if (PreviousLineNumber > 0 && (PreviousLineNumber < this.linenumber))
        {
            SubtitleObject.LineNumberListner(1);
        }
    }

    /// <summary>
    /// Prepares the engine for a new script. It clears skip mode, the active camera and
    /// autoswitching, fetches components, initializes the databases, restores the default captions,
    /// makes sure the default camera exists and gives every database the configured layer. reset
    /// calls it at the end, and it leaves flagMainScript at -1, so interrupts are ignored until
    /// playScript.
    /// </summary>
    public void initialize()
	{
        this.m_SkipScript = false;
        this.m_ActiveCamera = null;
        this.m_CameraAutoswitching = false;

        // A new list rather than Clear, so the prop URL entries start empty even when this is
        // called without reset.
        propeventdb = new List<PropEvent>();
		
		LoadComponents();

		SubtitleObject = GetComponent<TSubtitle>();
		
		// The databases, direct command, parser, super and subtitle components are initialized
		// only while firstLoad is false. reset sets firstLoad to false before it calls this
		// method.
		if(firstLoad==false) 
		{
			characterdb.initialize();
			mocapdb.initialize();
			cameradb.initialize();
			lightdb.initialize();
			setdb.initialize();
			propdb.initialize();
			moviedb.initialize();
			
			
			directcommand.initialize();
			parser.initialize();
			supercommand.initialize();
            SubtitleObject.Initialize();
			SetCaptionOn();
		}

        // Applied again outside the block, so the default caption settings hold whichever way the
        // block went.
        SetCaptionOn();
		
        // reset deletes all cameras, so the default camera is created again after each reset. When
        // a camera with that name already exists, m_ActiveCamera keeps the null set at the top of
        // this method.
        if (cameradb.getCameraByname(defaultCameraName) == null)
        {
            cameradb.addCamera(defaultCameraName);
            cameradb.getCameraByname(defaultCameraName).Position(0.0f, 1.0f, 2.0f, 0.0f, 180.0f, 0.0f, 50.0f);
            cameradb.getCameraByname(defaultCameraName).GetComponent<Camera>().enabled = true;
            this.m_ActiveCamera = cameradb.getCameraByname(defaultCameraName);
        }
        // Start Custome Codes
        this.gameObject.layer = LayerMask.NameToLayer(UnitySystemLayner);
        // Each database, as well as the subtitle and super components, is told the same layer name
        // that this GameObject was just given.
        cameradb.SetLayerName(UnitySystemLayner);
        characterdb.SetLayerName(UnitySystemLayner);
        lightdb.SetLayerName(UnitySystemLayner);
        drawingdb.SetLayerName(UnitySystemLayner);
        propdb.SetLayerName(UnitySystemLayner);
        setdb.SetLayerName(UnitySystemLayner);
        sounddb.SetLayerName(UnitySystemLayner);
        SubtitleObject.SetLayerName(UnitySystemLayner);
        supercommand.SetLayerName(UnitySystemLayner);
        // End Custome Codes

        flagMainScript	= -1;
	}
	
	/// <summary>
	/// Calls clearStatus on every character, camera, set, prop, movie, sound and drawing, and on
	/// the direct command. Characters, cameras, sets, props and movies are visited by id from 0 up
	/// to the database's count, and ids that return null are skipped.
	/// </summary>
	public void clearStatusAll()
	{
		for(int i=0; i<characterdb.numchar; i++) {
			TCharacter ch = characterdb.getCharacterByid(i);
			if(ch!=null) { ch.clearStatus(); }
		}
		
		for(int i=0; i<cameradb.numcam; i++) {
			TCamera c = cameradb.getCameraByid(i);
			if(c!=null) { c.clearStatus(); }
		}
		
		for(int i=0; i<setdb.numset; i++) {
			TSet s = setdb.getSetByid(i);
			if(s!=null) { s.clearStatus(); }
		}
		
		for(int i=0; i<propdb.numprop; i++) {
			TProp p = propdb.getPropByid(i);
			if(p!=null) { p.clearStatus(); }
		}
		
		for(int i=0; i<moviedb.nummovie; i++) {
			TMovie m = moviedb.getMovieByid(i);
			if(m!=null) { m.clearStatus(); }
		}
		
		foreach (TSound item in sounddb.AudioServer) {
			if(item!=null) { item.clearStatus(); }
		}

		foreach (TDrawing item in drawingdb.DrawingServer) {
			if(item!=null) { item.clearStatus(); }
		}


		directcommand.clearStatus();
	}
	
	/// <summary>
	/// Turns off the wait flags that waiting checks on every object, so actions started by the
	/// previous script no longer hold the sequencer. playScript, playScriptNoReset,
	/// returnToMainScript and every interrupt method call it when they switch scripts.
	/// </summary>
	public void clearWaiting()
	{
		for(int i=0; i<characterdb.numchar; i++) {
			TCharacter ch = characterdb.getCharacterByid(i);
			if(ch!=null) {
				ch.setTalkAsync(false);
				ch.setGazeAsync(false);
				ch.setActionAsync(false);
				ch.setOpenMouthAsync(false);
				ch.setTurnAsync(false);
				ch.setBowAsync(false);
				ch.setExpressionAsync(false);
				ch.setTalkfileAsync(false);
				ch.setLookAsync(false);
				ch.setWalkAsync(false);
				ch.setStepAsync(false);
				ch.setStopAsync(false);
				ch.setSitAsync(false);
				ch.setStandAsync(false);
				ch.setJumpAsync(false);
				ch.setPoseAsync(false);
				ch.setSequenceposeAsync(false);
				ch.setMocapAsync(false);
				ch.setMoveAsync(false);
			}
		}
		
		for(int i=0; i<cameradb.numcam; i++) {
			TCamera c = cameradb.getCameraByid(i);
			if(c!=null) {
				c.setMoveAsync(false);
				c.setCloseupAsync(false);
				c.setTwoshotAsync(false);
				c.setCatchAsync(false);
				c.setRevolveAsync(false);
			}
		}
		
		for(int i=0; i<setdb.numset; i++) {
			TSet s = setdb.getSetByid(i);
			if(s!=null) {
				s.setActionAsync(false);
				s.setOpenmodelAsync(false);
			}
		}
		
		for(int i=0; i<propdb.numprop; i++) {
			TProp p = propdb.getPropByid(i);
			if(p!=null) {
				p.setActionAsync(false);
				p.setMoveposAsync(false);
				p.setMoverotAsync(false);
				p.setMovescaleAsync(false);
				p.setOpenmodelAsync(false);
				p.setOpenimageplateAsync(false);
			}
		}
		
		for(int i=0; i<moviedb.nummovie; i++) {
			TMovie m = moviedb.getMovieByid(i);
			if(m!=null) {
				m.setMovieAsync(false);
				m.setMovieFileLoadAsync(false);
			}
		}
		
		foreach (TSound item in sounddb.AudioServer) {
			item.setPlayAsync(false);
			item.setFadeAsync(false);
		}
		
		foreach (TDrawing item in drawingdb.DrawingServer) {
			item.setMoveAsync(false);
		}
		
		// The direct command is cleared as well, because waiting also asks it through
		// GetStatusWait.
		directcommand.clearStatus();
	}

    public void playScript (string tvmlscript) {
		if(string.IsNullOrEmpty(tvmlscript)){
			return;
		}

		reset();
		tvmlscriptarray = tvmlscript.Split('\n');
		// Kept so the main script can be restored after an interrupt of any type.
		maintvmlscriptarrayEsc = tvmlscriptarray;
		flagMainScript	= 1;
		flagplay 		= true;
		flagwait 		= false;
		flagIntrrType	= 0;
		linenumber		= -1;
		flagIntrrDepth	= 0;
		clearWaiting();
	}

	/// <summary>
	/// Same steps as playScript, but without reset. Every loaded model, character, camera, set,
	/// prop and other object stays, so the new script can use what an earlier one loaded.
	/// </summary>
	public void playScriptNoReset (string tvmlscript) 
	{
		tvmlscriptarray = tvmlscript.Split('\n');
		maintvmlscriptarrayEsc = tvmlscriptarray;
		flagMainScript	= 1;
		flagplay 		= true;
		flagwait 		= false;
		flagIntrrType	= 0;
		linenumber		= -1;
		flagIntrrDepth	= 0;
		clearWaiting();
	}
	
	/// <summary>
	/// Pushes the running script and its current line and plays the given script. When it ends,
	/// sequencer pops back to the caller (flagIntrrType 1), which gets its own type back. Nesting is
	/// allowed. Past depth 127 the depth stays at 127 and that slot is written over.
	/// </summary>
	public void interruptScript(string tvmlscript)
	{
        // No script has been started since initialize, so there is nothing for an interrupt to
        // return to.
        if (flagMainScript == -1) {
            return;
        }
		flagIntrrDepth ++;

		if(flagIntrrDepth >= maxnumberofinterrptnesting) flagIntrrDepth = maxnumberofinterrptnesting-1;
		
		tvmlscriptarrayEsc[flagIntrrDepth] = tvmlscriptarray;
		tvmlscriptarray = tvmlscript.Split('\n');
		if (flagIntrrDepth == 1) {
			mainlinenumberIntrr	= linenumber; 
		}else {
		linenumberIntrr[flagIntrrDepth] = linenumber;
		}
		// The type in force before this call is saved, so when this interrupt ends an outer
		// interrupt of type 2 or 3 gets its own end-of-script behavior back.
		flagIntrrTypeIntrr[flagIntrrDepth] = flagIntrrType;
		// Marks that an interrupt is running, which is what lets returnToMainScript act.
		flagMainScript	= 0;
		flagplay 		= true;
		flagwait 		= false;
		flagIntrrType	= 1;
		linenumber		= -1;
		clearWaiting();
	}
	
	/// <summary>
	/// Plays the given script as a depth-1 interrupt that stops playback when it ends. The main
	/// line is saved only when the main script was running, so starting this from inside another
	/// interrupt keeps the main position saved earlier. Scripts stacked by interruptScript are left
	/// behind, because the depth is set to 1 rather than raised.
	/// </summary>
	public void interruptScriptThenIdling(string tvmlscript)
	{
        if (flagMainScript == -1) {
            return;
        }
		if(flagMainScript == 1) {
			mainlinenumberIntrr	= linenumber;
		} 
		flagIntrrDepth = 1;
		tvmlscriptarray = tvmlscript.Split('\n');
		flagMainScript	= 0;
		flagplay 		= true;
		flagwait 		= false;
		// When this script ends, sequencer stops playback but leaves flagMainScript at 0.
		// returnToMainScript can therefore still resume the main script at the saved line.
		flagIntrrType	= 2;
		linenumber		= -1;
		clearWaiting();
	}
	
	/// <summary>
	/// Plays the given script as a depth-1 interrupt. When it ends, sequencer switches straight
	/// back to the main script at the line after mainlinenumberIntrr. As with the idling variant,
	/// the main line is saved only from the main script, and scripts stacked by interruptScript are
	/// left behind.
	/// </summary>
	public void interruptScriptThenReturnToMain(string tvmlscript)
	{
        if (flagMainScript == -1) {
            return;
        }
		if(flagMainScript == 1) {
			mainlinenumberIntrr	= linenumber;
		} 
		flagIntrrDepth = 1;
		tvmlscriptarray = tvmlscript.Split('\n');
		flagMainScript	= 0;
		flagplay 		= true;
		flagwait 		= false;
		flagIntrrType	= 3;
		linenumber		= -1;
		clearWaiting();
	}
	
	/// <summary>
	/// Drops whatever interrupt is running and resumes the main script at the line after the one
	/// saved when the interrupt began. It is ignored when no script is loaded or the main script is
	/// already running. It turns playback on, so it also resumes after an idling interrupt has
	/// stopped.
	/// </summary>
	public void returnToMainScript()
	{
        if (flagMainScript == -1) {
            return;
        }
        if (flagMainScript == 1) {
            return;
        }
		flagIntrrType	= 0;
        flagMainScript = 1;
        linenumber 		= mainlinenumberIntrr;
		tvmlscriptarray = maintvmlscriptarrayEsc;
		flagplay		= true;
		flagwait 		= false;
		flagIntrrDepth 	= 0;
		clearWaiting();
	}

	public int getLinenumber () 
	{
		return linenumber;
	}

	public bool getStatusPlay () 
	{
		return flagplay;
	}

	public int getInterruptDepth () 
	{
		return flagIntrrDepth;
	}

	/// <summary>
	/// play and restart do the same thing: they turn playback back on at the current line. This
	/// continues a script after pause or the direct end command.
	/// </summary>
	public void play()
    {
		flagplay = true;
	}
	
	/// <summary>
	/// Deletes everything through reset, which also runs initialize, so a new playScript is needed
	/// afterwards. flagplay is already false after reset and is cleared once more here.
	/// </summary>
	public void stop()
    {
		reset();
		flagplay = false;
    }
    
    /// <summary>
    /// Only clears flagplay. The line position and every loaded object stay as they are, and Update
    /// does nothing until play or restart.
    /// </summary>
    public void pause()
	{
		flagplay = false;
	}
	
	public void restart()
	{
		flagplay = true;
	}

    /// <summary>
    /// Switches without skip mode. The script's camera switch command passes m_SkipScript instead.
    /// </summary>
    public void switchCamera(string cam)
    {
        cameradb.switchCamera(cam, false);
    }

    /// <summary>
    /// Stores the viewport rectangle on the camera database and marks it as changed. The drawing
    /// and super components receive only the width and height.
    /// </summary>
    public void setPlayerViewPortRect (float x, float y, float width, float height) 
    {
		cameradb.X                  = x;
		cameradb.Y                  = y;
		cameradb.Width              = width;
		cameradb.Height             = height;
        cameradb.CameraRectIsChanged = true;

        drawingdb.UpdateServer(width, height);
		supercommand.SetViewPortRect(width, height);
	}

    /// <summary>
    /// The path goes into a static field of TFilePath, so it applies to every engine in the scene.
    /// </summary>
    public void setDataSearchPath (string path)
	{
		TFilePath.datasearchpath = path;
	}
	
    /// <summary>
    /// Lets the script pass a line that is still waiting. The next Update consumes the flag in
    /// waiting and clears flagwait, so the Update after that runs the following line. Speech on
    /// every character is also stopped.
    /// </summary>
    public void stepForwardLine()
    {
        flagstepforward = true;
        this.stopTtsSpeaking();
      }

    /// <summary>
    /// Calls stopTTS on the tts of every character found by id, skipping ids that return null.
    /// </summary>
    public void stopTtsSpeaking() {
        for (int i = 0; i < characterdb.numchar; i++) {
			TCharacter ch = characterdb.getCharacterByid(i);
			if(ch!=null) {
                ch.tts.stopTTS();
			}
		}
    }

    public string getErrorMessage()
    {
        return TError.GetError();
    }

    public void resetErrorMessage()
    {
        TError.ResetError();
    }

	// ---------------------------------------------------------------------------------
	//  Sequencer
	// ---------------------------------------------------------------------------------
	private void sequencer()
    {
		// Called from Update on every frame. When not waiting, it moves to the next line, handles
		// the end of the script according to flagIntrrType, and parses and triggers the line.
		// Except after the end-of-script branches, which return early, it then polls waiting and
		// stores the result in flagwait, which decides whether the next frame advances.
		if( flagplay == false ) { return; }
		
		if( flagwait == false )
        {
			linenumber++;

            if (linenumber >= tvmlscriptarray.Length)
            {
                // A type 0 script, which is the main script or one started by the play methods,
                // stops playback when it ends.
                if (flagIntrrType == 0)
                {
                    flagplay = false;
                    flagwait = false;
                    return;
                }
                else if (flagIntrrType == 1)
                {
                    linenumber = linenumberIntrr[flagIntrrDepth];
                    tvmlscriptarray = tvmlscriptarrayEsc[flagIntrrDepth];
                    flagIntrrType = flagIntrrTypeIntrr[flagIntrrDepth];
                    flagIntrrDepth = flagIntrrDepth - 1;
                    // Back at depth 0, the main script and mainlinenumberIntrr replace what was
                    // read from slot 1, because an interrupt entered at depth 1 never writes
                    // linenumberIntrr[1].
                    if (flagIntrrDepth == 0)
                    {
                        flagIntrrType = 0;
                        flagMainScript = 1;
                        linenumber = mainlinenumberIntrr;
                        tvmlscriptarray = maintvmlscriptarrayEsc;
                    }
                    // Returning here skips the parse and the waiting poll. flagwait stays false,
                    // so the next frame runs the line after the restored position.
                    return;
                }
                else if (flagIntrrType == 2)
                {
                    // A type 2 interrupt stops playback at its end and drops the depth to 0.
                    flagplay = false;
                    flagwait = false;
                    flagIntrrDepth = 0;
                    return;
                }
                else if (flagIntrrType == 3)
                {
                    // A type 3 interrupt switches to the main script. As with the pop above, the
                    // next frame runs the line after mainlinenumberIntrr.
                    flagIntrrType = 0;
                    flagMainScript = 1;
                    linenumber = mainlinenumberIntrr;
                    tvmlscriptarray = maintvmlscriptarrayEsc;
                    flagIntrrDepth = 0;
                    return;
                }
            }

			// While skip mode is on, this runs before every line with true. That keeps the
			// AudioListener disabled and re-issues any character action flagged
			// ActIsWaitingForSkpScptOff.
			if( m_SkipScript ) { skipScript( m_SkipScript ); }
			
			// Before each line is parsed, TError is given the whole current script and the row
			// about to run.
			TError.SetTVMLData( tvmlscriptarray );
			TError.SetPlayRow( linenumber );
			string str 	= tvmlscriptarray[linenumber];
			// A null result skips trigger, but flagwait is still recomputed below.
			doit 				= parser.Parser( str );
			
			if( doit != null )
            {
				trigger( doit );
			}
		}
		// Polled on every frame while playing, including frames that did not advance. The wait
		// ends on the first frame in which waiting finds nothing busy.
		flagwait = waiting();
	}
	
	/// <summary>
	/// Returns true while anything the script is waiting for is still busy. For most objects, a
	/// check counts only when the object's async flag is on and its status getter reports the
	/// action still running; each hit sets bit 0x01. The async flags are set by a command's wait
	/// option or by a wait_ command. Two checks ignore the async flags: a SETIMAGE drawing whose
	/// texture has not loaded, and the direct command's wait.
	/// </summary>
	private bool waiting()
    {
        int switchWaitingFlag = 0;

        // A pending step-forward request beats every busy check and is consumed here, so it
        // releases a single wait.
        if (flagstepforward)
        {
            flagstepforward = false;
            return false;
        }

        // Holds the line while a character model is still being added, when the character
        // database's own async flag is on.
        if (characterdb.getAddModelAsync())
        {
            if (characterdb.getStatusAddModel())
            {
                switchWaitingFlag |= 0x01;
            }
        }

        for (int i = 0; i < characterdb.numchar; i++)
        {
            TCharacter ch = characterdb.getCharacterByid(i);
            if (ch != null)
            {
                if (ch.getTalkAsync())
                {
                    if (ch.getStatusTalk())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getGazeAsync())
                {
                    if (ch.getStatusGaze())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getActionAsync())
                {
                    if (ch.getStatusAction())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getOpenMouthAsync())
                {
                    if (ch.getStatusOpenMouth())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getTurnAsync())
                {
                    if (ch.getStatusTurn())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getTumbleAsync())
                {
                    if (ch.getStatusTumble())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getBowAsync())
                {
                    if (ch.getStatusBow())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getExpressionAsync())
                {
                    if (ch.getStatusExpression())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getTalkfileAsync())
                {
                    if (ch.getStatusTalkfile())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getLookAsync())
                {
                    if (ch.getStatusLook())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getWalkAsync())
                {
                    if (ch.getStatusWalk())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getStepAsync())
                {
                    if (ch.getStatusStep())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getStopAsync())
                {
                    if (ch.getStatusStop())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getSitAsync())
                {
                    if (ch.getStatusSit())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getStandAsync())
                {
                    if (ch.getStatusStand())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getJumpAsync())
                {
                    if (ch.getStatusJump())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getPoseAsync())
                {
                    if (ch.getStatusPose())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getSequenceposeAsync())
                {
                    if (ch.getStatusSequencepose())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getMocapAsync())
                {
                    if (ch.getStatusMocap())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (ch.getMoveAsync())
                {
                    if (ch.getStatusMove())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }
            }
        }

        for (int i = 0; i < cameradb.numcam; i++)
        {
            TCamera c = cameradb.getCameraByid(i);
            if (c != null)
            {
                if (c.getMoveAsync())
                {
                    if (c.getStatusMove())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (c.getCloseupAsync())
                {
                    if (c.getStatusCloseup())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (c.getTwoshotAsync())
                {
                    if (c.getStatusTwoshot())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (c.getCatchAsync())
                {
                    if (c.getStatusCatch())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (c.getRevolveAsync())
                {
                    if (c.getStatusRevolve())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }
            }
        }

        for (int i = 0; i < setdb.numset; i++)
        {
            TSet s = setdb.getSetByid(i);
            if (s != null)
            {
                if (s.getActionAsync())
                {
                    if (s.getStatusAction())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (s.getOpenmodelAsync())
                {
                    if (s.getStatusOpenmodel())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }
            }
        }

        for (int i = 0; i < propdb.numprop; i++)
        {
            TProp p = propdb.getPropByid(i);
            if (p != null)
            {
                if (p.getActionAsync())
                {
                    if (p.getStatusAction())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (p.getMoveposAsync())
                {
                    if (p.getStatusMovepos())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (p.getMoverotAsync())
                {
                    if (p.getStatusMoverot())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (p.getMovescaleAsync())
                {
                    if (p.getStatusMovescale())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (p.getOpenmodelAsync())
                {
                    if (p.getStatusOpenmodel())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (p.getOpenimageplateAsync())
                {
                    if (p.getStatusOpenimageplate())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

				if (p.getOpenAnimationimageplateAsync())
				{
					if(p.getStatusOpenAnimationimageplate()){
						switchWaitingFlag |= 0x01;
					}
				}
            }
        }

        for (int i = 0; i < moviedb.nummovie; i++)
        {
            TMovie m = moviedb.getMovieByid(i);
            if (m != null)
            {
                if (m.getMoviePlayAsync())
                {
                    if (m.getStatusMovie())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }

                if (m.getMovieFileLoadAsync())
                {
                    if (m.getStatusMovieFileLoad())
                    {
                        switchWaitingFlag |= 0x01;
                    }
                }
            }
        }

        foreach (TSound sound in sounddb.AudioServer)
        {
            if (sound.getPlayAsync())
            {
                if (sound.getStatusPlay())
                {
                    switchWaitingFlag |= 0x01;
                }
            }

            if (sound.getFadeAsync())
            {
                if (sound.getStatusFade())
                {
                    switchWaitingFlag |= 0x01;
                }
            }
        }

        foreach (TDrawing drawing in drawingdb.DrawingServer)
        {
            if (drawing.getMoveAsync())
            {
                if (drawing.getStatusMove())
                {
                    switchWaitingFlag |= 0x01;
                }
            }

            // A SETIMAGE drawing holds the script until its texture has loaded, whether or not the
            // command asked to wait.
            if (!drawing.GetStatusTexture() && drawing.Type == DRAWING_TYPE.SETIMAGE)
            {
                switchWaitingFlag |= 0x01;
            }
        }

        // Holds the line for as long as the direct command reports its wait as running.
        if (directcommand.GetStatusWait())
        {
            switchWaitingFlag |= 0x01;
        }

        // Every check sets the same bit, so only whether any check fired matters.
        return switchWaitingFlag != 0;
    }

    /// <summary>
    /// Finds a parameter of the parsed command by exact name. When no entry has that name, the loop
    /// ends with i equal to the array length and the last entry is returned, so the array must hold
    /// at least one entry.
    /// </summary>
    private Parameter getParameter(Doit doit, string name)
	{
		int i=0;
		for( ; i<doit.parameter.Length; i++ )
		{
			if( doit.parameter[i].name==name ) { return doit.parameter[i]; }
		}
		return doit.parameter[i-1];
	}
	
	/// <summary>
	/// Carries out one parsed command. The outer chain selects on doit.eventname and the inner
	/// tests on doit.commandname; names that match nothing do nothing. Most branches read every
	/// parameter first, then look up the target by name and act only when it exists. Each wait_
	/// command only turns on the matching async flag, so the sequencer holds until an action
	/// started by an earlier line ends.
	/// </summary>
	private void trigger (Doit doit)
	{
		if( doit.eventname=="character" )
		{
			// Registers a model file under a name. When the name is already registered, the new
			// filename is ignored.
			if( doit.commandname=="openmodel" )
			{
				Parameter model		 = getParameter( doit, "model" );			
				string name    = model.cval;
				Parameter file		 = getParameter( doit, "filename" );
				string filename = file.cval;
				// getModelByname returns a nullable ModelDB, so HasValue is the test for an
				// existing entry.
				ModelDB? md = characterdb.getModelByname( name );
				if (!md.HasValue) { characterdb.addModel( name,filename ); }
			}
			else if( doit.commandname=="casting" )
			{
				// Creates a character from a registered model name. A character that already
				// exists is left unchanged, even if the model differs.
				Parameter character  = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter model      = getParameter( doit, "model" );
				string gameObjectName= model.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
				if (tc == null) { 
					characterdb.addCharacter( characterName, gameObjectName );
				}
			}
			else if( doit.commandname=="position" ) 
			{
				// Places an existing character with position, rotation, scale and posture. An
				// unknown name is ignored.
				Parameter character  = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter x = getParameter( doit, "x" );
				float X = x.fval;
				Parameter y = getParameter( doit, "y" );
				float Y	= y.fval;
				Parameter z = getParameter( doit, "z" );
				float Z	= z.fval;
				Parameter rx = getParameter( doit, "rx" );
				float RX = rx.fval;
				Parameter ry = getParameter( doit, "ry" );
				float RY = ry.fval;
				Parameter rz = getParameter( doit, "rz" );
				float RZ = rz.fval;
				Parameter scale = getParameter( doit, "scale" );
				float Scale = scale.fval;
				Parameter Posture = getParameter( doit, "posture" );
				string posture = Posture.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
				if (tc != null) { tc.Position(X,Y,Z,RX,RY,RZ,Scale,posture); }
			}
			else if( doit.commandname=="visible" ) 
			{
				// Only the exact text "on" shows the character; any other value, including an
				// empty one or "ON", hides it. Visible and setActive both receive the same value.
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter s = getParameter( doit, "switch" );
				string ss = s.cval;
                TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) {
                    bool visibleSwitch;
                    if (ss == "on") {
                        visibleSwitch = true;
                    } else {
                        visibleSwitch = false;
                    }
                    tc.Visible(visibleSwitch);
                    tc.setActive(visibleSwitch);
				}
			} 
			else if( doit.commandname=="talk" ) 
			{
                // In skip mode talk is dropped completely, so no speech, caption or wait flag is
                // produced.
                if( m_SkipScript ) { return; }
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter text = getParameter( doit, "text" );
				string dialog = text.cval;
				Parameter lipsync = getParameter( doit, "lipsync" );
				float LipSync = lipsync.fval;
				Parameter caption = getParameter( doit, "caption" );
				string Caption = caption.cval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				Parameter pitch = getParameter( doit, "pitch" );
				float Pitch = pitch.fval;
				Parameter intonation = getParameter( doit, "intonation" );
				float Intonation = intonation.fval;
				Parameter volume = getParameter( doit, "volume" );
				float Volume = volume.fval;
				Parameter parameter = getParameter( doit, "param0" );
				float Param0 = parameter.fval;
				Parameter paramtype = getParameter( doit, "paramtype" );
				string Paramtype = paramtype.cval;
				Parameter texttype = getParameter( doit, "texttype" );
				float Texttype = texttype.fval;
				Parameter voicequality = getParameter( doit, "voicequality" );
				float Voicequality = voicequality.fval;
				Parameter styleid = getParameter( doit, "styleid" );
				float Styleid = styleid.fval;
				Parameter lpause = getParameter( doit, "lpause" );
				float Lpause = lpause.fval;
				Parameter mpause = getParameter( doit, "mpause" );
				float Mpause = mpause.fval;
				Parameter spause = getParameter( doit, "spause" );
				float Spause = spause.fval;
				Parameter npause = getParameter( doit, "npause" );
				float Npause = npause.fval;
				Parameter dicid = getParameter( doit, "dicid" );
				string Dicid = dicid.cval;
				// Bit mask of the voice options whose pis is EPPI_SYSTEM, one bit each: speed
				// 0x0001, pitch 0x0002, intonation 0x0004, volume 0x0008, param0 0x0010, paramtype
				// 0x0080. For example, when only speed and volume are EPPI_SYSTEM, the mask is
				// 0x0001 | 0x0008 = 0x0009.
				short Voiceprofile = 0;
				Voiceprofile |= ((getParameter( doit, "speed"     ).pis==E_PARSER_PARAMETER_IS.EPPI_SYSTEM)?(short)0x0001:(short)0x0000);
				Voiceprofile |= ((getParameter( doit, "pitch"     ).pis==E_PARSER_PARAMETER_IS.EPPI_SYSTEM)?(short)0x0002:(short)0x0000);
				Voiceprofile |= ((getParameter( doit, "intonation").pis==E_PARSER_PARAMETER_IS.EPPI_SYSTEM)?(short)0x0004:(short)0x0000);
				Voiceprofile |= ((getParameter( doit, "volume"    ).pis==E_PARSER_PARAMETER_IS.EPPI_SYSTEM)?(short)0x0008:(short)0x0000);
				Voiceprofile |= ((getParameter( doit, "param0"    ).pis==E_PARSER_PARAMETER_IS.EPPI_SYSTEM)?(short)0x0010:(short)0x0000);
				Voiceprofile |= ((getParameter( doit, "paramtype" ).pis==E_PARSER_PARAMETER_IS.EPPI_SYSTEM)?(short)0x0080:(short)0x0000);
				bool wait = doit.wait;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null){
                    // A non-empty caption takes the place of the spoken text in the subtitle.
                    // UpdateSubtitle sends it after this frame's sequencer step.
                    if (!string.IsNullOrEmpty(Caption))
                    {
                        DialogToSubtitle = Caption;
                    }
                    else {
                        DialogToSubtitle = dialog;
                    }

                    // Every talk turns the subtitle on, even after captionout or setcaption off.
                    SubtitleObject.On();
                    tc.Talk( characterName, dialog, LipSync, Speed, Pitch, Intonation, Volume, Param0, Paramtype, Texttype, Voiceprofile, Voicequality, Styleid, Lpause, Mpause, Spause, Npause, Dicid );
					// The wait flag follows the command's wait option. When set, waiting holds the
					// script until getStatusTalk reports the speech finished.
					tc.setTalkAsync( wait );
				}
			}
			else if( doit.commandname=="wait_talk" ) 
			{
				// Holds the script until speech started by an earlier talk without wait has
				// finished. A name that matches no character changes nothing.
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setTalkAsync(true); }
			}
			else if( doit.commandname=="gaze" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter rx = getParameter( doit, "rx" );
				float RX = rx.fval;
				Parameter ry = getParameter( doit, "ry" );
				float RY = ry.fval;
				Parameter rz = getParameter( doit, "rz" );
				float RZ = rz.fval;
				Parameter type = getParameter( doit, "type" );
				string Type = type.cval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				bool wait = doit.wait;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) {
                    // A negative speed is replaced by 1.0 before the call. expression and look do
                    // the same.
                    if (Speed < 0) { Speed = 1.0f; }
                    tc.Gaze( RX, RY, RZ, Speed, Type, m_SkipScript );
                    // In skip mode the wait flag is left as it was, so a skipped gaze never holds
                    // the script. action, openmouth, look and sequencepose follow the same rule.
                    if (!m_SkipScript) {
                        tc.setGazeAsync ( wait );
                    }
                }
			}
			else if( doit.commandname=="wait_gaze" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setGazeAsync(true); }
			}
			else if( doit.commandname=="action" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter action = getParameter( doit, "action" );
				string act = action.cval;
				Parameter layer = getParameter( doit, "layer" );
				float lay = layer.fval;
				Parameter wrapmodeParam = getParameter( doit, "wrapmode" );
				string wrapmode = wrapmodeParam.cval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				Parameter degree = getParameter( doit, "degree" );
				float Degree = degree.fval;
				bool wait = doit.wait;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) {
                    // The action name, layer, wrap mode, speed and degree are passed together with
                    // m_SkipScript. skipScript later re-issues, from the character's stored
                    // values, any action the character marks as waiting for skip mode to end.
                    tc.Action(act, lay, wrapmode, Speed, Degree, m_SkipScript);
                    if (!m_SkipScript) {
                        tc.setActionAsync ( wait );
                    }
                }
			} 
			else if( doit.commandname=="wait_action" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setActionAsync(true); }
			}
			else if( doit.commandname=="shake" ) 
			{
				// shake and swing only turn a continuing effect on or off with a degree, and never
				// set a wait flag.
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter sw = getParameter( doit, "switch" );
				string Switch = sw.cval;
				Parameter degree = getParameter( doit, "degree" );
				float Degree = degree.fval;
				bool shakeSwitch;
				if (Switch == "on") {
					shakeSwitch = true;
				} else {
					shakeSwitch = false;
				}
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.Shake(shakeSwitch, Degree); }
			}
			else if( doit.commandname=="swing" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter sw = getParameter( doit, "switch" );
				string Switch = sw.cval;
				Parameter degree = getParameter( doit, "degree" );
				float Degree = degree.fval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				Parameter type = getParameter( doit, "type" );
				string Type = type.cval;
				bool swingSwitch;
				if (Switch == "on") {
					swingSwitch = true;
				} else {
					swingSwitch = false;
				}
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.Swing(swingSwitch, Speed, Degree, Type); }
			} 
			else if( doit.commandname=="openmouth" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter sw = getParameter( doit, "switch" );
				string Switch = sw.cval;
				Parameter degree = getParameter( doit, "degree" );
				float Degree = degree.fval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				bool wait = doit.wait;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) {
                    bool mouthSwitch;
                    if (Switch == "on") {
                        mouthSwitch = true;
                    } else {
                        mouthSwitch = false;
                    }
                    tc.OpenMouth(mouthSwitch, Degree, Speed, m_SkipScript);
                    if (!m_SkipScript) {
                        tc.setOpenMouthAsync ( wait );
                    }
                }
			}
			else if( doit.commandname=="wait_openmouth" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setOpenMouthAsync(true); }
			}
			else if( doit.commandname=="turn" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter d = getParameter( doit, "d" );
				float D = d.fval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				Parameter type = getParameter( doit, "type" );
				string Type = type.cval;
				Parameter mode = getParameter( doit, "mode" );
				string Mode = mode.cval;
				bool wait = doit.wait;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) {
                    // Unlike gaze and action, the wait flag here is set even in skip mode; the
                    // call itself receives m_SkipScript. tumble, bow and expression behave the
                    // same way.
                    tc.Turn(D, Speed, Type, Mode, m_SkipScript);
                    tc.setTurnAsync(wait);
                }
			}
			else if( doit.commandname=="wait_turn" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setTurnAsync(true); }
			}
			else if( doit.commandname=="tumble" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter rx = getParameter( doit, "rx" );
				float RX = rx.fval;
				Parameter rz = getParameter( doit, "rz" );
				float RZ = rz.fval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				bool wait = doit.wait;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) {
                    // tumble passes rotations about x and z only. waiting checks its flag through
                    // getTumbleAsync.
                    tc.Tumble(RX, RZ, Speed, m_SkipScript);
                    tc.setTumbleAsync(wait);
                }
			}
			else if( doit.commandname=="wait_tumble" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setTumbleAsync(true); }
			}
			else if( doit.commandname=="bow" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				Parameter level = getParameter( doit, "level" );
				float Level = level.fval;
				Parameter type = getParameter( doit, "type" );
				string Type = type.cval;
				bool wait = doit.wait;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) {
                    tc.Bow(Speed, Level, Type, m_SkipScript);
                    tc.setBowAsync(wait);
                }
			}
			else if( doit.commandname=="wait_bow" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setBowAsync(true); }
			}
			else if( doit.commandname=="expression" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter type = getParameter( doit, "type" );
				string Type = type.cval;
				Parameter degree = getParameter( doit, "degree" );
				float Degree = degree.fval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				bool wait = doit.wait;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) {
                    if (Speed < 0) { Speed = 1.0f; }
                    tc.Expression( Type, Degree, Speed, m_SkipScript );
                    tc.setExpressionAsync ( wait );
                }
			}
			else if( doit.commandname=="wait_expression" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setExpressionAsync(true); }
			}
			else if( doit.commandname=="setvoice" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter voice = getParameter( doit, "voicetype" );
				string voiceType = voice.cval;
				Parameter adjlevel = getParameter( doit, "adjlevel" );
				float AdjLevel = adjlevel.fval;
				Parameter adjlpf = getParameter( doit, "adjlpf" );
				float AdjLpf = adjlpf.fval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				Parameter pitch = getParameter( doit, "pitch" );
				float Pitch = pitch.fval;
				Parameter intonation = getParameter( doit, "intonation" );
				float Intonation = intonation.fval;
				Parameter volume = getParameter( doit, "volume" );
				float Volume = volume.fval;
				Parameter param0 = getParameter( doit, "param0" );
				float Param0 = param0.fval;
				Parameter param1 = getParameter( doit, "param1" );
				float Param1 = param1.fval;
				Parameter param2 = getParameter( doit, "param2" );
				float Param2 = param2.fval;
				Parameter paramtype = getParameter( doit, "paramtype" );
				string paramType = paramtype.cval;
				Parameter voicequality = getParameter( doit, "voicequality" );
				float voiceQuality = voicequality.fval;
				Parameter styleid = getParameter( doit, "styleid" );
				float styleID = styleid.fval;
				Parameter lpause = getParameter( doit, "lpause" );
				float lpause_ = lpause.fval;
				Parameter mpause = getParameter( doit, "mpause" );
				float mpause_ = mpause.fval;
				Parameter spause = getParameter( doit, "spause" );
				float spause_ = spause.fval;
				Parameter npause = getParameter( doit, "npause" );
				float npause_ = npause.fval;
				Parameter dicid = getParameter( doit, "dicid" );
				string dicid_ = dicid.cval;
				// adjLevelSwitch and adjLpfSwitch become true when the matching parameter's pis is
				// EPPI_SYSTEM. SetVoice receives them next to the values.
				bool adjLevelSwitch = false;
				bool adjLpfSwitch   = false;
				Parameter adjlevelp = getParameter( doit, "adjlevel" );
				if (adjlevelp.pis == E_PARSER_PARAMETER_IS.EPPI_SYSTEM) { adjLevelSwitch = true;  }
				Parameter adjlpfp = getParameter( doit, "adjlpf" );
				if (adjlpfp.pis == E_PARSER_PARAMETER_IS.EPPI_SYSTEM) { adjLpfSwitch   = true;  }
				TCharacter tc = characterdb.getCharacterByname( characterName );
				if (tc != null) { tc.SetVoice(characterName,voiceType,AdjLevel,AdjLpf,adjLevelSwitch,adjLpfSwitch,Speed,Pitch,Intonation,Volume,Param0,Param1,Param2,paramType,voiceQuality,styleID,lpause_,mpause_,spause_,npause_,dicid_); }
			}
			else if( doit.commandname=="talkfile" ) 
			{
                // Dropped in skip mode. The file name must not be empty. The caption is queued as
                // it is, and an empty caption sends nothing because UpdateSubtitle ignores empty
                // text.
                if( m_SkipScript ) { return; }
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter fname = getParameter( doit, "filename" );
				string filename = fname.cval;
				Parameter lipsync = getParameter( doit, "lipsync" );
				float LipSync = lipsync.fval;
				Parameter caption = getParameter( doit, "caption" );
				string Caption = caption.cval;
				bool wait = doit.wait;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null && !string.IsNullOrEmpty(filename))
                {
                    DialogToSubtitle = Caption;
                    SubtitleObject.On();
                    tc.Talkfile( filename, LipSync );
                    tc.setTalkfileAsync ( wait );
				}
			}
			else if( doit.commandname=="look" ) 
			{
				Parameter character    = getParameter( doit, "name" );
				string characterName   = character.cval;
				Parameter lookTarget   = getParameter( doit, "target" );
				string lookTargetname  = lookTarget.cval;
				Parameter speed        = getParameter( doit, "speed" );
				float Speed            = speed.fval;
				Parameter type         = getParameter( doit, "type" );
				string Type            = type.cval;
				Parameter track		   = getParameter( doit, "track" );
				string sw			   = track.cval;
				// track is on for any text other than "off", including an empty value.
				bool Track;
				if( sw=="on" ) {
					Track=true;
				} else if( sw=="off") {
					Track=false;
				} else {
					Track=true;			// default
				}
				
				TCharacter tc_look = characterdb.getCharacterByname( characterName );
                if (tc_look != null) {
                    if (Speed < 0) { Speed = 1.0f; }
                    // The target is looked up in this order: the word camera, meaning the camera
                    // database's active camera; the word lookforward; then a character, a prop and
                    // a camera with that name. When the name matches none of them, no look starts,
                    // but the wait flag below is still set outside skip mode.
                    if (lookTargetname == "camera") {
                        TCamera tcam = cameradb.getActiveCamera();
                        tc_look.Look(tcam, Speed, Type, Track, m_SkipScript);
                    }
                    else if (lookTargetname == "lookforward") {
                        tc_look.Look("lookforward", Speed, Type, Track, m_SkipScript);
                    }
                    else {
                        TCharacter tc  = characterdb.getCharacterByname(lookTargetname);
                        if (tc != null) {
                            tc_look.Look(tc, Speed, Type, Track, m_SkipScript);
                        }
                        else {
                            TProp p    = propdb.getPropByname(lookTargetname);
                            if (p != null) {
                                tc_look.Look(p, Speed, Type, Track, m_SkipScript);
                            }
                            else {
                                TCamera c  = cameradb.getCameraByname(lookTargetname);
                                if (c != null) {
                                    tc_look.Look(c, Speed, Type, Track, m_SkipScript);
                                }
                            }
                        }
					}
					if( !m_SkipScript ) { tc_look.setLookAsync( doit.wait ); }
				}
			}
			else if( doit.commandname=="wait_look" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setLookAsync(true); }
			}
			else if( doit.commandname=="walk" )
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter x = getParameter( doit, "x" );
				float X = x.fval;
				Parameter y = getParameter( doit, "y" );
				float Y = y.fval;
				Parameter z = getParameter( doit, "z" );
				float Z = z.fval;
				Parameter step = getParameter( doit, "step" );
				float Step = step.fval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				Parameter stride = getParameter( doit, "stride" );
				float Stride = stride.fval;
				Parameter raise = getParameter( doit, "raise" );
				float Raise = raise.fval;
				Parameter updown = getParameter( doit, "updown" );
				float Updown = updown.fval;
				Parameter bodyswing = getParameter( doit, "bodyswing" );
				float Bodyswing = bodyswing.fval;
				Parameter headswing = getParameter( doit, "headswing" );
				float Headswing = headswing.fval;
				Parameter armswing = getParameter( doit, "armswing" );
				float Armswing = armswing.fval;
				Parameter waistlevel = getParameter( doit, "waistlevel" );
				float Waistlevel = waistlevel.fval;
				
				TCharacter tc = characterdb.getCharacterByname( characterName );
				if (tc != null)
                {
                    // For each walk option, a pis of EPPI_SCRIPT marks it as given in the script. The flag
                    // tells Walk whether to use the value instead of its own default.
                    bool Rstride_     = stride.pis!=E_PARSER_PARAMETER_IS.EPPI_SCRIPT;
                    bool Rraise_      = raise.pis!=E_PARSER_PARAMETER_IS.EPPI_SCRIPT;
                    bool Rupdown_     = updown.pis!=E_PARSER_PARAMETER_IS.EPPI_SCRIPT;
                    bool Rbodyswing_  = bodyswing.pis!=E_PARSER_PARAMETER_IS.EPPI_SCRIPT;
                    bool Rarmswing_   = armswing.pis!=E_PARSER_PARAMETER_IS.EPPI_SCRIPT;
                    bool Rheadswing_  = headswing.pis!=E_PARSER_PARAMETER_IS.EPPI_SCRIPT;
                    bool Rwaistlevel_ = waistlevel.pis!=E_PARSER_PARAMETER_IS.EPPI_SCRIPT;
                    if (tc != null) {
                        // When step is given in the script, the character walks that many steps,
                        // with the float truncated to an int so 3.7 becomes 3. Otherwise it walks
                        // to x, y, z.
                        if (step.pis==E_PARSER_PARAMETER_IS.EPPI_SCRIPT) {
                            tc.Walk((int)Step,Speed,Stride,Raise,Updown,Bodyswing,Armswing,Headswing,Waistlevel,m_SkipScript,Rstride_,Rraise_,Rupdown_,Rbodyswing_,Rarmswing_,Rheadswing_,Rwaistlevel_);
                        } else {
                            tc.Walk(X,Y,Z,Speed,Stride,Raise,Updown,Bodyswing,Armswing,Headswing,Waistlevel,m_SkipScript,Rstride_,Rraise_,Rupdown_,Rbodyswing_,Rarmswing_,Rheadswing_,Rwaistlevel_);
                        }
                    }
					// The walk wait flag is set even in skip mode. step, stop, sit, stand, jump,
					// pose, mocap and move do the same.
					tc.setWalkAsync( doit.wait );
				}
			}
			else if( doit.commandname=="wait_walk" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setWalkAsync(true); }
            }
			else if( doit.commandname=="step" )
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter x = getParameter( doit, "x" );
				float X = x.fval;
				Parameter y = getParameter( doit, "y" );
				float Y = y.fval;
				Parameter z = getParameter( doit, "z" );
				float Z = z.fval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				Parameter raise = getParameter( doit, "raise" );
				float Raise = raise.fval;
				Parameter type = getParameter( doit, "type" );
				string Type = type.cval;
				Parameter updown = getParameter( doit, "updown" );
				float Updown = updown.fval;
				Parameter bodyswing = getParameter( doit, "bodyswing" );
				float Bodyswing = bodyswing.fval;
				Parameter headswing = getParameter( doit, "headswing" );
				float Headswing = headswing.fval;
				Parameter armswing = getParameter( doit, "armswing" );
				float Armswing = armswing.fval;
				Parameter waistlevel = getParameter( doit, "waistlevel" );
				float Waistlevel = waistlevel.fval;
				
				TCharacter tc = characterdb.getCharacterByname( characterName );
				if (tc != null)
                {
                    bool Rraise_      = raise.pis!=E_PARSER_PARAMETER_IS.EPPI_SCRIPT;
                    bool Rupdown_     = updown.pis!=E_PARSER_PARAMETER_IS.EPPI_SCRIPT;
                    bool Rbodyswing_  = bodyswing.pis!=E_PARSER_PARAMETER_IS.EPPI_SCRIPT;
                    bool Rarmswing_   = armswing.pis!=E_PARSER_PARAMETER_IS.EPPI_SCRIPT;
                    bool Rheadswing_  = headswing.pis!=E_PARSER_PARAMETER_IS.EPPI_SCRIPT;
                    bool Rwaistlevel_ = waistlevel.pis!=E_PARSER_PARAMETER_IS.EPPI_SCRIPT;
                    if (tc != null) {
                        tc.Step(X,Y,Z,Speed,Raise,Type,Updown,Bodyswing,Armswing,Headswing,Waistlevel,m_SkipScript,Rraise_,Rupdown_,Rbodyswing_,Rarmswing_,Rheadswing_,Rwaistlevel_);
                    }
					tc.setStepAsync( doit.wait );
				}
			}
			else if( doit.commandname=="wait_step" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setStepAsync(true); }
            }
			else if( doit.commandname=="stop" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) {
                    tc.Stop(Speed, m_SkipScript);
                    tc.setStopAsync(doit.wait);
                }
			}
			else if( doit.commandname=="wait_stop" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setStopAsync(true); }
            }
			else if( doit.commandname=="sit" )
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				Parameter hiplevel = getParameter( doit, "hiplevel" );
				float Hiplevel = hiplevel.fval;
				Parameter hipposition = getParameter( doit, "hipposition" );
				float Hipposition = hipposition.fval;
				
				TCharacter tc = characterdb.getCharacterByname( characterName );
				if (tc != null) {
					// Same rule as walk: each flag is true when its value was not given in the
					// script.
					bool Rhiplevel_    = hiplevel.pis!=E_PARSER_PARAMETER_IS.EPPI_SCRIPT;
					bool Rhipposition_ = hipposition.pis!=E_PARSER_PARAMETER_IS.EPPI_SCRIPT;
					tc.Sit(Speed,Hiplevel,Hipposition,m_SkipScript,Rhiplevel_,Rhipposition_);
					tc.setSitAsync( doit.wait );
				}
			}
			else if( doit.commandname=="wait_sit" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setSitAsync(true); }
            }
			else if( doit.commandname=="stand" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
				if (tc != null) {
					tc.Stand(Speed,m_SkipScript);
					tc.setStandAsync( doit.wait );
				}
			}
			else if( doit.commandname=="wait_stand" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setStandAsync(true); }
            }
			else if( doit.commandname=="jump" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter x = getParameter( doit, "x" );
				float X = x.fval;
				Parameter y = getParameter( doit, "y" );
				float Y = y.fval;
				Parameter z = getParameter( doit, "z" );
				float Z = z.fval;
				Parameter d = getParameter( doit, "d" );
				float D = d.fval;
				Parameter height = getParameter( doit, "height" );
				float Height = height.fval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				Parameter spin = getParameter( doit, "spin" );
				float Spin = spin.fval;
				Parameter mode = getParameter( doit, "mode" );
				string Mode = mode.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) {
                    tc.Jump(X,Y,Z,D,Height,Speed,Spin,Mode,m_SkipScript);
                    tc.setJumpAsync(doit.wait);
                }
			}
			else if( doit.commandname=="wait_jump" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setJumpAsync(true); }
            }
			else if( doit.commandname=="pose" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter pose = getParameter( doit, "pose" );
				string Pose = pose.cval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
                Parameter type = getParameter(doit, "type");
                string Type = type.cval;
                TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) {
                    tc.Pose(Pose,Speed,Type, m_SkipScript);
                    tc.setPoseAsync(doit.wait);
                }
			}
			else if( doit.commandname=="wait_pose" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setPoseAsync(true); }
            }
			else if( doit.commandname=="definepose" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter pose = getParameter( doit, "pose" );
				string poseName = pose.cval;
				Parameter joint = getParameter( doit, "joint" );
				string Joint = joint.cval;
				Parameter rx = getParameter( doit, "rx" );
				float RX = rx.fval;
				Parameter ry = getParameter( doit, "ry" );
				float RY = ry.fval;
				Parameter rz = getParameter( doit, "rz" );
				float RZ = rz.fval;
				Parameter mx = getParameter( doit, "mx" );
				float MX = mx.fval;
				Parameter my = getParameter( doit, "my" );
				float MY = my.fval;
				Parameter mz = getParameter( doit, "mz" );
				float MZ = mz.fval;
				Parameter relative = getParameter( doit, "relative" );
				string relativ = relative.cval;
                TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) {
                    int RX_p;
                    int RY_p;
                    int RZ_p;
                    int MX_p;
                    int MY_p;
                    int MZ_p;
                    // Each axis's pis is cast to an int and passed to Definepose beside its value.
                    // relative is true only for the text "on".
                    RX_p = ((int)rx.pis);
                    RY_p = ((int)ry.pis);
                    RZ_p = ((int)rz.pis);
                    MX_p = ((int)mx.pis);
                    MY_p = ((int)my.pis);
                    MZ_p = ((int)mz.pis);
                    bool relative_;
                    if (relativ == "on") {
                        relative_ = true;
                    } else {
                        relative_ = false;
                    }

                    if (tc != null) {
                        tc.Definepose(poseName, Joint, RX, RY, RZ, MX, MY, MZ, RX_p, RY_p, RZ_p,MX_p,MY_p,MZ_p, relative_);
                    }
				}
			}
			else if( doit.commandname=="sequencepose" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter sequencepose = getParameter( doit, "sequencepose" );
				string sequencePose = sequencepose.cval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
				if (tc != null) {
					tc.Sequencepose(sequencePose,Speed,m_SkipScript);
					tc.setSequenceposeAsync( doit.wait );
				}
			}
			else if( doit.commandname=="wait_sequencepose" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setSequenceposeAsync(true); }
			}
			else if( doit.commandname=="definesequencepose" ) { 
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter sequencepose = getParameter( doit, "sequencepose" );
				string sequencePose = sequencepose.cval;
				Parameter pose = getParameter( doit, "pose" );
				string Pose = pose.cval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
                Parameter type = getParameter(doit, "type");
                string Type = type.cval;

                TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) {
                    tc.Definesequencepose(sequencePose, Pose, Speed, Type);
                }
			}
			else if( doit.commandname=="openmocap" ) 
			{
				Parameter motion = getParameter( doit, "motion" );
				string Motion = motion.cval;
				Parameter file = getParameter( doit, "filename" );
				string Filename = file.cval;
				// Registers a motion file with the shared mocap database under the motion name.
				// The mocap command later passes that database to the character together with the
				// name.
				mocapdb.Openmocap( Motion, Filename );
			}
			else if( doit.commandname=="mocap" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter motion = getParameter( doit, "motion" );
				string Motion = motion.cval;
				Parameter preresettime = getParameter( doit, "preresettime" );
				float Preresettime = preresettime.fval;
				Parameter resettime = getParameter( doit, "resettime" );
				float Resettime = resettime.fval;
				Parameter stopmode = getParameter( doit, "stopmode" );
				string Stopmode = stopmode.cval;
				Parameter yscale = getParameter( doit, "yscale" );
				float Yscale = yscale.fval;
				Parameter xzscale = getParameter( doit, "xzscale" );
				float Xzscale = xzscale.fval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				Parameter repeat = getParameter( doit, "repeat" );
				// repeat, from and to arrive as floats and are truncated to ints, so 2.9 becomes
				// 2.
				int Repeat = (int)repeat.fval;
				Parameter from = getParameter( doit, "from" );
				int From = (int)from.fval;
				Parameter to = getParameter( doit, "to" );
				int To = (int)to.fval;
				Parameter ydiff = getParameter( doit, "ydiff" );
				string Ydiff = ydiff.cval;
				Parameter jointignored = getParameter( doit, "jointignored" );
				string Jointignored = jointignored.cval;
				// ydiff is off unless its text is exactly "on".
				bool YdiffSw=false;
				if( Ydiff=="on" )
				{
					YdiffSw=true;
				}
				else if( Ydiff=="off" )
				{
					YdiffSw=false;
				}
				TCharacter tc = characterdb.getCharacterByname( characterName );
				if (tc != null) {
					tc.Mocap(mocapdb,Motion,Preresettime,Resettime,Stopmode,Yscale,Xzscale,Speed,Repeat,From,To,YdiffSw,Jointignored,m_SkipScript);
					tc.setMocapAsync( doit.wait );
				}
			}
			else if( doit.commandname=="wait_mocap" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setMocapAsync(true); }
            }
			else if( doit.commandname=="blink" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter sw = getParameter( doit, "switch" );
				string Switch = sw.cval;
				Parameter frequency = getParameter( doit, "frequency" );
				float Frequency = frequency.fval;
				// A negative frequency is replaced by 3.0.
				if( Frequency<0 ) { Frequency=3.0f; }
				
				TCharacter tc_b = characterdb.getCharacterByname( characterName );
                if (tc_b != null) {
                    bool blinkSwitch;
                    if (Switch == "on") {
                        blinkSwitch = true;
                    } else {
                        blinkSwitch = false;
                    }
                    tc_b.Blink(blinkSwitch, Frequency);
				}
			}
			else if( doit.commandname=="gesture" )
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter sw = getParameter( doit, "switch" );
				string Switch = sw.cval;
				Parameter type = getParameter( doit, "type" );
				string Type = type.cval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				Parameter degree = getParameter( doit, "degree" );
				float Degree = degree.fval;
				
				TCharacter tc_g = characterdb.getCharacterByname( characterName );
                if (tc_g != null) {
                    bool gestureSwitch;
                    if (Switch == "on") {
                        gestureSwitch = true;
                    } else {
                        gestureSwitch = false;
                    }
                    // gesture, autogesture and blink only switch ongoing behavior for an existing
                    // character and set no wait flag.
                    tc_g.Gesture(gestureSwitch, Type, Speed, Degree);
				}
			}
			else if( doit.commandname=="move" )
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter x = getParameter( doit, "x" );
				float X = x.fval;
				Parameter y = getParameter( doit, "y" );
				float Y = y.fval;
				Parameter z = getParameter( doit, "z" );
				float Z = z.fval;
				Parameter rx = getParameter( doit, "rx" );
				float RX = rx.fval;
				Parameter ry = getParameter( doit, "ry" );
				float RY = ry.fval;
				Parameter rz = getParameter( doit, "rz" );
				float RZ = rz.fval;
				Parameter type = getParameter( doit, "type" );
				string Type = type.cval;
				Parameter vx = getParameter( doit, "vx" );
				float VX = vx.fval;
				Parameter vy = getParameter( doit, "vy" );
				float VY = vy.fval;
				Parameter vz = getParameter( doit, "vz" );
				float VZ = vz.fval;
				Parameter v0 = getParameter( doit, "v0" );
				float V0 = v0.fval;
				Parameter ylevel = getParameter( doit, "ylevel" );
				float Ylevel = ylevel.fval;
				Parameter bounce = getParameter( doit, "bounce" );
				float Bounce = bounce.fval;
				Parameter gravity = getParameter( doit, "gravity" );
				float Gravity = gravity.fval;
				Parameter speed = getParameter( doit, "speed" );
				float Speed = speed.fval;
				
				E_CHARACTER_MOVE_TYPE characterMovetype;
				// The move type text is mapped to the enum. Unknown text, including an empty
				// value, falls back to uniform.
				if		   ( Type.Equals("servo")   ) { characterMovetype	= E_CHARACTER_MOVE_TYPE.ECMT_SERVO;
				} else if  ( Type.Equals("uniform") ) { characterMovetype	= E_CHARACTER_MOVE_TYPE.ECMT_UNIFORM;
				} else if  ( Type.Equals("gravity") ) { characterMovetype	= E_CHARACTER_MOVE_TYPE.ECMT_GRAVITY;
				} else if  ( Type.Equals("throw")   ) { characterMovetype	= E_CHARACTER_MOVE_TYPE.ECMT_THROW;
				} else                                { characterMovetype	= E_CHARACTER_MOVE_TYPE.ECMT_UNIFORM;
				}
				
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) {
                    E_PARSER_PARAMETER_IS xsys;
                    E_PARSER_PARAMETER_IS ysys;
                    E_PARSER_PARAMETER_IS zsys;
                    E_PARSER_PARAMETER_IS rxsys;
                    E_PARSER_PARAMETER_IS rysys;
                    E_PARSER_PARAMETER_IS rzsys;
                    xsys = x.pis;
                    ysys = y.pis;
                    zsys = z.pis;
                    rxsys = rx.pis;
                    rysys = ry.pis;
                    rzsys = rz.pis;
                    // throw uses the velocity, initial speed, ground level, bounce and gravity
                    // values and ignores the target position. The other types start a move only
                    // when at least one of the six position and rotation values is not
                    // EPPI_SYSTEM. The wait flag is set in every case.
                    if (characterMovetype == E_CHARACTER_MOVE_TYPE.ECMT_THROW) {
                        tc.MoveThrow(VX, VY, VZ, V0, Ylevel, Bounce, Gravity);
                    }
                    else if ((xsys != E_PARSER_PARAMETER_IS.EPPI_SYSTEM) ||
                             (ysys != E_PARSER_PARAMETER_IS.EPPI_SYSTEM) ||
                             (zsys != E_PARSER_PARAMETER_IS.EPPI_SYSTEM) ||
                             (rxsys != E_PARSER_PARAMETER_IS.EPPI_SYSTEM) ||
                             (rysys != E_PARSER_PARAMETER_IS.EPPI_SYSTEM) ||
                             (rzsys != E_PARSER_PARAMETER_IS.EPPI_SYSTEM)) {
                        tc.Move(X, Y, Z, RX, RY, RZ, Speed, characterMovetype, xsys, ysys, zsys, rxsys, rysys, rzsys, m_SkipScript);
                    }
                    tc.setMoveAsync(doit.wait);
				}
			}
			else if( doit.commandname=="wait_move" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
                if (tc != null) { tc.setMoveAsync(true); }
            }
			else if( doit.commandname=="autogesture" ) 
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				Parameter s = getParameter( doit, "switch" );
				string Switch = s.cval;
				Parameter type = getParameter( doit, "type" );
				string Type = type.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
				if (tc != null) {
					bool autoGestureSwitch;
					if (Switch == "on") {
						autoGestureSwitch = true;
					} else {
						autoGestureSwitch = false;
					}
					tc.Autogesture( autoGestureSwitch, Type );
				}
			}
			else if( doit.commandname == "delete" )
			{
				Parameter character = getParameter( doit, "name" );
				string characterName = character.cval;
				TCharacter tc = characterdb.getCharacterByname( characterName );
				if( tc != null ) {
					characterdb.Delete( characterName );
				}
			}
		} else if( doit.eventname == "camera" ) {
			// Camera commands are tested with separate if statements rather than a chain. A
			// command name can match only one of them, so each command runs a single branch.
			if( doit.commandname=="position" ) {
				Parameter camera = getParameter( doit, "name" );
				string cameraName = camera.cval;
				Parameter x = getParameter( doit, "x" );
				float X = x.fval;
				Parameter y = getParameter( doit, "y" );
				float Y = y.fval;
				Parameter z = getParameter( doit, "z" );
				float Z  = z.fval;
				Parameter rx = getParameter( doit, "rx" );
				float RX = rx.fval;
				Parameter ry = getParameter( doit, "ry" );
				float RY = ry.fval;
				Parameter rz = getParameter( doit, "rz" );
				float RZ = rz.fval;
				Parameter vangle = getParameter( doit, "vangle" );
				float VAngle = vangle.fval;
				TCamera tcam = cameradb.getCameraByname( cameraName );
				// position creates the camera when the name is new, so a script can bring new
				// cameras in this way. move, twoshot, catch and revolve also create missing
				// cameras.
				if( tcam==null ) {
					cameradb.addCamera( cameraName );
					tcam = cameradb.getCameraByname( cameraName );
				}
				tcam.Position( X, Y, Z, RX, RY, RZ, VAngle );
			}
			if( doit.commandname=="switch" ) {
				Parameter camera = getParameter( doit, "name" );
				string cameraName = camera.cval;
				TCamera tcam = cameradb.getCameraByname( cameraName );
				// Switching needs a known camera and passes m_SkipScript on.
				if( tcam!=null ) { cameradb.switchCamera( cameraName, m_SkipScript ); }
			}
			if( doit.commandname=="move" ) {
				Parameter camera = getParameter( doit, "name" );
				string cameraName = camera.cval;
				Parameter x = getParameter( doit, "x" );
				Parameter y = getParameter( doit, "y" );
				Parameter z = getParameter( doit, "z" );
				Parameter rx = getParameter( doit, "rx" );
				Parameter ry = getParameter( doit, "ry" );
				Parameter rz = getParameter( doit, "rz" );
				Parameter speed = getParameter( doit, "speed");
				Parameter vangle = getParameter( doit, "vangle" );
				Parameter type = getParameter( doit,"type");
				string movingMode = type.cval ;
				Parameter transition = getParameter( doit, "transition" );
				string cameraTransition = transition.cval ;
				bool wait = doit.wait;
				TCamera tcam = cameradb.getCameraByname( cameraName );
				if( tcam==null ) {
					cameradb.addCamera( cameraName );
					tcam = cameradb.getCameraByname( cameraName );
				}
				if( tcam!=null ) {
					E_PARSER_PARAMETER_IS xsys     = x.pis;
					E_PARSER_PARAMETER_IS ysys     = y.pis;
					E_PARSER_PARAMETER_IS zsys     = z.pis;
					E_PARSER_PARAMETER_IS rxsys    = rx.pis;
					E_PARSER_PARAMETER_IS rysys    = ry.pis;
					E_PARSER_PARAMETER_IS rzsys    = rz.pis;
					E_PARSER_PARAMETER_IS vanglesys= vangle.pis;
					E_PARSER_PARAMETER_TYPE speedtype = speed.type;
					float X      = x.fval;
					float Y      = y.fval;
					float Z      = z.fval;
					float RX     = rx.fval;
					float RY     = ry.fval;
					float RZ     = rz.fval;
					float VAngle = vangle.fval;
					float speed_ = speed.fval;
					// A speed below 0 becomes 1.0. Unknown type text falls back to servo and
					// unknown transition text to continuous.
					if( speed_<0 ) { speed_=1.0f; }
					E_CAMERA_TYPE camType;
					if     ( movingMode == "servo"   ) { camType = E_CAMERA_TYPE.ECT_SERVO;
					} else if( movingMode == "uniform" ) { camType = E_CAMERA_TYPE.ECT_UNIFORM;
					} else if( movingMode == "humanlike") { camType = E_CAMERA_TYPE.ECT_HUMANLIKE;
					} else                                { camType = E_CAMERA_TYPE.ECT_SERVO;
					}
					E_CAMERA_TRANSITION cameraTransitionType;
					if     ( cameraTransition == "immediate" ) 
						cameraTransitionType = E_CAMERA_TRANSITION.ECT_IMMEDIATE;
					else if( cameraTransition == "continuous" ) 
						cameraTransitionType = E_CAMERA_TRANSITION.ECT_CONTINUOUS;
					else                                
						cameraTransitionType = E_CAMERA_TRANSITION.ECT_CONTINUOUS;
					// The move starts, and the wait flag is set, only when at least one of the
					// seven position, rotation and angle values is not EPPI_SYSTEM. Otherwise the
					// command does nothing beyond creating the camera.
					if( (xsys!=E_PARSER_PARAMETER_IS.EPPI_SYSTEM)
					 || (ysys!=E_PARSER_PARAMETER_IS.EPPI_SYSTEM)
					 || (zsys!=E_PARSER_PARAMETER_IS.EPPI_SYSTEM)
					 || (rxsys!=E_PARSER_PARAMETER_IS.EPPI_SYSTEM)
					 || (rysys!=E_PARSER_PARAMETER_IS.EPPI_SYSTEM)
					 || (rzsys!=E_PARSER_PARAMETER_IS.EPPI_SYSTEM)
					 || (vanglesys!=E_PARSER_PARAMETER_IS.EPPI_SYSTEM) ) 
					{
						tcam.Move( X, Y, Z, RX, RY, RZ, VAngle, xsys, ysys, zsys, rxsys, rysys, rzsys, vanglesys, speed_,speedtype, camType, cameraTransitionType, m_SkipScript );
						tcam.setMoveAsync( wait );
					}
				}
			} 
			if( doit.commandname=="wait_move" ) {
				Parameter camera = getParameter( doit, "name" );
				string cameraName = camera.cval;
				TCamera tcam = cameradb.getCameraByname( cameraName );
				if( tcam != null ) { tcam.setMoveAsync( true ); }
			}
			if( doit.commandname=="stop" ) {
				Parameter camera = getParameter( doit, "name" );
				string cameraName = camera.cval;
				TCamera tcam = cameradb.getCameraByname( cameraName );
				if( tcam != null ) { tcam.Stop(); }
			}
			if( doit.commandname=="closeup" ) {
				Parameter camera = getParameter( doit, "name" );
				string cameraName = camera.cval;
				Parameter target = getParameter( doit, "target" );
				string targetName = target.cval;
				Parameter speed = getParameter( doit, "speed" );
				Parameter dolly = getParameter( doit, "dolly" );
				string Dolly = dolly.cval;
				Parameter track = getParameter( doit, "track" );
				string Track = track.cval;
				Parameter type = getParameter( doit, "type" );
				string Type = type.cval;
				Parameter transition = getParameter( doit, "transition" );
				string Transition = transition.cval;
				Parameter adjx = getParameter( doit, "adjx" );
				float ADJX = adjx.fval;
				Parameter adjy = getParameter( doit, "adjy" );
				float ADJY = adjy.fval;
				Parameter adjz = getParameter( doit, "adjz" );
				float ADJZ = adjz.fval;
				Parameter adjrx = getParameter( doit, "adjrx" );
				float ADJRX = adjrx.fval;
				Parameter adjry = getParameter( doit, "adjry" );
				float ADJRY = adjry.fval;
				Parameter adjrz = getParameter( doit, "adjrz" );
				float ADJRZ = adjrz.fval;
				Parameter adjvangle = getParameter( doit, "adjvangle" );
				float ADJVANGLE = adjvangle.fval;
				Parameter adjpan = getParameter( doit, "adjpan" );
				float ADJPAN = adjpan.fval;
				Parameter adjtilt = getParameter( doit, "adjtilt" );
				float ADJTILT = adjtilt.fval;
				Parameter adjzoom = getParameter( doit, "adjzoom" );
				float ADJZOOM = adjzoom.fval;
				// dolly and track default to on for any text other than "off". twoshot and catch
				// read them the same way.
				bool DollySw=false;
				if( Dolly=="on" ) {
					DollySw=true;
				} else if( Dolly=="off" ) {
					DollySw=false;
				} else {
					DollySw=true;					// default
				}
				bool TrackSw=false;
				if( Track=="on" ) {
					TrackSw=true;
				} else if( Track=="off" ) {
					TrackSw=false;
				} else {
					TrackSw=true;					// default
				}
				E_CAMERA_TYPE camType;
				if     ( Type == "servo"   ) { camType = E_CAMERA_TYPE.ECT_SERVO;
				} else if( Type == "uniform" ) { camType = E_CAMERA_TYPE.ECT_UNIFORM;
				} else if( Type == "humanlike") { camType = E_CAMERA_TYPE.ECT_HUMANLIKE;
				} else                                { camType = E_CAMERA_TYPE.ECT_SERVO;
				}
				E_CAMERA_TRANSITION CamTransition;
				if     ( Transition == "immediate" ) 
					CamTransition = E_CAMERA_TRANSITION.ECT_IMMEDIATE;
				else if( Transition == "continuous" ) 
					CamTransition = E_CAMERA_TRANSITION.ECT_CONTINUOUS;
				else                                
					CamTransition = E_CAMERA_TRANSITION.ECT_CONTINUOUS;
				TCamera tcam = cameradb.getCameraByname( cameraName );
				if( tcam==null ) {
					// Unlike the other camera commands that create cameras, closeup returns
					// without creating one when the name is empty.
					if( string.IsNullOrEmpty( cameraName ) )
					{
						return;
					}
					cameradb.addCamera( cameraName );
					tcam = cameradb.getCameraByname( cameraName );
				}
				if( tcam!=null ) {
					float speed_ = speed.fval;
					if( speed_<0 ) { speed_=1.0f; }
					object target_;
					E_CAMERA_TARGET ectTarget = E_CAMERA_TARGET.ECT_CHARACTER;
					// The target is looked up as a character first and then as a prop. When
					// neither exists, the command returns, after the camera may already have been
					// created above.
					TCharacter ch = characterdb.getCharacterByname( targetName ); target_ = ch;
					if( ch!=null ) {
						ectTarget = E_CAMERA_TARGET.ECT_CHARACTER;
					} else {
						TProp p = propdb.getPropByname( targetName ); target_ = p;
						if( p!=null ) {
							ectTarget = E_CAMERA_TARGET.ECT_PROP;
						} else {
							return;
						}
					}
					tcam.Closeup( target_, ectTarget, speed_, speed.type, DollySw, TrackSw,
								  camType, CamTransition, 
								  ADJX, ADJY, ADJZ, ADJRX, ADJRY, ADJRZ, ADJVANGLE,
								  ADJPAN, ADJTILT, ADJZOOM, 
								  m_SkipScript 
								  );
					tcam.setCloseupAsync ( doit.wait );
				}
			}
			if( doit.commandname=="wait_closeup" ) {
				Parameter camera     = getParameter( doit, "name" );
				string cameraName = camera.cval;
				TCamera tcam = cameradb.getCameraByname( cameraName );
				if( tcam!=null ) { tcam.setCloseupAsync( true ); }
			}
			if( doit.commandname=="twoshot" ) {
				Parameter camera     = getParameter( doit, "name" );
				string cameraName = camera.cval;
				Parameter target1= getParameter( doit, "target1" );
				string target1Name = target1.cval;
				Parameter target2= getParameter( doit, "target2" );
				string target2Name = target2.cval;
				Parameter speed  = getParameter( doit, "speed" );
				Parameter dolly  = getParameter( doit, "dolly" );
				string Dolly = dolly.cval;
				Parameter track  = getParameter( doit, "track" );
				string Track = track.cval;
				Parameter type   = getParameter( doit, "type" );
				string Type = type.cval;
				Parameter transition = getParameter( doit, "transition" );
				string Transition = transition.cval;
				Parameter adjx   = getParameter( doit, "adjx" );
				float ADJX = adjx.fval;
				Parameter adjy   = getParameter( doit, "adjy" );
				float ADJY = adjy.fval;
				Parameter adjz   = getParameter( doit, "adjz" );
				float ADJZ = adjz.fval;
				Parameter adjrx  = getParameter( doit, "adjrx" );
				float ADJRX = adjrx.fval;
				Parameter adjry  = getParameter( doit, "adjry" );
				float ADJRY = adjry.fval;
				Parameter adjrz  = getParameter( doit, "adjrz" );
				float ADJRZ = adjrz.fval;
				Parameter adjvangle = getParameter( doit, "adjvangle" );
				float ADJVANGLE = adjvangle.fval;
				Parameter adjpan = getParameter( doit, "adjpan" );
				float ADJPAN = adjpan.fval;
				Parameter adjtilt = getParameter( doit, "adjtilt" );
				float ADJTILT = adjtilt.fval;
				Parameter adjzoom = getParameter( doit, "adjzoom" );
				float ADJZOOM = adjzoom.fval;
				bool DollySw=false;
				if( Dolly=="on" ) {
					DollySw=true;
				} else if( Dolly=="off" ) {
					DollySw=false;
				} else {
					DollySw=true;					// default
				}
				bool TrackSw=false;
				if( Track=="on" ) {
					TrackSw=true;
				} else if( Track=="off" ) {
					TrackSw=false;
				} else {
					TrackSw=true;					// default
				}
				E_CAMERA_TYPE camType;
				if      ( Type == "servo"    ) { camType = E_CAMERA_TYPE.ECT_SERVO;
				} else if( Type == "uniform" ) { camType = E_CAMERA_TYPE.ECT_UNIFORM;
				} else if( Type == "humanlike")  { camType = E_CAMERA_TYPE.ECT_HUMANLIKE;
				} else                                 { camType = E_CAMERA_TYPE.ECT_SERVO;
				}
				E_CAMERA_TRANSITION CamTransition;
				if             ( Transition == "immediate" ) 
					CamTransition = E_CAMERA_TRANSITION.ECT_IMMEDIATE;
				else if( Transition == "continuous" ) 
					CamTransition = E_CAMERA_TRANSITION.ECT_CONTINUOUS;
				else                                
					CamTransition = E_CAMERA_TRANSITION.ECT_CONTINUOUS;
				TCamera tcam = cameradb.getCameraByname( cameraName );
				if( tcam==null ) {
					cameradb.addCamera( cameraName );
					tcam = cameradb.getCameraByname( cameraName );
				}
				
				if( tcam!=null ) {
					float speed_ = speed.fval;
					if( speed_<0 ) { speed_=1.0f; }
					object target1_,target2_;
					E_CAMERA_TARGET ectTarget0 = E_CAMERA_TARGET.ECT_CHARACTER;
					E_CAMERA_TARGET ectTarget1 = E_CAMERA_TARGET.ECT_CHARACTER;
					// Both targets go through the same character-then-prop lookup, and if either
					// one is missing the command ends without a twoshot.
					TCharacter ch0 = characterdb.getCharacterByname( target1Name ); target1_ = ch0;
					if( ch0!=null ) {
						ectTarget0 = E_CAMERA_TARGET.ECT_CHARACTER;
					} else {
						TProp p0 = propdb.getPropByname( target1Name ); target1_ = p0;
						if( p0!=null ) {
							ectTarget0 = E_CAMERA_TARGET.ECT_PROP;
						} else {
							return;
						}
					}
					
					TCharacter ch1 = characterdb.getCharacterByname( target2Name ); target2_ = ch1;
					if( ch1!=null ) {
						ectTarget1 = E_CAMERA_TARGET.ECT_CHARACTER;
					} else {
						TProp p1 = propdb.getPropByname( target2Name ); target2_ = p1;
						if( p1!=null ) {
							ectTarget1 = E_CAMERA_TARGET.ECT_PROP;
						} else {
							return;
						}
					}
					tcam.Twoshot( target1_, target2_, ectTarget0, ectTarget1, speed_, speed.type, DollySw, TrackSw,
								  camType, CamTransition, 
								  ADJX, ADJY, ADJZ, ADJRX, ADJRY, ADJRZ, ADJVANGLE,
								  ADJPAN, ADJTILT, ADJZOOM, 
								  m_SkipScript
								  );
					tcam.setTwoshotAsync( doit.wait );
				}
			}
			if( doit.commandname == "wait_twoshot" ) {
				Parameter camera     = getParameter( doit, "name" );
				string cameraName = camera.cval;
				TCamera tcam = cameradb.getCameraByname( cameraName );
				if( tcam!=null ) { tcam.setTwoshotAsync( true ); }
			}
			if( doit.commandname == "catch" ) {
				Parameter camera     = getParameter( doit, "name" );
				string cameraName = camera.cval;
				Parameter target     = getParameter( doit, "target" );
				string targetName = target.cval;
				Parameter dolly      = getParameter( doit, "dolly" );
				string Dolly = dolly.cval;
				Parameter speed      = getParameter( doit, "speed" );
				Parameter track      = getParameter( doit, "track" );
				string Track = track.cval;
				Parameter adjx       = getParameter( doit, "adjx" );
				float ADJX = adjx.fval;
				Parameter adjy       = getParameter( doit, "adjy" );
				float ADJY = adjy.fval;
				Parameter adjz       = getParameter( doit, "adjz" );
				float ADJZ = adjz.fval;
				Parameter adjrx      = getParameter( doit, "adjrx" );
				float ADJRX = adjrx.fval;
				Parameter adjry      = getParameter( doit, "adjry" );
				float ADJRY = adjry.fval;
				Parameter adjrz      = getParameter( doit, "adjrz" );
				float ADJRZ = adjrz.fval;
				Parameter adjvangle = getParameter( doit, "adjvangle" );
				float ADJVANGLE = adjvangle.fval;
				bool DollySw=false;
				if( Dolly=="on" ) {
					DollySw=true;
				} else if( Dolly=="off" ) {
					DollySw=false;
				} else {
					DollySw=true;					// default
				}
				bool TrackSw=false;
				if( Track =="on" ) {
					TrackSw=true;
				} else if( Track=="off" ) {
					TrackSw=false;
				} else {
					TrackSw=true;					// default
				}
				TCamera tcam = cameradb.getCameraByname( cameraName );
				if( tcam==null ) {
					cameradb.addCamera( cameraName );
					tcam = cameradb.getCameraByname( cameraName );
				}
				if( tcam!=null ) {
					float speed_ = speed.fval;
					if( speed_<0 ) { speed_=1.0f; }
					object target_;
					E_CAMERA_TARGET ectTarget = E_CAMERA_TARGET.ECT_CHARACTER;
					TCharacter ch = characterdb.getCharacterByname( targetName ); target_ = ch;
					if( ch!=null ) {
						ectTarget = E_CAMERA_TARGET.ECT_CHARACTER;
					} else {
						TProp p = propdb.getPropByname( targetName ); target_ = p;
						if( p!=null ) {
							ectTarget = E_CAMERA_TARGET.ECT_PROP;
						} else {
							return;
						}
					}
					// catch takes no type or transition, and the speed's parser type is passed
					// next to its value as in closeup and twoshot.
					tcam.Catch( target_, ectTarget, DollySw, speed_, speed.type, TrackSw, 
								ADJX, ADJY, ADJZ, ADJRX, ADJRY, ADJRZ, ADJVANGLE,
								m_SkipScript );
					tcam.setCatchAsync( doit.wait );
				}
			}
			if( doit.commandname == "wait_catch" ) {
				Parameter camera     = getParameter( doit, "name" );
				string cameraName = camera.cval;
				TCamera tcam = cameradb.getCameraByname( cameraName );
				if( tcam!=null ) { tcam.setCatchAsync( true ); }
			}
			if( doit.commandname == "revolve" ) {
				Parameter camera     = getParameter( doit, "name" );
				string cameraName = camera.cval;
				Parameter target     = getParameter( doit, "target" );
				Parameter speed      = getParameter( doit, "speed" );
				Parameter x          = getParameter( doit, "x" );
				Parameter y          = getParameter( doit, "y" );
				Parameter z          = getParameter( doit, "z" );
				Parameter ry         = getParameter( doit, "ry" );
				float speed_ = speed.fval;
				float X = x.fval;
				float Y = y.fval;
				float Z = z.fval;
				float RY = ry.fval;
				TCamera tcam = cameradb.getCameraByname( cameraName );
				if( tcam==null ) {
					cameradb.addCamera( cameraName );
					tcam = cameradb.getCameraByname( cameraName );
				}
				if( tcam!=null ) {
					if( speed_<0 ) { speed_=1.0f; }
					// A pis of EPPI_SCRIPT means a target was named, and the camera revolves around that
					// character or prop. Otherwise it revolves around the point x, y, z.
					if( target.pis==E_PARSER_PARAMETER_IS.EPPI_SCRIPT ) {
						string targetName = target.cval;
						object target_;
						E_CAMERA_TARGET ectTarget = E_CAMERA_TARGET.ECT_CHARACTER;
						TCharacter ch = characterdb.getCharacterByname( targetName ); target_ = ch;
						if( ch!=null ) {
							ectTarget = E_CAMERA_TARGET.ECT_CHARACTER;
						} else {
							TProp p = propdb.getPropByname( targetName ); target_ = p;
							if( p!=null ) {
								ectTarget = E_CAMERA_TARGET.ECT_PROP;
							} else {
								return;
							}
						}
						tcam.Revolve2( target_, ectTarget, RY, speed_, m_SkipScript );
						tcam.setRevolveAsync( doit.wait );
					} else {
						// Without a named target, the camera revolves about the point x, y, z by
						// ry at the given speed, where a negative speed has become 1.0.
						tcam.Revolve( X, Y, Z, RY, speed_, m_SkipScript );
						tcam.setRevolveAsync( doit.wait );
					}
				}
			}
			if( doit.commandname == "wait_revolve" ) {
				Parameter camera     = getParameter( doit, "name" );
				string cameraName = camera.cval;
				TCamera tcam = cameradb.getCameraByname( cameraName );
				if( tcam!=null ) { tcam.setRevolveAsync( true ); }
			}
			if( doit.commandname == "editcamera" ) {
				Parameter camera = getParameter( doit, "name");
				string camName = camera.cval;
				// The mode text, size and clip planes go to EditCamera as given, and only an
				// existing camera is edited.
				Parameter orth = getParameter( doit, "mode");
				string orthString = orth.cval ;
				Parameter size = getParameter( doit, "size");
				Parameter nearClipPlane = getParameter( doit, "nearClipPlane");
				Parameter farClipPlane = getParameter( doit, "farClipPlane");
				float Size = size.fval;
				float NearClipPlane = nearClipPlane.fval;
				float FarClipPlane = farClipPlane.fval;
				
				TCamera c = cameradb.getCameraByname( camName );
				if( c!=null ) {
					c.EditCamera( orthString, Size, NearClipPlane, FarClipPlane );
				}
			}
			if( doit.commandname == "autoswitching" ) {
				Parameter autoSwitch = getParameter(doit, "switch" );
				string autoSwitchString = autoSwitch.cval;
                this.m_CameraAutoswitching = ((autoSwitchString == "on") ? true : false);    // autoSwitch					
			}
			if( doit.commandname == "delete" ) {
				Parameter camera = getParameter( doit, "name" );
				string camName = camera.cval;
				TCamera c = cameradb.getCameraByname( camName );
				if( c!=null ) {
					cameradb.Delete( camName );
				}
			}
		} else if( doit.eventname == "light" ) {
			Parameter light = getParameter( doit, "name" );
			string lightName = light.cval;
			// Every light command needs a name. An empty name ends the command before any branch
			// runs.
			if( string.IsNullOrEmpty(lightName) )
			{
				return;
			}
			// point, flat, spot and ambient create the light when the name is new, while switch
			// and delete act only on an existing light. Each color is built from r, g and b with
			// alpha 1.
			if( doit.commandname=="point" ) {
				Parameter x   = getParameter( doit, "x");
				float X = x.fval;
				Parameter y    = getParameter( doit, "y");
				float Y = y.fval;
				Parameter z    = getParameter( doit, "z");
				float Z= z.fval;
				Parameter r    = getParameter( doit, "r");
				float R= r.fval;
				Parameter g    = getParameter( doit, "g");
				float G= g.fval;
				Parameter b    = getParameter( doit, "b");
				float B= b.fval;
				Parameter constant    = getParameter( doit, "constant");
				float Constant= constant.fval;
				Parameter linear    = getParameter( doit, "linear");
				float Linear= linear.fval;
				Parameter quadratic    = getParameter( doit, "quadratic");
				float Quadratic= quadratic.fval;
				Parameter intensity    = getParameter( doit, "intensity");
				float Intensity= intensity.fval;
				Parameter range    = getParameter( doit, "range");
				float Range= range.fval;
				TLight t = lightdb.getLightByname(lightName );
				if( t==null ) {
					lightdb.addLight( lightName );
					t = lightdb.getLightByname( lightName );
				} 
				if( t!=null ) {
					t.Point( new Color( R, G, B, 1 ), new Vector3( X, Y, Z ), Constant, Linear, Quadratic, Intensity, Range );
				}
			} if( doit.commandname == "flat" ) {
				float X = getParameter( doit, "x" ).fval;
				float Y = getParameter( doit, "y" ).fval;
				float Z = getParameter( doit, "z" ).fval;
				float R = getParameter( doit, "r" ).fval;
				float G = getParameter( doit, "g" ).fval;
				float B = getParameter( doit, "b" ).fval;
				float VX = getParameter( doit, "vx" ).fval;
				float VY = getParameter( doit, "vy" ).fval;
				float VZ = getParameter( doit, "vz" ).fval;
				float Intensity = getParameter( doit, "intensity" ).fval;
				TLight t = lightdb.getLightByname( lightName );
				if( t==null ) {
					lightdb.addLight( lightName );
					t = lightdb.getLightByname( lightName );
				}
				if( t!=null ) {
					t.Flat( new Color( R, G, B, 1 ), new Vector3( X, Y, Z ), new Vector3( VX, VY, VZ ), Intensity );
				}
			} if( doit.commandname == "spot" ) {
				float X = getParameter( doit, "x" ).fval;
				float Y = getParameter( doit, "y" ).fval;
				float Z = getParameter( doit, "z" ).fval;
				float R = getParameter( doit, "r" ).fval;
				float G = getParameter( doit, "g" ).fval;
				float B = getParameter( doit, "b" ).fval;
				float VX = getParameter( doit, "vx" ).fval;
				float VY = getParameter( doit, "vy" ).fval;
				float VZ = getParameter( doit, "vz" ).fval;
				float Constant = getParameter( doit, "constant" ).fval;
				float Linear = getParameter( doit, "linear" ).fval;
				float Quadratic = getParameter( doit, "quadratic" ).fval;
				float Intensity = getParameter( doit, "intensity" ).fval;
				float Spotangle = getParameter( doit, "spotangle" ).fval;
				TLight t = lightdb.getLightByname( lightName );
				if( t==null ) {
					lightdb.addLight( lightName );
					t = lightdb.getLightByname( lightName );
				}
				if( t!=null ) {
					t.Spot( new Color( R, G, B, 1 ), new Vector3( X, Y, Z ), new Vector3( VX, VY, VZ ), Constant, Linear, Quadratic, Intensity, Spotangle );
				}
			} if( doit.commandname == "ambient" ) {
				float R = getParameter( doit, "r" ).fval;
				float G = getParameter( doit, "g" ).fval;
				float B = getParameter( doit, "b" ).fval;
				TLight t = lightdb.getLightByname( lightName );
				if( t==null ) {
					lightdb.addLight( lightName );
					t = lightdb.getLightByname( lightName );
				}
				if( t!=null ) {
					t.Ambient( new Color( R, G, B, 1 ) );
				}
			} if( doit.commandname == "switch" ) {
				string Switch = getParameter( doit, "switch" ).cval;
				TLight t = lightdb.getLightByname( lightName );
				if( t!=null ) {
                    bool switchL;
                    if (Switch == "on") {
                        switchL = true;
                    } else {
                        switchL = false;
                    }
                    t.Switch(switchL);
				}
			} if( doit.commandname == "delete" ) {
				TLight t = lightdb.getLightByname( lightName );
				if( t!=null ) {
					lightdb.Delete( lightName );
				}
			}
		} else if( doit.eventname == "set" ) {
			Parameter set = getParameter( doit, "name" );
			string setName = set.cval;
			// Set commands also need a name, and an empty one does nothing.
			if( string.IsNullOrEmpty(setName) )
			{
				return;
			}
			if( doit.commandname=="openmodel" ) {
				Parameter file = getParameter( doit, "filename" );
				string Filename = file.cval;
				TSet ts = setdb.getSetByname( setName );
				if( ts==null ) {
					setdb.addSet( setName );
					ts = setdb.getSetByname( setName );
				}
				if( ts!=null ) {
					ts.OpenModel( Filename );
					// The openmodel wait flag is always set, so the script holds until the model
					// has loaded whatever the wait option says.
					ts.setOpenmodelAsync( true );
				}
				if( setdb.numset==0 ) {
					m_ActiveSet = ts;
				}
			} else if( doit.commandname=="position" ) {
				float X = getParameter( doit, "x" ).fval;
				float Y = getParameter( doit, "y" ).fval;
				float Z = getParameter( doit, "z" ).fval;
				TSet ts = setdb.getSetByname( setName );
				if( ts!=null ) {
					ts.SetPosition( new Vector3( X, Y, Z ) );
				}
			} else if( doit.commandname=="action" ) {
				string Action = getParameter( doit, "action" ).cval;
				float Speed = getParameter( doit, "speed" ).fval;
				TSet ts = setdb.getSetByname( setName );
				if( ts!=null ) {
					bool wait = doit.wait;
					// A negative speed becomes 1.0. Unlike openmodel, set action waits only when
					// the command asks.
					if( Speed<0 ) { Speed = 1.0f; }
					ts.Action( Action, Speed );
					ts.setActionAsync( wait );
				}
			} else if( doit.commandname=="wait_action" ) {
				TSet ts = setdb.getSetByname( setName );
				if( ts!=null ) {
					ts.setActionAsync( true );
				}
			} else if( doit.commandname=="change" ) {
				// The text NULL deactivates the current active set without activating another. For
				// any other name, the old active set is deactivated, the new one is activated and
				// m_ActiveSet follows. A name that matches no set changes nothing, and naming the
				// active set again only updates m_ActiveSet.
				TSet ts = setdb.getSetByname( setName );
				if( setName!="NULL" ) {
					if( ts!=null ) {
						TSet ts_old = setdb.getActiveSet();
						if( ts_old!=null ) {
							if( ts_old!=ts ) {
								ts_old.isActive = false;
								ts.isActive     = true;
							}
						} else {
							ts.isActive     = true;
						}
						m_ActiveSet = ts;
					}
				} else {
					TSet ts_old = setdb.getActiveSet();
					// ts is null here unless a set is actually named NULL, and this test leaves
					// such a set active when it is the active one.
					if( ( ts_old!=null )&&( ts_old!=ts) ) { ts_old.isActive = false; }
				}
			}
		} else if( doit.eventname == "prop" ) {
			// Creates the prop when the name is new and, like set openmodel, always waits for the
			// model to load.
			if( doit.commandname=="openmodel" ) {
				Parameter prop = getParameter( doit, "name" );
				string propName = prop.cval;
				Parameter file = getParameter( doit, "filename" );
				string Filename = file.cval;
				TProp tp = propdb.getPropByname( propName );
				if( tp==null ) {
					propdb.addProp( propName );
					tp = propdb.getPropByname( propName );
				}
				if( tp!=null ) {
					tp.OpenModel( Filename );
					tp.setOpenmodelAsync( true );
				}
			} else if( doit.commandname=="openimageplate" ) {
				Parameter prop = getParameter( doit, "name" );
				string propName = prop.cval;
				Parameter file = getParameter( doit, "filename" );
				string Filename = file.cval;
				Parameter hsize = getParameter( doit, "hsize" );
				float HSize = hsize.fval;
				Parameter vsize = getParameter( doit, "vsize" );
				float VSize = vsize.fval;
				Parameter aspect = getParameter( doit, "aspect" );
				string Aspect = aspect.cval;
				TProp tp = propdb.getPropByname( propName);
				if( tp==null ) {
					propdb.addProp( propName );
					tp = propdb.getPropByname( propName );
				}
				if( tp!=null ) {
					tp.OpenImagePlate( propName, Filename, HSize, VSize, Aspect );
					// Image plates also wait for the image to load whatever the wait option says.
					tp.setOpenimageplateAsync( true );
				}
			} else if( doit.commandname=="openmovieplate" ) {
				Parameter prop = getParameter( doit, "name" );
				string propName = prop.cval;
				Parameter moviename = getParameter( doit, "moviename" );
				string Moviename = moviename.cval;
				Parameter hsize = getParameter( doit, "hsize" );
				float HSize = hsize.fval;
				Parameter vsize = getParameter( doit, "vsize" );
				float VSize = vsize.fval;
				TMovie tm = moviedb.getMovieByname( Moviename );
				// A movie plate needs a movie already opened by the movie open command that also
				// reports itself available. Otherwise the command ends before any prop is created.
				if( tm==null ) { return; }
				if( tm.checkAvailability()==false ) { return; }
				TProp tp = propdb.getPropByname( propName );
				if( tp==null ) {
					propdb.addProp( propName );
					tp = propdb.getPropByname( propName );
				}
				if( tp!=null ) {
					tp.OpenMoviePlate( propName, ref tm, HSize, VSize );
				}
			} else if( doit.commandname=="openwebcamplate" ) {
				Parameter prop = getParameter( doit, "name");
				string propName = prop.cval;
				Parameter hsize = getParameter( doit, "hsize");
				float HSize = hsize.fval;
				Parameter vsize = getParameter( doit, "vsize");
				float VSize = vsize.fval;
				Parameter devicename = getParameter( doit,"devicename");
				string DeviceName = devicename.cval;
				TProp tp = propdb.getPropByname( propName );
				if( tp == null ) {
					propdb.addProp( propName );
					tp = propdb.getPropByname( propName );
				}
				if( tp != null ) {
					// The webcam plate is created without any wait. The webcam play, pause, stop
					// and resume commands later find its TWebCamera.
					tp.OpenWebCamPlate( propName, HSize, VSize, DeviceName );
				}
			} else if (doit.commandname == "openanimationplate") {
				Parameter prop = getParameter( doit, "name");
				string propName = prop.cval;
				Parameter jsonfile = getParameter( doit, "jsonfile");
				string Jsonfile = jsonfile.cval;
				Parameter hsize = getParameter( doit, "hsize");
				float HSize = hsize.fval;
				Parameter vsize = getParameter( doit, "vsize");
				float VSize = vsize.fval;
				Parameter fps = getParameter(doit,"fps");
				float FPS = fps.fval;
				Parameter aspect = getParameter(doit, "aspect");
				string Aspect = aspect.cval;

				TProp tp = propdb.getPropByname( propName);
				if( tp==null ) {
					propdb.addProp( propName );
					tp = propdb.getPropByname( propName );
				}
				if( tp!=null ) {
					tp.OpenAnimationPlate( Jsonfile, HSize, VSize, Aspect, FPS );
					// Animation plates wait unconditionally as well. waiting checks this flag
					// through getOpenAnimationimageplateAsync.
					tp.setOpenAnimationimageplateAsync( true );
				}
			} else if (doit.commandname == "animationplay") {
				Parameter prop = getParameter( doit, "name");
				string propName = prop.cval;
				Parameter sw = getParameter( doit, "switch");
				string Switch = sw.cval;
				bool swA;
				if (Switch == "on") {
					swA = true;
				} else {
					swA = false;
				}
				// Creates an empty prop when the name is new, then turns animation playback on
				// only for the exact text "on".
				TProp tp = propdb.getPropByname (propName);
				if (tp == null) {
					propdb.addProp (propName);
					tp = propdb.getPropByname (propName);
				}
				if( tp!=null ) {
					tp.AnimationPlay (swA);
				}

			} else if( doit.commandname=="position" ) {
				Parameter prop = getParameter( doit, "name" );
				string propName = prop.cval;
				Parameter x = getParameter( doit, "x" );
				float X = x.fval;
				Parameter y = getParameter( doit, "y" );
				float Y = y.fval;
				Parameter z = getParameter( doit, "z" );
				float Z = z.fval;
				Parameter rx = getParameter( doit, "rx" );
				float RX = rx.fval;
				Parameter ry = getParameter( doit, "ry" );
				float RY = ry.fval;
				Parameter rz = getParameter( doit, "rz" );
				float RZ = rz.fval;
				Parameter scale = getParameter( doit, "scale" );
				float Scale = scale.fval;
				TProp tp = propdb.getPropByname( propName );
				if( tp!=null ) {
					// Position, rotation and scale are applied together and at once. An unknown
					// prop is ignored.
					tp.SetPosition( new Vector3( X, Y, Z ) );
					tp.SetRotation( new Vector3( RX, RY, RZ ) );
					tp.SetScale( Scale );
				}
			} else if( doit.commandname=="visible" ) {
				Parameter prop = getParameter( doit, "name" );
				string propName = prop.cval;
				Parameter s = getParameter( doit, "switch" );
				string ss = s.cval;
                bool visibleSw;
                if (ss == "on") {
                    visibleSw = true;
                } else {
                    visibleSw = false;
                }
                TProp tp = propdb.getPropByname( propName );
				if( tp!=null ) {
					// Only the prop's active state changes: "on" shows it, and any other text
					// hides it.
					tp.setActive( visibleSw );
				}
			} else if( doit.commandname=="action" ) {
				Parameter prop = getParameter( doit, "name" );
				string propName = prop.cval;
				Parameter action = getParameter( doit, "action" );
				string Action = action.cval;
				bool wait = doit.wait;
				TProp tp = propdb.getPropByname( propName);
				if( tp!=null ) {
					tp.Action( Action );
					tp.setActionAsync( wait );
				}
			} else if( doit.commandname=="wait_action" ) {
				Parameter prop = getParameter( doit, "name" );
				string propName = prop.cval;
				TProp tp = propdb.getPropByname( propName );
				if( tp!=null ) {
					tp.setActionAsync( true );
				}
			} else if( doit.commandname=="attach" ) {
				Parameter prop = getParameter( doit, "name" );
				string propName = prop.cval;
				Parameter target = getParameter( doit, "target" );
				string Targetname = target.cval;
				Parameter joint = getParameter( doit, "joint" );
				string JointName = joint.cval;
				Parameter sw = getParameter( doit, "switch" );
				string Switch = sw.cval;
				Parameter x = getParameter( doit, "x" );
				float X = x.fval;
				Parameter y = getParameter( doit, "y" );
				float Y = y.fval;
				Parameter z = getParameter( doit, "z" );
				float Z = z.fval;
				Parameter rx = getParameter( doit, "rx" );
				float RX = rx.fval;
				Parameter ry = getParameter( doit, "ry" );
				float RY = ry.fval;
				Parameter rz = getParameter( doit, "rz" );
				float RZ = rz.fval;
				Parameter scale = getParameter( doit, "scale" );
				float Scale = scale.fval;
				TProp tp = propdb.getPropByname( propName );
				if( tp!=null ) {
					bool Switched;
					// Only "on" gives true; "off" and every other text give false.
					if      ( Switch == "on"  ) { Switched = true;
					} else if ( Switch == "off" ) { Switched = false;
					} else                          { Switched = false;
					}
					E_JOINT checkJoint;
					try {
						// The joint name must match an E_JOINT member exactly, because Enum.Parse
						// is called without ignoring case. A failed parse logs a message naming
						// the prop, target and joint, then ends the command.
						checkJoint = (E_JOINT)System.Enum.Parse(typeof(E_JOINT), JointName);
					}
					catch (ArgumentException ae) {
						TError.Log (this.gameObject, String.Format("prop「{0}」をtarget「{1}」のjoint「{2}」にアタッチするのに失敗しました。", propName, Targetname, JointName), ae);
						return;
					}
					object target_;
					E_CAMERA_TARGET ectTarget = E_CAMERA_TARGET.ECT_CHARACTER;
					// The target is a character or, failing that, a prop. E_CAMERA_TARGET tells
					// Attach which kind it received.
					TCharacter ch = characterdb.getCharacterByname( Targetname ); target_ = ch;
					if( ch!=null ) {
						ectTarget = E_CAMERA_TARGET.ECT_CHARACTER;
					} else {
						TProp p = propdb.getPropByname( Targetname ); target_ = p;
						if( p!=null ) {
							ectTarget = E_CAMERA_TARGET.ECT_PROP;
						} else {
							return;
						}
					}
					tp.Attach( target_, ectTarget, checkJoint, Switched, X, Y, Z, RX, RY, RZ, Scale );
				}
			} else if( doit.commandname=="move" ) {
				string propName = getParameter( doit, "name" ).cval;
				Parameter x          = getParameter( doit, "x" );
				Parameter y          = getParameter( doit, "y" );
				Parameter z          = getParameter( doit, "z" );
				Parameter rx         = getParameter( doit, "rx" );
				Parameter ry         = getParameter( doit, "ry" );
				Parameter rz         = getParameter( doit, "rz" );
				Parameter scale      = getParameter( doit, "scale" );
				Parameter tspeed     = getParameter( doit, "tspeed" );
				Parameter rspeed     = getParameter( doit, "rspeed" );
				Parameter sspeed     = getParameter( doit, "sspeed" );
				float X      = x.fval;
				float Y      = y.fval;
				float Z      = z.fval;
				float RX     = rx.fval;
				float RY     = ry.fval;
				float RZ     = rz.fval;
				float Scale  = scale.fval;
				float TSpeed = tspeed.fval;
				float RSpeed = rspeed.fval;
				float SSpeed = sspeed.fval;
				
				TProp tp = propdb.getPropByname( propName );
				if( tp!=null ) {
					E_PARSER_PARAMETER_IS xsys    = x.pis;
					E_PARSER_PARAMETER_IS ysys    = y.pis;
					E_PARSER_PARAMETER_IS zsys    = z.pis;
					E_PARSER_PARAMETER_IS rxsys   = rx.pis;
					E_PARSER_PARAMETER_IS rysys   = ry.pis;
					E_PARSER_PARAMETER_IS rzsys   = rz.pis;
					E_PARSER_PARAMETER_IS scalesys= scale.pis;
					E_PARSER_PARAMETER_TYPE tspeedtype = tspeed.type;
					E_PARSER_PARAMETER_TYPE rspeedtype = rspeed.type;
					E_PARSER_PARAMETER_TYPE sspeedtype = sspeed.type;
					// Position, rotation and scale are three separate moves, each started only
					// when one of its values is not EPPI_SYSTEM, and each with its own speed and
					// wait flag. For example, a move that gives only ry starts just Moverot at
					// rspeed.
					if( (xsys!=E_PARSER_PARAMETER_IS.EPPI_SYSTEM)
					 || (ysys!=E_PARSER_PARAMETER_IS.EPPI_SYSTEM)
					 || (zsys!=E_PARSER_PARAMETER_IS.EPPI_SYSTEM) )
					{
						tp.Movepos( X, Y, Z, xsys, ysys, zsys, TSpeed, tspeedtype, m_SkipScript );
						tp.setMoveposAsync( doit.wait );
					}
					if( (rxsys!=E_PARSER_PARAMETER_IS.EPPI_SYSTEM)
					 || (rysys!=E_PARSER_PARAMETER_IS.EPPI_SYSTEM)
					 || (rzsys!=E_PARSER_PARAMETER_IS.EPPI_SYSTEM) )
					{
						tp.Moverot( RX, RY, RZ, rxsys, rysys, rzsys, RSpeed, rspeedtype, m_SkipScript );
						tp.setMoverotAsync( doit.wait );
					}
					if( scalesys!=E_PARSER_PARAMETER_IS.EPPI_SYSTEM )
					{
						tp.Movescale( Scale, scalesys, SSpeed, sspeedtype, m_SkipScript );
						tp.setMovescaleAsync( doit.wait );
					}
				}
			} else if( doit.commandname=="wait_move" ) {
				string propName = getParameter( doit, "name" ).cval;
				TProp tp = propdb.getPropByname( propName );
				if( tp!=null ) {
					tp.setMoveposAsync( true );
					tp.setMoverotAsync( true );
					tp.setMovescaleAsync( true );
				}
			} else if( doit.commandname=="delete" ) {
				Parameter prop = getParameter( doit, "name" );
				string propName = prop.cval;
				TProp tp = propdb.getPropByname( propName );
				if( tp!=null ) {
					propdb.Delete( propName );
				}
			} else if ( doit.commandname=="attachurl" ) {
				Parameter prop = getParameter( doit, "name" );
				string propName = prop.cval;
				Parameter url  = getParameter( doit, "url" );
				string URLString = url.cval;
				TProp tp = propdb.getPropByname( propName );
				if( tp!=null ) {
					// The prop gets a mesh collider, and its URL entry is replaced. An existing
					// entry for the name is removed and a new one appended, so the list keeps one
					// entry per prop, with the latest at the end.
					tp.AddMeshCollider();
					int	eventProp = -1;
					for( int i=0; i<propeventdb.Count; i++ ) {
						if( propeventdb[i].objname==propName ) {
							eventProp=i;
							break;
						}
					}
					if( eventProp==-1 ) {
						PropEvent pE = new PropEvent();
						pE.objname	= propName;
						pE.url		= URLString;
						propeventdb.Add( pE  );
					} else {
						propeventdb.RemoveAt( eventProp );
						PropEvent pE = new PropEvent();
						pE.objname	= propName;
						pE.url		= URLString;
						propeventdb.Add( pE  );
					}
				}
			}
		} else if( doit.eventname == "sound" ) {
			if( doit.commandname=="open" ) {
				Parameter audiidParam = getParameter( doit, "name" );
				string audiid = audiidParam.cval;
				Parameter filenameParam = getParameter( doit, "filename" );
				string filename = filenameParam.cval;
				sounddb.CreateNewAudio( audiid, filename );
			} else if( doit.commandname=="play" ) {
                // play, wait_play, resume, goto, fade, wait_fade and level are ignored in skip
                // mode, while open, stop, delete and pause still run.
                if( m_SkipScript ) { return; }
				Parameter audiidParam = getParameter( doit, "name" );
				string audiid = audiidParam.cval;
				Parameter fromParam = getParameter( doit, "from" );
				float from = fromParam.fval;
				Parameter toParam = getParameter( doit, "to" );
				float to = toParam.fval;
				Parameter repeatParam = getParameter( doit, "repeat" );
				float repeat = repeatParam.fval;
				bool wait = doit.wait;
				TSound sound = sounddb.Search( audiid );
				if( sound!=null ) {
					sound.Play(from,to, repeat);
					sound.setPlayAsync( wait );
				}
			} else if( doit.commandname=="wait_play" ) {
                if( m_SkipScript ) { return; }
				Parameter audiidParam = getParameter( doit, "name" );
				string audiid = audiidParam.cval;
				TSound sound = sounddb.Search( audiid );
				if( sound!=null ) {
					sound.setPlayAsync( true );
				}
			} else if( doit.commandname=="stop") {
				Parameter audiidParam = getParameter( doit, "name" );
				string audiid = audiidParam.cval;
				TSound sound = sounddb.Search(audiid);
				if( sound!=null ) {
					sound.Stop();
				}
			} else if( doit.commandname=="delete" ) {
				Parameter audiidParam = getParameter( doit, "name" );
				string audiid = audiidParam.cval;
				TSound sound = sounddb.Search( audiid );
				if( sound!=null ) {
					sounddb.Delete( audiid );
				}
			} else if( doit.commandname=="pause" ) {
				Parameter audiidParam = getParameter( doit, "name" );
				string audiid = audiidParam.cval;
				TSound sound = sounddb.Search( audiid );
				if( sound!=null ) {
					sound.Pause();
				}
			} else if( doit.commandname=="resume" ) {
                if( m_SkipScript ) { return; }
				Parameter audiidParam = getParameter( doit, "name" );
				string audiid = audiidParam.cval;
				TSound sound = sounddb.Search( audiid );
				if( sound!=null ) {
					sound.Resume();
				}
			} else if( doit.commandname=="goto" ) 
            {
                if( m_SkipScript ) { return; }
                Parameter audiidParam = getParameter(doit, "name");
                string audiid = audiidParam.cval;
                Parameter timeParam = getParameter(doit, "time");
                float time = timeParam.fval;

                TSound sound = sounddb.Search(audiid);
                if (sound != null)
                {
                    // The time is turned into text with ToString before it reaches Goto.
                    sound.Goto(time.ToString());
                }
			} else if( doit.commandname=="fade" ) {
                if( m_SkipScript ) { return; }
                // db starts at -1, but every branch below that uses db gives it a new value first.
                float db = -1.0f;
				Parameter audiidParam = getParameter( doit, "name" );
				string audiid = audiidParam.cval;
				Parameter levelParam = getParameter( doit, "level" );
				string level = levelParam.cval;
				Parameter fadespeedParam = getParameter( doit, "speed" );
				float fadespeed = fadespeedParam.fval;
				bool wait = doit.wait;
				TSound sound = sounddb.Search( audiid );
				if ((sound != null))
                {
                    int unitIndex = 0;
                    // The wait flag is set before the fade starts.
                    sound.setFadeAsync(wait);
                    // The level text becomes a linear gain. "on" is 1 and "off" is 0. Text
                    // containing dB converts decibels as 10^(dB/20), so "-6dB" gives about 0.501
                    // and "0dB" gives 1. Text containing bg gives 10^(-0.5), about 0.316, which is
                    // -10 dB. Anything else is read as a plain number, and text that fails to
                    // parse gives 0, because TryParse sets its output to 0.
                    if (level == "on")
                    {
                        sound.Fade(1.0f, fadespeed);
                    }
                    else if (level == "off")
                    {
                        sound.Fade(0.0f, fadespeed);
                    }
                    else if ((unitIndex = level.IndexOf("dB")) != -1)
                    {
                        // Only the text before dB is parsed, with the invariant culture, so the
                        // decimal separator is a period. Text there that is not a number makes
                        // float.Parse throw.
                        db = float.Parse(level.Substring(0, unitIndex), CultureInfo.InvariantCulture);
                        db = Mathf.Pow(10.0f, db / 20.0f);
                        sound.Fade(db, fadespeed);
                    }
                    else if ((unitIndex = level.IndexOf("bg")) != -1)
                    {
                        db = Mathf.Pow(10.0f, -0.5f);
                        sound.Fade(db, fadespeed);
                    }
                    else
                    {
                        float.TryParse(level, NumberStyles.Float, CultureInfo.InvariantCulture, out db);
                        sound.Fade(db, fadespeed);
                    }
                }
            } else if( doit.commandname=="wait_fade" ) 
            {
                if( m_SkipScript ) { return; }
                Parameter audiidParam = getParameter(doit, "name");
                string audiid = audiidParam.cval;
                TSound sound = sounddb.Search(audiid);
                if (sound != null)
                {
                    sound.setFadeAsync(true);
                }
            } else if( doit.commandname=="level" ) {
                // Same level rules as fade, applied at once without a speed or a wait flag.
                if( m_SkipScript ) { return; }
                float db=-1.0f;
                Parameter audiidParam = getParameter(doit, "name");
                string audiid = audiidParam.cval;
                Parameter levelParam = getParameter(doit, "level");
                string level = levelParam.cval;
                TSound sound = sounddb.Search(audiid);
                if (sound != null)
                {
                    int unitIndex = 0;
                    if (level == "on")
                    {
                        sound.Level(1.0f);
                    }
                    else if (level == "off")
                    {
                        sound.Level(0.0f);
                    }
                    else if ((unitIndex = level.IndexOf("dB")) != -1)
                    {
                        db = float.Parse(level.Substring(0, unitIndex), CultureInfo.InvariantCulture);
                        db = Mathf.Pow(10.0f, db / 20.0f);
                        sound.Level(db);
                    }
                    else if ((unitIndex = level.IndexOf("bg")) != -1)
                    {
                        db = Mathf.Pow(10.0f, -0.5f);
                        sound.Level(db);
                    }
                    else
                    {
                        float.TryParse(level, NumberStyles.Float, CultureInfo.InvariantCulture, out db);
                        sound.Level(db);
                    }
                }
            }
        } else if( doit.eventname == "drawing" ) {
            /* Start Custome codes */
            if ( doit.commandname=="openbase" ) {
				// Drawing commands pass most values as text and leave their parsing to the drawing
				// database. layer is read as a number and turned back into text with ToString.
				Parameter NameP = getParameter( doit, "name" );
				string name = NameP.cval;
				Parameter xP = getParameter( doit, "x" );
				string x = xP.cval;
				Parameter yP = getParameter( doit, "y" );
				string y = yP.cval;
				Parameter refmodeP = getParameter( doit, "refmode" );
				string refmode = refmodeP.cval;
				Parameter heightP = getParameter( doit, "height" );
				string height = heightP.cval;
				Parameter widthP = getParameter( doit, "width" );
				string width = widthP.cval;
				Parameter layerP = getParameter( doit, "layer" );
				float layer = layerP.fval;
				Parameter colorP = getParameter( doit, "color" );
                string color = colorP.cval;
                drawingdb.OpenBase(name, x, y, refmode, height, width, layer.ToString(), color);
			}
            if ( doit.commandname=="settext" ) {
				Parameter NameP = getParameter( doit, "name" );
				string name = NameP.cval;
				Parameter textP = getParameter( doit, "text" );
				string text = textP.cval;
				Parameter parentP = getParameter( doit, "parent" );
				string parent = parentP.cval;
				Parameter xP = getParameter( doit, "x" );
				string x = xP.cval;
				Parameter yP = getParameter( doit, "y" );
				string y = yP.cval;
				Parameter refmodeP = getParameter( doit, "refmode" );
				string refmode = refmodeP.cval;
				Parameter heightP = getParameter( doit, "height" );
				string height = heightP.cval;
				Parameter widthP = getParameter( doit, "width" );
				string width = widthP.cval;
				Parameter alignP = getParameter( doit, "align" );
				string align = alignP.cval;
				Parameter overtextP = getParameter( doit, "overtext" );
				string overtext = overtextP.cval;
				Parameter languageP = getParameter( doit, "language" );
				string language = languageP.cval;
				Parameter basecolorP = getParameter( doit, "basecolor" );
				string basecolor = basecolorP.cval;
				Parameter halftoneP = getParameter( doit, "halftone" );
				string halftone = halftoneP.cval;
                drawingdb.SetText(name, text, parent, x, y, refmode, height, width, align, overtext, language, basecolor, halftone);
			}
            if ( doit.commandname=="setimage" ) {
				Parameter NameP = getParameter( doit, "name" );
				string name = NameP.cval;
				Parameter filenameP = getParameter( doit, "filename" );
				string filename = filenameP.cval;
				Parameter parentP = getParameter( doit, "parent" );
				string parent = parentP.cval;
				Parameter xP = getParameter( doit, "x" );
				string x = xP.cval;
				Parameter yP = getParameter( doit, "y" );
				string y = yP.cval;
				Parameter refmodeP = getParameter( doit, "refmode" );
				string refmode = refmodeP.cval;
				Parameter heightP = getParameter( doit, "height" );
				string height = heightP.cval;
				Parameter widthP = getParameter( doit, "width" );
				string width = widthP.cval;
				Parameter alignP = getParameter( doit, "align" );
				string align = alignP.cval;
				Parameter aspectP = getParameter( doit, "aspect" );
				string aspect = aspectP.cval;
                // A setimage drawing holds the script in waiting until its texture loads, with no
                // wait option needed.
                drawingdb.SetImage(name, filename, parent, x, y, refmode, height, width, align, aspect);
            }
            if( doit.commandname=="display" ) {
				Parameter NameP = getParameter( doit, "name" );
				string name = NameP.cval;
				Parameter switchP = getParameter( doit, "switch" );
				string dispswitch = switchP.cval;
                TDrawing drawing = drawingdb.Search(name);
                if (drawing != null) {
                    // Display receives the switch text unchanged.
                    drawing.Display(dispswitch);
                }
            }
            if( doit.commandname=="move" ) {
				Parameter NameP = getParameter( doit, "name" );
				string name = NameP.cval;
				Parameter xP = getParameter( doit, "x" );
				string x = xP.cval;
				Parameter yP = getParameter( doit, "y" );
				string y = yP.cval;
				Parameter speedP = getParameter( doit, "speed" );
				float speed = speedP.fval;
				bool wait = doit.wait;
                TDrawing drawing = drawingdb.Search(name);
				// Acts only when the drawing found has exactly the requested Name. In skip mode
				// the whole layout is recomputed at once with LayoutAll.
				if( drawing != null && drawing.Name == name ) {
					drawing.Move(x,y, speed, m_SkipScript);
					drawing.setMoveAsync( wait );
					if( m_SkipScript ) { drawingdb.LayoutAll(); }
				}
            } if( doit.commandname=="wait_move" ) {
                                // wait_move and wait_fade are ignored in skip mode.
                                if( m_SkipScript ) { return; }
				Parameter NameP = getParameter( doit, "name" );
				string name = NameP.cval;
                TDrawing drawing = drawingdb.Search(name);
                if (drawing != null) {
                    drawing.setMoveAsync(true);
                }
            }
            if( doit.commandname=="stop" ) {
				Parameter NameP = getParameter( doit, "name" );
				string name = NameP.cval;
                TDrawing drawing = drawingdb.Search(name);
				if( drawing != null && drawing.Name == name ) {
					drawing.Stop();
				}
            } 
            if( doit.commandname=="fade" ) {
				Parameter NameP = getParameter( doit, "name" );
				string name = NameP.cval;
				Parameter transparentP = getParameter( doit, "transparent" );
				string transparent = transparentP.cval;
				Parameter speedP = getParameter( doit, "speed" );
				float speed = speedP.fval;
				bool wait = doit.wait;
                TDrawing drawing = drawingdb.Search(name);
                if (drawing != null) {
                    drawing.Fade(transparent, speed, m_SkipScript);
                    drawing.setFadeAsync(false);
                    if( m_SkipScript ) { drawingdb.LayoutAll(); }
                }
            } if( doit.commandname=="wait_fade" ) {
                                if( m_SkipScript ) { return; }
				Parameter NameP = getParameter( doit, "name" );
				string name = NameP.cval;
                TDrawing drawing = drawingdb.Search(name);
                if (drawing != null) {
                    drawing.setFadeAsync(false);
                }
            }
            if( doit.commandname=="delete" ) {
				Parameter NameP = getParameter( doit, "name" );
				string name = NameP.cval;
                TDrawing drawing = drawingdb.Search(name);
                if (drawing != null)
                {
                    drawingdb.Delete(name);
                }
            }
            /* End Custome codes */
        } else if( doit.eventname == "direct" ) {
			if( doit.commandname=="wait" ) {
                // Ignored in skip mode. A negative time becomes 1.0 before the direct command
                // starts waiting.
                if( m_SkipScript ) { return; }
				Parameter waittimeParam = getParameter( doit, "time" );
				float waittime = waittimeParam.fval;
				if( waittime<0 ) { waittime=1.0f; }
				directcommand.wait( waittime );
			}
			if( doit.commandname=="reset" ) {
				// A reset inside a script deletes everything and runs initialize. flagplay becomes
				// false, so the script stops after this line.
				reset();
			}
			if( doit.commandname=="end" ) {
				// Stops playback but keeps linenumber, so play or restart continue from the next
				// line.
				flagplay 		= false;
			}
			if( doit.commandname=="skipscript" ) {
				Parameter skipswitch = getParameter( doit, "switch" );
				string skipSwitch = skipswitch.cval;
               // Only the text "on" turns skip mode on. Turning it off enables the AudioListener
               // again, re-issues held character actions with skip off, and activates the camera
               // database's camera.
               this.m_SkipScript = ((skipSwitch == "on") ? true : false);
				if( !m_SkipScript ) {
					skipScript( false );
					cameradb.activateCamera();
				}
			}
            if (doit.commandname == "setcaption")
            {
                if (SubtitleAttributeValue == null)
                {
                    SubtitleAttributeValue = new SubtitleAttribute();
                }
                Parameter parameterP = getParameter(doit, "switch");
				string parameter = parameterP.cval;
                // displaytime and borderwidth are read as numbers and stored back as text; all
                // other attributes are stored as given.
                SubtitleAttributeValue.Displaytime = getParameter(doit, "displaytime").fval.ToString();
                SubtitleAttributeValue.Color = getParameter(doit, "color").cval;
                SubtitleAttributeValue.Font = getParameter(doit, "font").cval;
                SubtitleAttributeValue.FontSize = getParameter(doit, "fontsize").cval;
                SubtitleAttributeValue.X = getParameter(doit, "x").cval;
                SubtitleAttributeValue.Y = getParameter(doit, "y").cval;
                SubtitleAttributeValue.Height = getParameter(doit, "height").cval;
                SubtitleAttributeValue.Width = getParameter(doit, "width").cval;
                SubtitleAttributeValue.Border = getParameter(doit, "border").cval;
                SubtitleAttributeValue.BorderWidth = getParameter(doit, "borderwidth").fval.ToString();
                SubtitleAttributeValue.BorderColor = getParameter(doit, "bordercolor").cval;

                // The attributes are updated before the switch is checked, but they reach the
                // subtitle component only when the switch is not "off"; surrounding spaces in the
                // switch are ignored.
                if (parameter.Trim() == "off")
                {
                    SubtitleObject.Off();
                }
                else
                {
                    SubtitleObject.On();
                    SubtitleObject.SetSubtitleParameter(this.SubtitleAttributeValue);
                }
            }
            if (doit.commandname == "captionout")
            {
                SubtitleObject.Off();
            }
        } else if( doit.eventname == "cgenv" ) {
			if( doit.commandname=="bgcolor" ) {
				Parameter rP = getParameter( doit, "r" );
				Parameter gP = getParameter( doit, "g" );
				Parameter bP = getParameter( doit, "b" );
				float r = rP.fval;
				float g = gP.fval;
				float b = bP.fval;
				// The background goes to m_ActiveCamera when initialize created the default
				// camera, and otherwise to the camera database's active camera. r, g and b are
				// used as given, with full alpha.
				if( m_ActiveCamera!=null ) {
					m_ActiveCamera.GetComponent<Camera>().backgroundColor = new Color(r,g,b);
				} else {
					TCamera c = cameradb.getActiveCamera();
					if( c!=null ) {
						c.GetComponent<Camera>().backgroundColor = new Color(r,g,b);
					}
				}
			}
		} else if( doit.eventname == "super" ) {
			if( doit.commandname=="on" ) {
				Parameter xP = getParameter( doit, "x" );
                float X = xP.fval;
				Parameter yP = getParameter( doit, "y" );
                float Y = yP.fval;
				Parameter textP = getParameter( doit, "text" );
				string text = textP.cval;
				supercommand.SuperOn(X,Y,text);
			}else if( doit.commandname=="off" ) {
				supercommand.SuperOff();
			}
		} else if( doit.eventname == "movie" ) {
			// Every movie command reads the name first. open creates a movie only when the name is
			// new, and keeps an existing one unchanged.
			Parameter objName = getParameter( doit, "name" );
			string name = objName.cval;
			if( doit.commandname=="open" ) {
				Parameter file = getParameter( doit, "filename" );
				string filename = file.cval;
				TMovie movie = moviedb.getMovieByname( name );
				if( movie==null ) {
					moviedb.addMovie( name, filename );
					movie = moviedb.getMovieByname( name );
				}
			} else if( doit.commandname=="play" ) {
                if( m_SkipScript ) { return; }
				// movie play waits only when its own wait parameter reads exactly "yes"; doit.wait
				// is not used here.
				Parameter waitswitch = getParameter( doit,"wait" );
				string waitswitchP = waitswitch.cval;
				Parameter repeatTimes = getParameter( doit, "repeat" );
				int repeatTime = (int)repeatTimes.fval;
				TMovie movie = moviedb.getMovieByname( name );
				if( movie!=null ) {
					bool wait;
					if( waitswitchP=="yes" ) {
						wait=true;
					} else {
						wait=false;
					}
					movie.Play(repeatTime, m_SkipScript);
					movie.setMovieAsync( wait );
				}
			} else if( doit.commandname=="wait_play" ) {
				TMovie movie = moviedb.getMovieByname( name );
				if( movie!=null ) {
					movie.setMovieAsync( true );
				}
			} else if( doit.commandname=="pause" ) {
				TMovie movie = moviedb.getMovieByname( name );
				if( movie!=null ) {
					movie.Pause();
				}
			} else if( doit.commandname=="stop" ) {
				TMovie movie = moviedb.getMovieByname( name );
				if( movie!=null ) {
					movie.Stop();
				}
			} else if( doit.commandname=="resume" ) {
                if( m_SkipScript ) { return; }
				TMovie movie = moviedb.getMovieByname( name ); 
				if( movie!=null ) {
					movie.Resume();
				}
			}
		} else if( doit.eventname == "webcam" ) {
			Parameter objName = getParameter( doit, "name");
			string propName = objName.cval;
			
			if( doit.commandname == "play" ) {
                          TProp tp = propdb.getPropByname( propName );
                          // Webcam commands act only on a prop that carries a TWebCamera on itself
                          // or a child, since GetComponentInChildren searches both.
                          if((tp != null)&&(tp.GetComponentInChildren<TWebCamera>()!=null)){
                            tp.GetComponentInChildren<TWebCamera>().Play();
                          }					
			} else if( doit.commandname == "pause" ) {
                          TProp tp = propdb.getPropByname( propName );
                          if((tp != null)&&(tp.GetComponentInChildren<TWebCamera>()!=null)){
                            tp.GetComponentInChildren<TWebCamera>().Pause();
                          }
			} else if( doit.commandname == "stop" ) {
                          TProp tp = propdb.getPropByname( propName );
                          if((tp != null)&&(tp.GetComponentInChildren<TWebCamera>()!=null)){
                            tp.GetComponentInChildren<TWebCamera>().Stop();
                          }
			} else if( doit.commandname == "resume" ) {
                          TProp tp = propdb.getPropByname( propName );
                          if((tp != null)&&(tp.GetComponentInChildren<TWebCamera>()!=null)){
                            tp.GetComponentInChildren<TWebCamera>().Resume();
                          }
                        }
        } else if( doit.eventname == "developper" && doit.commandname == "runmethod" ) {
            Parameter objname	 = getParameter( doit, "name");
            string   targetName = objname.cval;
            Parameter runmethod	 = getParameter( doit,"method");
            string   Method		= runmethod.cval;
            // GameObject.Find searches active objects by name. SendMessage calls the method on
            // every component of that object, and with DontRequireReceiver it does nothing when no
            // component has that method.
            GameObject obj = GameObject.Find( targetName );
            if( obj!=null ) {
                obj.SendMessage( Method, SendMessageOptions.DontRequireReceiver );
            } else {
                TError.Log( "Target OBJ is not Found" );
            }
        }


    }

	/// <summary>
	/// Stops playback, deletes every model, character, prop, movie, set, camera and light, resets
	/// automation, sound, super, subtitle and drawing, clears the prop URL list, then runs
	/// initialize. playScript, stop and the direct reset command call it.
	/// </summary>
	public void reset()
    {
		flagplay 		= false;
		firstLoad 		= false;
		characterdb.deleteAllModels();
		characterdb.deleteAllCharacters();
		propdb.deleteAllProps();
		moviedb.deleteAllMovies();
		setdb.deleteAllSets();
		cameradb.deleteAllCameras();
		automation.ResetAuto();
		lightdb.deleteAllLights();
		sounddb.Reset();
		supercommand.deleteAll();
        SubtitleObject.Reset();
        // Captions are switched back on for the next script.
        SETCAPTION_ON = true;
        drawingdb.Reset();
        propeventdb.Clear();
        // Starts an asynchronous unload of assets that nothing references after the deletions
        // above.
        Resources.UnloadUnusedAssets();
        initialize();
	}

    public bool getSkipScript() {
        return m_SkipScript;
    }

    public int getLineNumber()
    {
        return linenumber;
    }

	/// <summary>
	/// Called with true before every line while skip mode is on, and with false when the skipscript
	/// command turns it off. Character actions flagged ActIsWaitingForSkpScptOff are re-issued from
	/// their stored name, layer, wrap mode, speed and degree with the current skip mode. The
	/// AudioListener is disabled while skipping.
	/// </summary>
	private void skipScript( bool isSkipScript )
	{
		int i=0;
		for(i=0; i<characterdb.numchar; i++) {
			TCharacter ch = characterdb.getCharacterByid(i);
			if(ch!=null) {
				if(ch.manmove.action.ActIsWaitingForSkpScptOff==true){
					ch.Action(ch.manmove.action.action, ch.manmove.action.layer, ch.manmove.action.wrapmode,
							  ch.manmove.action.speed,  ch.manmove.action.degree, m_SkipScript);
				}
			}
		}
		// This GameObject must carry an AudioListener, because the result of GetComponent is used
		// directly.
		GetComponent<AudioListener>().enabled = !isSkipScript;
	}

    /// <summary>
    /// Restores the default caption look that initialize applies and switches captions on with it.
    /// The values are text and are interpreted by the subtitle component.
    /// </summary>
    private void SetCaptionOn() {
        if (SubtitleAttributeValue == null)
        {
            SubtitleAttributeValue = new SubtitleAttribute();
        }
        SubtitleAttributeValue.Displaytime = "1";
        SubtitleAttributeValue.Color = "#ffffff";
        SubtitleAttributeValue.Font = "$";
        SubtitleAttributeValue.FontSize = "10%";
        SubtitleAttributeValue.X = "0%";
        SubtitleAttributeValue.Y = "-45%";
        SubtitleAttributeValue.Height = "50%";
        SubtitleAttributeValue.Width = "95%";
        SubtitleAttributeValue.Border = "off";
        SubtitleAttributeValue.BorderWidth = "0.0";
        SubtitleAttributeValue.BorderColor = "#000000";

        SubtitleObject.On();
        SubtitleObject.SetSubtitleParameter(this.SubtitleAttributeValue);
    }
    /// <summary>
    /// Reports the camera autoswitching setting stored by the script.
    /// </summary>
    public bool getCameraAutoswitchingSwitch() {
        return m_CameraAutoswitching;
    }
}
