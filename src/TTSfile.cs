/*
 * Plays a prepared sound file instead of synthesized speech. PlayFile resolves the name through
 * TFilePath, loads the clip from Resources or, through LoadAudio and WWW, from a local path or
 * URL, then sets the filter, sampling rate and gain so GetLipsync animates from it. CheckValidFile
 * gates LoadAudio by extension and platform.
 */
using UnityEngine;
using System.Collections;

public partial class TTS : MonoBehaviour
{
	private TFilePath m_fileScript;
	private TFILE_TYPE filetype;

	/// <summary>
	/// Load failures leave the clip null, and PlayFile then logs it and ends without playing.
	/// </summary>
	public IEnumerator PlayFile(string Filename)
	{
		// run_thread stays true while loading so IsActive reports the component busy.
		run_thread = true;
		TalkFilePreparing = true;
		m_fileScript.FILENAME_PATH(ref Filename, ref filetype);	//ファイルの名前が指定されているので、そこからファイルの実態、パスを作る
		switch (filetype)
		{
		case TFILE_TYPE.RESOURCE:
			GetComponent<AudioSource> ().clip = (AudioClip)Resources.Load (Filename);
			break;
		case TFILE_TYPE.LOCALFILE:
			yield return StartCoroutine (LoadAudio (Filename, value => GetComponent<AudioSource> ().clip = value));
			break;
		case TFILE_TYPE.URL:
			yield return StartCoroutine (LoadAudio (Filename, value => GetComponent<AudioSource> ().clip = value));
			break;
		// ANOTHER leaves whatever clip the AudioSource already holds.
		case TFILE_TYPE.ANOTHER:
			break;
		}

		if (GetComponent<AudioSource>().clip == null)
		{
			TError.Log(this.gameObject, string.Format("Can not load {0}", Filename));
			TalkFilePreparing = false;
			run_thread = false;
			yield break;
		}
		// Recomputed from the current AdjustVoiceLPF, since openTTS may not have run for this
		// component.
		wc = Mathf.Acos((-0.5f + 2.0f * AdjustVoiceLPF - 0.5f * AdjustVoiceLPF * AdjustVoiceLPF) / AdjustVoiceLPF);
		Sampling_Rate = GetComponent<AudioSource>().clip.frequency;
		lipsyncLevel = lipsyncLevel_Talkfile;
		GetComponent<AudioSource>().Play();
		TalkFilePreparing = false;
		// Lets GetLipsync run for file playback even when initializeTTS was never called.
		m_bInit = true;
		run_thread = false;
	}

	public void stopTTS()
	{
		GetComponent<AudioSource> ().Stop ();	//どの状態でもclipの再生を終了する
	}

	/// <summary>
	/// Gives up after 10 s of frame time and passes null to Result, as it does for an invalid path.
	/// </summary>
	IEnumerator LoadAudio(string Path, System.Action<AudioClip> Result)
	{
		if (CheckValidFile(Path))
		{
			float elapsedTime = 0.0f;
			WWW www = new WWW(Path);
			while (!www.isDone)
			{
				elapsedTime += Time.deltaTime;
				if (elapsedTime >= 10.0f) { break; }

				yield return null;
			}

			if (!www.isDone || !string.IsNullOrEmpty(www.error))
			{
				TError.Log(this.gameObject, string.Format("DownLoadError : \r\n{0}", www.error));
				Result(null);
				www.Dispose();
				yield break;
			}

			Result(www.audioClip);
			www.Dispose();
		}
		else
		{
			Result(null);
		}
	}
	bool CheckValidFile(string filepath)
	{
		// Up to three letters after the last dot.
		int dot = filepath.LastIndexOf(".") + 1;
		// For "a.wav" dot is 2 and the extension is "wav"; with no dot, dot is 0 and the first
		// three characters are taken.
		string extension = filepath.Substring(dot, System.Math.Min(3, filepath.Length - dot));
		RuntimePlatform platform = Application.platform;
		if (!(extension == "wav" || extension == "ogg" || extension == "mp3"))
		{
			// Such URLs carry no extension and are accepted as they are.
			if (filepath.StartsWith("http://translate.google.com/translate_tts")) //ここで、googleのURLか評価（Setterに間違ったURLをセットできなくする）
			{
				// seterにはtextが入っていて、getterでロードした時にパスにtextを代入
				return true; // text-to-speech支援
			}
			else
			{
				TError.Log(this.gameObject, string.Format("Unexpected file format {0}.Correct Format is Wav, Ogg(Mac/Win), mp3(Mobile)", filepath));
				return false;
			}
		}
		// mp3 passes only on iPhone and Android players.
		if (!(platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.Android))//モバイルでない場合
		{
			if (extension == "mp3")//形式がmp3だったら
			{
				TError.Log(this.gameObject, string.Format("System can not load {0}. {0}(Mobile Only)", extension));
				return false;
			}
		}
		return true;
	}
}
