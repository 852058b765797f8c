/*
 * Controls one background set. initialize names it and adds a TLoadModels component. OpenModel
 * then starts a coroutine chain that loads a model through that component, parents the model under
 * this object, stops any animation on it and applies the stored layer to the whole hierarchy. Once
 * a model exists, Update keeps renderer visibility in step with isActive every frame. Action plays
 * a named clip and records it in the SetMove state, which getStatusAction refreshes from the live
 * Animation; the async get/set pairs only store flags. initialize must run before OpenModel or
 * clearStatus, since these use the objects it creates.
 */
using UnityEngine;
using System.Collections;

[RequireComponent( typeof( TLoadModels ) )] // 必要なコンポーネントを Unity に教える
public class TSet : TTvmlBase {
	public  SetData m_setData;
	public	bool isActive;          // アクティブな背景データかをチェックするためのフラグ

	/* 各動作(ステータス,変更予約) */
	private SetMove m_setMove;	// 背景データ  move

	/* その他の内変数 */
	private GameObject m_setInstance;	// プレハブをインスタンス化したもの
	private TLoadModels m_loadModel;	// データロード用(実体)
	private bool m_isLoaded;		// ロード済のフラグ

	/* For Async */
	private bool openmodelWait;

	/* For Layer Name */
	private string _layername="Default";
	//------------------------
	// Perframe
	//------------------------
	void Update () {

		// Runs every frame, so visibility set directly through SetVisible is overwritten by
		// isActive on the next frame.
		if(m_setInstance)
		{ 
			SetVisible(isActive);
		}

	}

	//---------------------
	// initialize
	//---------------------
	public void initialize(string tname){
		m_setData = new SetData();
		m_setMove = new SetMove();
	
		name = tname;
		m_loadModel = gameObject.AddComponent<TLoadModels>();
	}

	//--------------------------------
	// Clear all board execute status 
	//--------------------------------
	public void clearStatus(){
		m_setMove.action.status = false;
	}

	//--------------------------------------
	// load models (CORE)
	//--------------------------------------
	private IEnumerator LoadModel_core( string filename ){

	    	TFILE_TYPE filetype = TFILE_TYPE.ANOTHER;		// For FILENAME_PATH

		m_loadModel.SetPath( filename, filetype, name,E_MODELTYPE.staticObj );

		// The model is read only after the loader coroutine has completed.
		yield return StartCoroutine( m_loadModel.LoadModel() );

		m_setInstance = m_loadModel.GetModel();

	}

	//-------------------------------
	// load models 
	//-------------------------------
	private IEnumerator LoadModel( string filename )
	{

		yield return StartCoroutine( LoadModel_core( filename ) );

		// 後処理
		if( m_setInstance != null )
		{
			// Parenting puts the model's renderers under this object, which is where SetVisible
			// looks for them, and lets the layer pass below reach the model.
			m_setInstance.transform.parent = this.transform;
			if( m_setInstance.GetComponent< Animation >() != null )
			{
				/* Animation stop(default)  ユーザーからの命令があるまで止まる*/
				m_setInstance.GetComponent< Animation >().Stop();
				m_setInstance.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				m_isLoaded = true;
			}
			int newLayer=LayerMask.NameToLayer(_layername);
			// Applied from this object down, so the set root and the model end up on the same
			// layer.
			SetLayerRecursively(this.gameObject,newLayer);
		}
	}

	public void OpenModel( string filename )
	{
		// The load finishes over later frames, so right after this call no model is available yet.
		m_isLoaded = false;
		StartCoroutine( LoadModel( filename ) );
	}

	//-------------------
	// Wait
	//-------------------
	public bool getOpenmodelAsync(){
		return openmodelWait;
	}

	public void setOpenmodelAsync(bool wait){
		openmodelWait = wait;
	}


	public bool getStatusOpenmodel(){
		// Returns true while loading is still pending, and false once the loader reports error
		// code 1 or a model instance exists.
		if(m_loadModel.CheckLoadmodelerror() == 1) return false;
		return (m_setInstance != null)? false : true;
	}

	//---------------------
	// Set psition 
	//---------------------
	public void SetPosition(Vector3 position)
	{
		try{
			transform.position = position;
		}catch{
			// Any failure is rethrown as a new exception with a fixed message.
			throw new System.Exception("ERROR: Could not set psition");	
		}
	}

	//---------------------
	// Set render on/off 
	//---------------------
	public void SetVisible(bool onoff) 
	{
		// Before a model is loaded nothing is hidden or shown, and the visibility flag in
		// m_setData is left unchanged.
		if( m_setInstance == null ) { return; }

		m_setData.isVisible = onoff;

		// Covers this object and every descendant, including the parented model.
		Renderer[] rs = this.GetComponentsInChildren<Renderer>();

		int num = rs.Length;
		if(num > 0){
			foreach( Renderer r in rs ){
				r.enabled = onoff;
			}
		}
	}

	//------------------
	// Show Set Object
	//------------------
	public IEnumerator SetVisible_( bool onoff )
	{
		SetVisible(onoff);
		// Yielding on this coroutine holds the caller for 100 seconds of scaled game time after
		// the change.
		yield return new WaitForSeconds (100f);
	}


	//------------------
	// Play action
	//------------------
	public void Action(  string action, float speed  )
	{
		try
		{
			bool anim = false;
				// Scans the clip states first so Play is called only for a clip that exists; a
				// missing model or Animation throws here, and the empty catch drops the call.
				foreach (AnimationState state in m_setInstance.GetComponent< Animation >())
				{
				// action exists
				   if( state.name == action )
				   {  anim = true; }
				
				}
			// if action exists
			if(anim)	
			{
			// Speed is set on the clip state before Play; for example, 2 plays the clip at double
			// rate.
			m_setInstance.GetComponent< Animation >()[action].speed = speed;
			m_setInstance.GetComponent< Animation >().Play( action  );
			/* 変更要求をだす */
			m_setMove.action.trigger = true;
			/* ステータス更新 -- アクション実行中は常にオン */
			m_setMove.action.status = true;
			m_setMove.action.speed = speed;
			m_setMove.action.action = action;
			}
		}
		catch
		{
		}
	}

	//-------------------
	// Wait
	//-------------------
	public void setActionAsync(bool wait){
		m_setMove.action.wait = wait;
	}

	public bool getActionAsync(){
		return m_setMove.action.wait;
	}

	public bool getStatusAction(){
		// Refreshes the stored status from the live animation, so it falls to false once playback
		// ends; a set without a model or an Animation plays no action.
		m_setMove.action.status = m_setInstance != null && m_setInstance.GetComponent< Animation >() != null && m_setInstance.GetComponent< Animation >().isPlaying;
		return m_setMove.action.status;
	}

	public IEnumerator LoadObject(string filepath){

		// Loads and instantiates a resource synchronously and skips the parenting and layer steps
		// that LoadModel performs.
		yield return m_setInstance = (GameObject)Instantiate(Resources.Load(filepath));
	}

	//-------------------------
	// Set layer name 
	//-------------------------	
	public void SetLayerName(string layername){
		_layername = layername;
	}
	/// <summary>
	/// Depth-first walk that sets the layer on obj and on every descendant.
	/// </summary>
	private void SetLayerRecursively( GameObject obj, int newLayer) 
	{
		if( null == obj ) { 
			return; 
		}
		
		obj.layer = newLayer;
		
		foreach( Transform child in obj.transform ) {
			if( null == child ) {
				continue; 
			}
			SetLayerRecursively( child.gameObject, newLayer ); 
		}
	}
} // End of file 
