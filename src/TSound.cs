/*
 * Plays one audio clip through its own GameObject with an AudioSource, which Initialize creates.
 * Play starts a coroutine that resolves the path through TFilePath, loads the clip from Resources
 * or via WWW, clamps the From/To range and starts playback. Update then checks every frame whether
 * playback has reached To, and replays from From or stops depending on Repeat and ForcedToStop.
 * Fade runs a separate coroutine on the volume. Initialize must run before Play, Stop, Fade or the
 * other AudioSource calls, since they use AudioObject.
 */
using UnityEngine;
using System;
using System.Collections;

public class TSound : MonoBehaviour {

	public GameObject AudioObject;

	/// <summary>
	/// Set when Repeat is 0, which makes the range loop until Stop or Pause.
	/// </summary>
	private bool Infiniterepeater;
	
	private bool playStatus;	//album仕様
	private bool playWait;
	public bool fadeStatus;
	public bool fadeWait;
	public bool IsPlaying;
  	public string Name;
	public string AudioPath;
	private TFILE_TYPE filetype;
	
	
	/// <summary>
	/// Set by Stop and Pause so that the per-frame range check does not restart playback.
	/// </summary>
	private bool ForcedToStop;
	/// <summary>
	/// Start of the play range in seconds; Pause also stores the paused time here for Resume, which
	/// then resets it to 0.
	/// </summary>
	private float From;
	private float To;
	/// <summary>
	/// Plays left in the range; the repeater replays while this exceeds 1, so a value of 3 gives
	/// three plays in total.
	/// </summary>
	private float Repeat;
	
	private TFilePath m_fileScript;
	
	void Start () {
		
	}
	
	void Update () {

		if(AudioObject != null)
		{
			PlayTimeChecker();
		}
		
		// IsPlaying is only ever set to true, so once playback has started, playStatus follows the
		// AudioSource every frame.
		if(IsPlaying)
		{
			StatusUpdater();
		}
	}
	public TSound Initialize(string Name,string Path,string layer){
		
		this.Name = Name;
		AudioObject = new GameObject(Name);
		AudioObject.AddComponent<AudioSource>();  
		this.AudioPath = Path;
		m_fileScript   = this.gameObject.AddComponent<TFilePath>();
		filetype = TFILE_TYPE.ANOTHER;
			
		//-----for layer process----//
		if(LayerMask.LayerToName(0) != layer){
			int newLayer = LayerMask.NameToLayer(layer);
			AudioObject.layer= newLayer;
		} 
		//------------------------//

		return this;
	}
	//----------------------------
	// Clear all audio execute status 
	//----------------------------
	public void clearStatus(){
		playStatus=false;
		fadeStatus=false;
	}

	//album
	public void Play(float From, float To, float Repeat){
		playStatus=true;
		// Set before the coroutine starts, so the status reads true while the clip is still
		// loading.
		StartCoroutine(PlayAudio( From,  To,  Repeat));
	}

	//playWait
	public void setPlayAsync(bool wait){
		playWait = wait;
	}
	public bool getPlayAsync(){
		return playWait;
	}
	public bool getStatusPlay(){
		return playStatus;
	}


	
	public void Stop(){
		ForcedToStop= true;
		AudioObject.GetComponent<AudioSource>().Stop();
	}
	public void Pause(){

		ForcedToStop = true;
		// Records the current position so that Resume can restart from it.
		From = AudioObject.GetComponent<AudioSource>().time;
		AudioObject.GetComponent<AudioSource>().Pause();
	}
	public void Resume(){
		ForcedToStop = false;
		// A From of 0 means no position was recorded, so playback continues from the source's
		// current time.
		if(From > 0){
			AudioObject.GetComponent<AudioSource>().time = From;
		}
		AudioObject.GetComponent<AudioSource>().Play();
		From = 0;
	}

	public void Goto(string Time){
		float tmp_Time = 0;
		// An unparsable string leaves tmp_Time at 0, so playback restarts from the beginning.
		float.TryParse(Time,out tmp_Time);
		if( AudioObject.GetComponent<AudioSource>().isPlaying){
			AudioObject.GetComponent<AudioSource>().Stop();
		}
		AudioObject.GetComponent<AudioSource>().time = tmp_Time;
		AudioObject.GetComponent<AudioSource>().Play();
	}

	private void StatusUpdater(){
		if(AudioObject != null){
			if(!AudioObject.GetComponent<AudioSource>().isPlaying){
				playStatus = false;
			}
		}
	}

	public void Fade(float level,float speed){
		StartCoroutine( fadeaudio( level, speed) );
		fadeStatus =true;
	}

	//fadeWait
	public void setFadeAsync(bool wait){
		fadeWait = wait;
	}
	public bool getFadeAsync(){
		return fadeWait;
	}
	public bool getStatusFade(){
		return fadeStatus;
	}


	 /// <summary>
	 /// Fades over timer seconds on a dB scale, or linearly from silence. When fading down to at or
	 /// below -30 dB (about 0.0316 linear), the first 60% of the time moves in dB toward -30 dB and
	 /// the last 40% moves linearly to the target, so a target of 0 is reached without a log of zero.
	 /// </summary>
	 public IEnumerator fadeaudio(float level , float timer)
     {
		float start = AudioObject.GetComponent<AudioSource>().volume;                // 開始時のボリューム
		float end = level;                     // 終了時のボリューム
				
		// dB語に変換(現在のボリュームをdB単位に直しています)
        float dstart = 20 * Mathf.Log10(start);
		float dend = 20 * Mathf.Log10(end);


        float i = 0;                            // 経過時間
        // For example, a timer of 2 gives 0.5 per second, so i passes 1 after about two seconds; a
        // timer of 0 makes step infinite, so the loop runs one frame and then jumps to end.
        float step = 1f/ timer;                      // (1フレームあたりの経過時間)/(フェードの秒数)

		bool fadeoutmode = false;			// AudioSource　0での無音にばかとるため　ただし-30dbから-Infの間のふぇいどあうとはおｋ
		
		float THRE = 0.6f;				//フェードさせる　intervalと　dB lvl設定(within 0-1,-30)　ver 0.8以前は0.2まで
		float THREDB = -30.0f;
		float THRELEVEL =  Mathf.Pow(10.0f, THREDB / 20.0f);

		// For example, a fade from 1.0 to 0 takes this mode, while a fade from 1.0 to 0.5 does
		// not.
		if( start > end && end <= THRELEVEL){
			fadeoutmode = true;
		}

		// translevel is the volume reached at i = 0.6, where the dB segment hands over to the
		// linear one; from a start of 1.0 (0 dB) that is -18 dB, about 0.126.
		float dlevel = Mathf.Lerp( dstart , THREDB , THRE);//まず前の8割だけdBで変更
		float translevel = Mathf.Pow(10.0f, dlevel / 20.0f); 
        
		while (i <= 1)
        {
			if(fadeoutmode){
				if(i < THRE){
		   			//dBだけ
	            	dlevel = Mathf.Lerp( dstart , THREDB , i );											// 経過時間に応じて音声のボリュームを変更
	            	AudioObject.GetComponent<AudioSource>().volume =  Mathf.Pow(10.0f, dlevel / 20.0f);							// ボリュームを元に戻した物をセットする
				}else{
					// Remaps i from 0.6..1 onto 0..1, so the last 40% of the time moves linearly
					// from translevel to end.
					AudioObject.GetComponent<AudioSource>().volume =  Mathf.Lerp(translevel, end , (i- THRE)/(1.0f - THRE)  );		//ラストで0
				}
			}else if(start <= 0){
				// From silence the dB scale has no start (log of 0), so the fade is linear.
				AudioObject.GetComponent<AudioSource>().volume =  Mathf.Lerp(start, end, i);
			}else{	//通常フェード変化の場合
		   		//dBだけ
	            dlevel = Mathf.Lerp( dstart , dend , i );											// 経過時間に応じて音声のボリュームを変更
	            AudioObject.GetComponent<AudioSource>().volume =  Mathf.Pow(10.0f, dlevel / 20.0f);							// ボリュームを元に戻した物をセットする

			}
			// Advancing by each frame's deltaTime keeps the fade length independent of frame rate.
			i += step * Time.deltaTime;				                                            // 経過時間に経過時間をプラスする
            
            yield return null;
            
        } 

			// Sets the exact target after the loop, since i usually overshoots 1 by part of a
			// step.
			AudioObject.GetComponent<AudioSource>().volume = end;
			fadeStatus = false;
    }
	
	
	public void Level(float Volume){
		AudioObject.GetComponent<AudioSource>().volume = Volume;
	}

	//音声ファイルを流す(from,to,repeat) 
	//AudioObject.audio.timeを使うためcoroutineを使用
	
	private IEnumerator PlayAudio(float from, float To, float Repeat){
		// FILENAME_PATH takes AudioPath and filetype by reference, so both can be rewritten before
		// the switch uses them.
		Load();		//ファイルへのリンクをセッティング
		
		// Only RESOURCE, LOCALFILE and URL load a clip; any other type keeps whatever clip the
		// source already has.
		switch(filetype){
			case TFILE_TYPE.RESOURCE:
				LoadFromResource();
				break;
			case TFILE_TYPE.LOCALFILE:
				yield return( StartCoroutine( LoadAudio(AudioPath, l => {
				AudioObject.GetComponent<AudioSource>().clip = l; })));
				break;
			case TFILE_TYPE.URL:
				yield return( StartCoroutine( LoadAudio(AudioPath, l => {
				AudioObject.GetComponent<AudioSource>().clip = l; })));
				break;
		}
		
		if(AudioObject.GetComponent<AudioSource>().clip != null){
			
			
			float Duration = AudioObject.GetComponent<AudioSource>().clip.length;
			
			// A from outside the range 0 to Duration keeps the From stored by an earlier Pause, or
			// sets it to 0 when that value is not positive.
			if(from > 0 && from < Duration){
				From = from;
			}else{
				if(From<=0){
					From = 0f;
				}
			}
			
			// With a 10 s clip, From 2 and To 5 play 2 to 5 s; a To of 0, a To at or past 10, or a
			// To not after From plays to the end of the clip.
			if(To > 0 && To < Duration && To > From){
				this.To = To;
			}else{
				this.To = Duration;
			}
			
			if(Repeat == 0){
				Infiniterepeater = true;
			}else{
				Infiniterepeater = false;
			}
			this.Repeat = Repeat;
			
			AudioObject.GetComponent<AudioSource>().time = From;
			AudioObject.GetComponent<AudioSource>().Play();
			IsPlaying = true;
			ForcedToStop = false;
		}else{
			playStatus = false;
			Debug.Log("Audio Object is null");
		}
	}
	
	private void PlayTimeChecker(){
		// Fires when playback reaches To or when the source has stopped, which includes the
		// natural end of the clip.
		if(To <= AudioObject.GetComponent<AudioSource>().time ||  !AudioObject.GetComponent<AudioSource>().isPlaying){
			AudioObject.GetComponent<AudioSource>().Stop();
			SoundRepeater();
		}
	}
	
	private void SoundRepeater(){
		// Rewinds to From every time, even when no repeat follows.
		AudioObject.GetComponent<AudioSource>().time = From;
		if(Repeat >1 && !ForcedToStop){
			AudioObject.GetComponent<AudioSource>().Play();
			Repeat--;
		}
		// Loops without limit when Repeat was 0; Stop and Pause block this through ForcedToStop.
		if(Infiniterepeater && !ForcedToStop){
			AudioObject.GetComponent<AudioSource>().Play();
		}
	}
	
	
	private IEnumerator LoadAudio (string Path , Action<AudioClip> Result) {
    	
		float elapsedTime = 0.0f;
		WWW www = new WWW (Path);
 
  		while(!www.isDone){
       		elapsedTime += Time.deltaTime;
       		// Gives up after 10 seconds of accumulated frame time, and the clip is then reported
       		// as null.
       		if (elapsedTime >= 10f) {
        		break;
      		}
      		yield return null;
    	}

    	if (!www.isDone || !string.IsNullOrEmpty (www.error)) {
       	 	Debug.LogError("Load Failed");
        	Result (null);
			www.Dispose();
      	  	yield break;
    	}
    	// false asks for a non-3D clip.
    	Result(www.GetAudioClip (false));
		www.Dispose();
	}
	
	private void LoadFromResource(){
		AudioObject.GetComponent<AudioSource>().clip = Resources.Load (AudioPath) as AudioClip;
	}
	
	private void Load(){// load for a local file or URL
		m_fileScript.FILENAME_PATH(ref AudioPath, ref filetype);
		
		Debug.Log(AudioPath+"::::::"+filetype);
	}
	
}// End of file
