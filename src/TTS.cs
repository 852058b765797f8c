/*
 * Wraps a native speech engine in a Unity component. initializeTTS and openTTS prepare the engine
 * and a voice handle, and setParam tunes it. speakTTS starts a coroutine that waits for synthesis,
 * turns the 16-bit PCM into an AudioClip and plays it on the attached AudioSource. GetLipsync,
 * called each frame, turns the AudioSource output into a smoothed mouth value in lipsync, with a
 * filter adapted to a median frame rate. For the NoTTS voice, TextAnalyzer estimates a mouth-step
 * count and NoTTSLipsync fakes open-close cycles on a timer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Runtime.InteropServices;

public partial class TTS : MonoBehaviour {
	// local setting.
	private const string TTS_SERVER_SETTING_URL = "url";
	private const string TTS_SERVER_SETTING_ID  = "id";
	private const string TTS_SERVER_SETTING_PASSWORD = "password";
	private const string TTS_SERVER_SETTING_TIMEOUT = "timeout";

	private const string TTS_NAME_NOTTS = "NoTTS";
	private const string TTS_NAME_AITALK_SERVER	= "AITalk3Server";
	private const string TTS_NAME_FUTUREVOICE_EX = "FutureVoiceEX";
	private const string TTS_NAME_FUTUREVOICE_CRAYON = "FutureVoiceCrayon";

	[DllImport ("ttscore.dll",CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] public static extern int TtsInitialize();
	[DllImport ("ttscore.dll",CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] public static extern IntPtr TtsOpen(string voicetype);
	[DllImport ("ttscore.dll",CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] public static extern int TtsSetParameter(IntPtr tts, string paramtype, float speed, float pitch, float intonation, float volume);
	[DllImport ("ttscore.dll",CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] public static extern int TtsSetParameter(IntPtr tts, string paramtype, float speed, float pitch, float intonation, float volume, double param0);
	[DllImport ("ttscore.dll",CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] public static extern int TtsSetParameter(IntPtr tts, string paramtype, float speed, float pitch, float intonation, float volume, double param0, double param1);
	[DllImport ("ttscore.dll",CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] public static extern int TtsSetParameter(IntPtr tts, string paramtype, float speed, float pitch, float intonation, float volume, double param0, double param1, double param2);
	[DllImport ("ttscore.dll",CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] public static extern int TtsSetText(IntPtr tts, string text);
	[DllImport ("ttscore.dll",CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] public static extern int TtsGetData(IntPtr tts, byte[] pcm);
	[DllImport ("ttscore.dll",CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] public static extern UInt32 TtsGetDataSize(IntPtr tts);
	[DllImport ("ttscore.dll",CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] public static extern int TtsGetStatus(IntPtr tts);
	[DllImport ("ttscore.dll",CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] public static extern int TtsClose(IntPtr tts);
	[DllImport ("ttscore.dll",CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] public static extern int TtsClear();
	[DllImport ("ttscore.dll",CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] public static extern int TtsGetSoundFormat(IntPtr tts, out int Sampling_Rate, out int pcm_format, out short channels);
	/// <summary>
	/// Static, so the native engine is initialized once for every TTS component; GetLipsync does
	/// nothing until it is true, and PlayFile sets it too.
	/// </summary>
	private static bool m_bInit = false;
	/// <summary>
	/// Zero means no voice is open; setParam, SpeakThread and closeTTS check it before any native
	/// call.
	/// </summary>
	private IntPtr m_pVoice = IntPtr.Zero;

	//generalValueforLipsync
	private float[] samples;
	/// <summary>
	/// Window size for a 44100 Hz clip; GetLipsync scales it by Sampling_Rate, so 22050 Hz reads
	/// 200 samples and 48000 Hz reads 435.
	/// </summary>
	private int qSamples = 400;
	public float audioLevel;
	private float PreaudioLevel;
	private float AdjustVoiceLPF = 0.8f;               //調整用ローパスフィルタ
	private float AdjustVoiceLevel = 5.0f;             //Voice調整用
	private float lipsyncLevel_Default=1.0f;	//デフォルトの音声の大きさ(lipsyncLevel_xxで分岐する)
	private float lipsyncLevel_Flite=5.0f;            //Flite音声の大きさ
	private float lipsyncLevel_OpenJTalk=1.0f;        //OpenJTalk音声の大きさ
	private float lipsyncLevel_VoiceSommelier=1.3f;   //VoiceSommelier音声の大きさ
	private float lipsyncLevel_Android=5.0f;          //Android音声の大きさ
	private float lipsyncLevel_Talkfile=2.0f;         //TalkFile再生の大きさ
	public float lipsync;
	private int Sampling_Rate;
	private float lipsyncLevel;
	/// <summary>
	/// Ring of the last five frame rates in fps, written at calpis_tt and read through its median.
	/// </summary>
	private int[] calpis_st;
	private int calpis_tt;
	private int calpis_num;
	private int tobi;
	/// <summary>
	/// Filter cutoff in radians per frame at 60 fps, derived from AdjustVoiceLPF and rescaled by
	/// GetLipsync to the measured frame rate.
	/// </summary>
	public float wc;

	private float speed = 1.0f;
	private bool NoTTS;
	/// <summary>
	/// Mouth steps estimated by TextAnalyzer; NoTTSLipsync stops playing once counter reaches it.
	/// </summary>
	private int Textlength;
	private bool NoTTSIsPlaying;
	
	private bool TalkFilePreparing;

	private int counter;
	private float timer;
	private bool MouthIsOpening;

	void Start()
	{
		m_fileScript = this.gameObject.AddComponent<TFilePath>();
	}

	void Awake()
	{
		// Seeding every slot with 60 makes the median start at 60 fps.
		calpis_num			= 5;
		calpis_st			= new int[ calpis_num ];
		for (int i = 0; i < calpis_num; i++)
		{
			calpis_st[ i ]	= 60; //とりあえず60[fps]を設定を入れてクリップ
		}
		calpis_tt			= 0;
		tobi				= 0;
	}

	/// <summary>
	/// Only the first call per process returns the native result; later calls return -1 but still
	/// zero the lipsync state.
	/// </summary>
	public int			initializeTTS()
	{
		int         ret = -1;

		if( !m_bInit )
		{
			m_bInit = true;
			ret = TtsInitialize();
		}
		PreaudioLevel = 0.0f;
		audioLevel = 0.0f;
		lipsync = 0.0f;
		return ret;
	}
	public bool			run_thread;
	public UInt32 m_data_size;
	private AudioClip speechClip;

	/// <summary>
	/// The lipsync gain comes from the voice_type prefix, for example "FLite:" gives 5.0 and
	/// "VoiceSommelier:" 1.3, others the default. A failed open returns -1 before the adjust values
	/// change, but after NoTTS is set.
	/// </summary>
	public int			openTTS(string voice_type, float adjustLevel, float adjustLpf, bool useDefaultAdjustLevel, bool useDefaultAdjustLpf)
	{
		Debug.Log( string.Format("{0}にTTS「{1}」をセットしました。", this.gameObject.name, voice_type));
		if (voice_type.Equals(TTS_NAME_NOTTS))
		{
			NoTTS = true;
		}
		m_pVoice = TtsOpen( voice_type );
		if( m_pVoice == IntPtr.Zero )
		{
			TError.Log( this.gameObject, string.Format("TTSの展開に失敗しました。") );
			return -1;
		}

		if( !useDefaultAdjustLevel )
		{
			AdjustVoiceLevel = adjustLevel;
		}
		if( !useDefaultAdjustLpf )
		{
			AdjustVoiceLPF = adjustLpf;
		}
		// Inverse of the coefficient formula in GetLipsync: for 0.8 the argument is (-0.5 + 1.6 -
		// 0.32) / 0.8 = 0.975, so wc is about 0.224, which gives 0.8 back at 60 fps.
		wc = Mathf.Acos( ( -0.5f + 2.0f * AdjustVoiceLPF - 0.5f * AdjustVoiceLPF * AdjustVoiceLPF ) / AdjustVoiceLPF );

		if (voice_type.StartsWith ("FLite:")) {
			lipsyncLevel = lipsyncLevel_Flite;
		}
		else if (voice_type.StartsWith ("OpenJTalk:")) {
			lipsyncLevel = lipsyncLevel_OpenJTalk;
		}
		else if (voice_type.StartsWith ("VoiceSommelier:")) {
			lipsyncLevel = lipsyncLevel_VoiceSommelier;
		}
		else {
			lipsyncLevel = lipsyncLevel_Default;
		}
		return 0;
	}

	/// <summary>
	/// The count of extra args picks the native overload; four or more, or no open voice, returns
	/// -1.
	/// </summary>
	public int			setParam(string paramtype, float speed, float pitch, float intonation, float volume, params object[] args)
	{
		if( NoTTS )
		{
			this.speed = speed;
		}
		if( m_pVoice != IntPtr.Zero )
		{
			switch( args.Length )
			{
			case 0:
				return TtsSetParameter( m_pVoice, paramtype, speed, pitch, intonation, volume);
			case 1:
			{
				float param0 = Convert.ToSingle( args[ 0 ] );
				return TtsSetParameter( m_pVoice, paramtype, speed, pitch, intonation, volume, param0);
			}
			case 2:
			{
				float param0 = Convert.ToSingle( args[ 0 ] );
				float param1 = Convert.ToSingle( args[ 1 ] );
				return TtsSetParameter( m_pVoice, paramtype, speed, pitch, intonation, volume, param0, param1);
			}
			case 3:
			{
				float param0 = Convert.ToSingle( args[ 0 ] );
				float param1 = Convert.ToSingle( args[ 1 ] );
				float param2 = Convert.ToSingle( args[ 2 ] );
				return TtsSetParameter( m_pVoice, paramtype, speed, pitch, intonation, volume, param0, param1, param2);
			}
			}
		}
		return -1;
	}

	/// <summary>
	/// Starting by name lets a new call stop a synthesis still running; the NoTTS path only
	/// schedules fake mouth movement.
	/// </summary>
	public int speakTTS( string text )
	{
		if (!NoTTS)
		{
			if( run_thread )
			{
				StopCoroutine( "SpeakThread" ); 
				run_thread = false;
			}
			StartCoroutine( "SpeakThread", text );
		}
		else
		{
			TextAnalyzer(text, speed);
		}

		return 0;
	}
	
	/// <summary>
	/// run_thread stays true throughout, so IsActive counts synthesis as speaking.
	/// </summary>
	private IEnumerator SpeakThread( string text )
	{
		run_thread = true;
		if( m_pVoice != IntPtr.Zero )
		{
			int ret = TtsSetText( m_pVoice, text);
			if( ret != 0 )
			{
				string strMes = string.Format( "[error] TtsSetText {0}", ret.ToString() );
				TError.Log( this.gameObject, string.Format("テキスト生成処理に失敗しました。{0}", strMes) );
			}
			else
			{
				bool bLoop = true;
				int t = 0;
				while( bLoop )
				{
					// おそらくタイムアウト
					if( 500 < ++t )
					{
						TError.Log( this.gameObject, string.Format("スレッド破棄したー") );
						break;
					}
					ret = TtsGetStatus( m_pVoice );
					if( ret == 0 )		// 0=終了, 1=処理中
					{
						bLoop = false;
						break;
					}
					yield return new WaitForSeconds( 0.01f );
				}

				m_data_size = TtsGetDataSize(m_pVoice);
				int pcm_format;
				short channels;
				TtsGetSoundFormat(m_pVoice, out Sampling_Rate, out pcm_format, out channels);
				// More than 0.2 bytes per Hz, which for 16-bit mono is 0.1 s: at 16000 Hz, over
				// 3200 bytes.
				if(m_data_size > Sampling_Rate * 0.2f)
				{
					// An even length keeps whole 16-bit samples, so bytesToFloats reads only
					// complete pairs.
					if( m_data_size % 2 == 1 )
					{
						m_data_size++;
					}
					Destroy( speechClip );
					int fdata_size = (int)(m_data_size / 2);
					speechClip = AudioClip.Create( "speech", fdata_size, channels, Sampling_Rate, false, false );
					byte[] data = new byte[m_data_size];
					ret = TtsGetData( m_pVoice, data );
					float[] f_data = bytesToFloats(data);

					speechClip.SetData( f_data, 0 );
					GetComponent<AudioSource>().clip = speechClip;
					GetComponent<AudioSource>().Play();
				}
				else
				{
					TError.Log( this.gameObject, string.Format("音声データの生成に失敗しました。") );
				}
			}
		}

		run_thread = false;
	}

	/// <summary>
	/// The handle is cleared even when the close fails, so a second call returns -1 without a
	/// native call.
	/// </summary>
	public int closeTTS()
	{
		int ret = -1;

		if( m_pVoice != IntPtr.Zero )
		{
			ret = TtsClose( m_pVoice ) ;
			if( ret != 0 )
			{
				TError.Log( this.gameObject, string.Format("TTSのClose処理に失敗しました。") );
				ret = -1;
			}
			else
			{
				ret = 0;
			}
			m_pVoice = IntPtr.Zero;
		}

		return ret;
	}

	public int terminateTTS()
	{
		if( m_bInit )
		{
			int ret = TtsClear();
			m_bInit = false;
			TError.Log( this.gameObject, string.Format("TTSの終了処理に失敗しました。") );
			return ret;
		}
		return -1;
	}

	public void InitializeTTSServer()
	{

	}

	public bool CheckTTSCOREWeb( string key )
	{
		return false;
	}

	public bool CheckTTSServer( string ttsName )
	{
		return false;
	}

	public void TTSServerSetVoice(string name, string voiceType, float adjustLevel, float adjustLpf, bool useDefaultAdjustLevel, bool useDefaultAdjustLpf)
	{
		return;
	}

	public void TTSServerSetText(string name, string text, float speed, float pitch, float intonation, float volume, float texttype, float voicequality, float styleid, float lpause, float mpause, float spause, float npause, string dicid)
	{
	}

	private void TTSServerSpeak( byte[] pcm )
	{
	}

	/// <summary>
	/// The NoTTS flag is consulted only when nothing plays and no coroutine is loading.
	/// </summary>
	public bool IsActive()
	{
		if (GetComponent<AudioSource>().isPlaying || run_thread)
		{
			return true;
		}
		else if (NoTTS)
		{
			return NoTTSIsPlaying;
		}
		return false;
	}

	//-----------------------------------------------------
	// Widows用

	private static float[] bytesToFloats(byte[] bytes) 
	{
		// Little-endian signed 16-bit samples over 32767: bytes FF 7F give 1.0, bytes 00 80 give
		// slightly below -1.
		float[] floatArr = new float[bytes.Length / 2];
		short intVal;
		int count = 0;
		for (int index = 0; index < bytes.Length; index += 2 )	//channels * (bitsPerSample / 8)
		{	
			intVal = (short)((bytes[index] & 0xff) | (bytes[index + 1] << 8)); 
			floatArr[count] = intVal / 32767.0f;
			count ++;
		}
		return floatArr;
	}
	/// <summary>
	/// The result is left in lipsync and audioLevel; the return value is always -1.
	/// </summary>
	public int GetLipsync()
	{
		if( m_bInit )
		{
			if (NoTTS && !GetComponent<AudioSource>().isPlaying)//NoTTSの時で音声が流れていなかったら
			{
				NoTTSLipsync();
			}
			else
			{
				// -------------------------------
				// Lipsync算出ロジック
				// Unity3Dで算出されたレング数により算出の仕方が違う
				// 0～120フレームまで
				// 120以上
				// -------------------------------
				if( Time.deltaTime != 0 )
				{
					// A zero delta counts as 10000 fps; a rate truncating to 0 becomes 1 so the
					// later division is defined.
					calpis_st[ calpis_tt ]			= (int)( ( 1.0f / Time.deltaTime ) );
				}else
				{
					calpis_st[ calpis_tt ]			= 10000;
				}			
				if( 0 == calpis_st[ calpis_tt ] )
				{
					calpis_st[ calpis_tt ]			= 1;
				}

				calpis_tt++;
				if ( calpis_tt == calpis_num ){calpis_tt = 0;}

				// Bubble sort of a copy of the five rates, keeping the ring in order, so the middle
				// entry is their median, which ignores single-frame spikes.
				int[] sorted = (int[])calpis_st.Clone();
				for( int s=0; s<( calpis_num-1); s++ )
				{
					for( int t=( calpis_num-1); t>s; t-- )
					{
						if( sorted[t] < sorted[t-1] )
						{
							int sow = sorted[t];
							sorted[t] = sorted[t-1];
							sorted[t-1] = sow;
						}
					}
				}

				// With rates 58, 61, 15, 60, 59 the median is 59, ignoring the slow frame.
				int sokuhyo = sorted[ calpis_num/2 ];
				if( 0 == sokuhyo )
				{
					sokuhyo = 1;
				}

				int butunum = 1;
				// At 120 fps or more the level updates only every butunum-th frame, every 2nd at
				// 144 fps, with the fixed coefficient AdjustVoiceLPF.
				if( sokuhyo >= 120 )
				{
					butunum = sokuhyo / 60;	//float同士の割り算は面倒なのでint同士の割り算として
					if( 0 == tobi )
					{
						//量子化ビット数分サンプリングする。
						int num;
						if (Sampling_Rate != 0) {
							num = qSamples * Sampling_Rate / 44100;
						} else {
							num = qSamples;
						}
						samples = new float[num];
						GetComponent<AudioSource>().GetOutputData( samples, 0 );
						float fOutSum = 0.0f;
						for( int i=0 ; i<num ; ++i ){
							fOutSum = fOutSum + ( samples[i] * samples[i] );
						}
						fOutSum = fOutSum / num;

						audioLevel = fOutSum;
						float loPass = AdjustVoiceLPF;

						if( audioLevel > 1.0f )
						{
							audioLevel = 1.0f;
						}
						// One-pole low-pass: state is input times gain plus loPass times old
						// state, output is state times (1 - loPass); a steady mean square 0.01
						// with gain 5 and lipsyncLevel 1 settles at 0.05.
						audioLevel = audioLevel * AdjustVoiceLevel;
						audioLevel = audioLevel + ( loPass * PreaudioLevel );
						PreaudioLevel = audioLevel;
						audioLevel = audioLevel * ( 1.0f - loPass );
						audioLevel = audioLevel * lipsyncLevel;
						if( audioLevel > 1.0f )
						{
							audioLevel = 1.0f;
						}

						lipsync = audioLevel;
					}
				}
				else
				{
					//量子化ビット数分サンプリングする。
					int num;
					if (Sampling_Rate != 0) {
						num = qSamples * Sampling_Rate / 44100;
					} else {
						num = qSamples;
					}
					samples = new float[num];
					GetComponent<AudioSource>().GetOutputData( samples, 0 );
					float fOutSum = 0.0f;
					for( int i=0 ; i<num ; ++i ){
						fOutSum = fOutSum + ( samples[i] * samples[i] );
					}
					fOutSum = fOutSum / num;

					audioLevel = fOutSum;
					// Scaling by 60 / fps keeps smoothing time similar in seconds: the default
					// gives loPass 0.8 at 60 fps and about 0.64 at 30 fps.
					float Wc = wc * (60.0f / sokuhyo);

					float cosWc = Mathf.Cos( Wc );
					float loPass = 2.0f - cosWc - Mathf.Sqrt( ( cosWc - 1.0f ) * ( cosWc - 3.0f ) );

					// The cap keeps (1 - loPass) above zero so the output still follows the input.
					if( loPass >= 0.999f )
					{
						loPass = 0.999f;
					}

					if( audioLevel > 1.0f )
					{
						audioLevel = 1.0f;
					}
					audioLevel = audioLevel * AdjustVoiceLevel;
                    audioLevel = audioLevel + (loPass * PreaudioLevel);
                    PreaudioLevel = audioLevel;
                    audioLevel = audioLevel * (1.0f - loPass);
					audioLevel = audioLevel * lipsyncLevel;
					if( audioLevel > 1.0f )
					{
						audioLevel = 1.0f;
					}

					lipsync = audioLevel;
				}

				// Below 120 fps butunum is 1, so every call updates.
				tobi++;	// きっちり割り切れると処理が重たいので、ずらす時は、整数でずらすのがいいのかも
				if ( tobi >= butunum ){tobi = 0;}
			}
		}
		return -1;
	}

	/// <summary>
	/// Between 0.1 and 0.3 s the mouth opens to 0.5, between 0.5 and 0.7 s it closes, and each
	/// change adds one to counter. With Textlength 2, starting closed, the open makes counter 1,
	/// the close makes 2 and playing ends.
	/// </summary>
	private void NoTTSLipsync()
	{
		timer += Time.deltaTime;
		if (timer > 0.1 && timer < 0.3)
		{
			lipsync = 0.5f;
			if (!MouthIsOpening)
			{
				counter++;
			}
			MouthIsOpening = true;
		}
		else if (timer > 0.5 && timer < 0.7)
		{
			lipsync = 0.0f;
			if (MouthIsOpening)
			{
				counter++;
			}
			MouthIsOpening = false;
			// Resetting the timer to the speed clamped to 0..1 less 1, which is zero or negative,
			// starts the next cycle after a delay of up to 1 s.
			if (counter <= Textlength)
			{
				timer = Mathf.Clamp01(speed) - 1;//リプシンクは0.5[s]ごとにおこなわれていた。
							  //これが真だったら、（しゃべっている分）リプシンクを実行する
							  //しゃべっている分は、文字列/2 [s]である（おそらく）
							  //しゃべっているタイミングは、speedによる遅れ（おそらく）で1+speedであった
			}
			if (counter >= Textlength)
			{
				NoTTSIsPlaying = false;
			}
		}
	}

	/// <summary>
	/// Strips kana and marks treated as silent, then counts what remains. "ABCD" has four Latin
	/// letters, so |4 - 2| / 2 = 1; four kana give 4 / 2 = 2.
	/// </summary>
	private void TextAnalyzer(string Text, float Speed)
	{
		Text = Text.Replace("ん", "");
		Text = Text.Replace("ー", "");
		Text = Text.Replace("っ", "");
		Text = Text.Replace("ッ", "");
		Text = Text.Replace("ゃ", "");
		Text = Text.Replace("う", "");
		Text = Text.Replace("。", "");
		Text = Text.Replace(".", "");
		Text = Text.Replace("?", "");
		Text = Text.Replace("？", "");//全角？
		Text = Text.Replace("！", "");
		Text = Text.Replace("!", "");
		Text = Text.Replace(":", "");
		Text = Text.Replace("：", "");//全角：
		Text = Text.Replace("ぁ", "");
		Text = Text.Replace("ぃ", "");
		Text = Text.Replace("ぅ", "");
		Text = Text.Replace("ぉ", "");
		Text = Text.Replace("ぇ", "");
		Text = Text.Replace("「", "");
		Text = Text.Replace("」", "");
		Text = Text.Replace("＃", "");//全角＃
		Text = Text.Replace("＆", "");//全角＆
		Text = Text.Replace("！", "");//全角！
		Text = Text.Replace("＄", "");//全角＄
		Text = Text.Replace("％", "");//全角％
		Text = Text.Replace("’", "");//全角’
		Text = Text.Replace("＝", "");//全角＝
		Text = Text.Replace("～", "");//全角～
		Text = Text.Replace("｜", "");//全角｜
		Text = Text.Replace("＠", "");//全角＠
		Text = Text.Replace("｀", "");//全角｀
		Text = Text.Replace("・", "");//全角・
		Text = Text.Replace("＜", "");//全角＜
		Text = Text.Replace("＞", "");//全角＞
		Text = Text.Replace("＿", "");//全角＿
		Text = Text.Replace("*", "");
		Text = Text.Replace("￥", "");
		Text = Text.Replace(" ", "");//半角空白は文字列から削除する
		int alphob = 0;//アルファベットの数
		for (int i = 0; i < Text.Length; i++)
		{
			// 65313 to 65338 and 65345 to 65370 are the full-width Latin capitals and small
			// letters.
			if (('A' <= Text[i] && Text[i] <= 'Z') || (65313 <= Text[i] && Text[i] <= 65338))//1文字が半角大文字アルファベットもしくは全角大文字アルファベットだったら
			{
				alphob++;//文字数にくわえます
			}
			if (('a' <= Text[i] && Text[i] <= 'z') || (65345 <= Text[i] && Text[i] <= 65370))//小文字アルファベットも同様
			{
				alphob++;
			}
		}
		// A one-character text keeps the previous Textlength.
		if (Text.Length != 1)//文章の長さが1文字ではない
		{
			if (alphob >= 2)//アルファベットが2文字以上あったら
			{
				Textlength = System.Math.Abs(Text.Length - (alphob / 2));//アルファベット連続2文字で更新
				Textlength = Textlength / 2;//更新後の文字ができるだけ連続でまとめて発音するので、吹き出しの棒で1音で動く2文字＝2音となるため、半分にする
			}
			else
			{
				Textlength = Text.Length / 2;//全角は連続で発音するので、文字数÷2つもくちを動かさない
			}
		}
		counter = 0;

		// Speed is clamped to 0..1, so the timer starts at -1..0, up to 1 s back; the speed field
		// keeps the value setParam gave.
		if (Speed > 1)//speedが1より大きいときは1にする
		{
			Speed = 1;
		}
		if (Speed < 0)//speedがマイナスの場合は0にする
		{
			Speed = 0;
		}

		timer = Speed - 1;//元々の男げ～る式で遅れていた分を引く

		//リプシンクが動いているならtrue
		NoTTSIsPlaying = true;
	}

}
