using System.Collections;
using UnityEngine;

/// <summary>
/// Speech: voice, talk, lip sync, mouth, expression and blink.
/// </summary>
public partial class TCharacter
{
	static readonly string[] expressionNames = { "neutral", "happy", "fear", "angry", "sad", "surprise", "disgust", "hatena", "komatta", "maitta", "laugh", "cool", "kiai" };
	const float OPENMOUTH_DURATION = 0.2f;
	const float EXPRESSION_DURATION = 0.5f;
	const float BLINK_DURATION = 0.2f;

	float voiceSpeed = 1.0f, voicePitch = 1.0f, voiceIntonation = 1.0f, voiceVolume = 1.0f;
	float voiceParam0, voiceParam1, voiceParam2;
	string voiceParamtype = "";
	float talkLipsync = 1.0f;
	bool talkfilePreparing;

	float mouthFrom, mouthTo, mouthDegree, mouthTime, mouthDuration;
	Node[] faceFrom = new Node[50], faceTo = new Node[50], face = new Node[50];
	float faceTime, faceDuration;
	bool blinkOn;
	float blinkFrequency, blinkTimer;
	float eyesClosed;

	public void SetVoice(string name, string voicetype, float adjlevel, float adjlpf, bool adjLevelIsDefault, bool adjLpfIsDefault,
		float speed, float pitch, float intonation, float volume, float param0, float param1, float param2, string paramtype,
		float voicequality, float styleid, float lpause, float mpause, float spause, float npause, string dicid)
	{
		tts.closeTTS();
		tts.initializeTTS();
		if (tts.openTTS(voicetype, adjlevel, adjlpf, adjLevelIsDefault, adjLpfIsDefault) != 0) {
			return;
		}
		voiceSpeed = speed;
		voicePitch = pitch;
		voiceIntonation = intonation;
		voiceVolume = volume;
		voiceParam0 = param0;
		voiceParam1 = param1;
		voiceParam2 = param2;
		voiceParamtype = paramtype;
	}

	/// <summary>
	/// Each voiceprofile bit marks a value the line left at its default, which the setvoice value
	/// replaces: speed 0x01, pitch 0x02, intonation 0x04, volume 0x08, param0 0x10, paramtype 0x80.
	/// </summary>
	public void Talk(string name, string text, float lipsync, float speed, float pitch, float intonation, float volume, float param0,
		string paramtype, float texttype, short voiceprofile, float voicequality, float styleid, float lpause, float mpause, float spause,
		float npause, string dicid)
	{
		if ((voiceprofile & 0x01) != 0) { speed = voiceSpeed; }
		if ((voiceprofile & 0x02) != 0) { pitch = voicePitch; }
		if ((voiceprofile & 0x04) != 0) { intonation = voiceIntonation; }
		if ((voiceprofile & 0x08) != 0) { volume = voiceVolume; }
		if ((voiceprofile & 0x80) != 0) { paramtype = voiceParamtype; }
		if ((voiceprofile & 0x10) != 0) {
			tts.setParam(paramtype, speed, pitch, intonation, volume, voiceParam0, voiceParam1, voiceParam2);
		} else {
			tts.setParam(paramtype, speed, pitch, intonation, volume, param0);
		}
		talkLipsync = lipsync;
		tts.speakTTS(text);
		talkStatus = true;
	}

	public void Talkfile(string filename, float lipsync)
	{
		talkLipsync = lipsync;
		talkfileStatus = true;
		StartCoroutine(PlayTalkfile(filename));
	}

	/// <summary>
	/// A file that cannot be loaded ends PlayFile early; the status then ends with it.
	/// </summary>
	IEnumerator PlayTalkfile(string filename)
	{
		talkfilePreparing = true;
		yield return tts.StartCoroutine(tts.PlayFile(filename));
		talkfilePreparing = false;
	}

	public void OpenMouth(bool on, float degree, float speed, bool skip)
	{
		mouthFrom = mouthDegree;
		mouthTo = on ? degree : 0.0f;
		mouthTime = 0.0f;
		mouthDuration = TMath.Duration(OPENMOUTH_DURATION, speed);
		openMouthStatus = true;
		if (skip) {
			mouthTime = mouthDuration;
		}
	}

	/// <summary>
	/// The face joints go from where they are to the property XML's offsets for the expression,
	/// scaled by degree.
	/// </summary>
	public void Expression(string type, float degree, float speed, bool skip)
	{
		int index = System.Array.IndexOf(expressionNames, type);
		if (index < 0) {
			TError.Log(gameObject, string.Format("{0}: unknown expression {1}", mandata.name, type));
			return;
		}
		Node[] target = expressionNode != null ? expressionNode[index].bonename : null;
		for (int i = 0; i < face.Length; i++) {
			faceFrom[i] = face[i];
			faceTo[i] = new Node();
			if (target != null) {
				faceTo[i].mx = target[i].mx * degree;
				faceTo[i].my = target[i].my * degree;
				faceTo[i].mz = target[i].mz * degree;
			}
		}
		faceTime = 0.0f;
		faceDuration = TMath.Duration(EXPRESSION_DURATION, speed);
		expressionStatus = true;
		if (skip) {
			faceTime = faceDuration;
		}
	}

	/// <summary>
	/// While on, the eyes close and open again every frequency seconds: the XML's blink bones, or
	/// its closed-eyes blend shape on a blend-shape model.
	/// </summary>
	public void Blink(bool on, float frequency)
	{
		blinkOn = on;
		blinkFrequency = frequency;
		blinkTimer = 0.0f;
		if (!on) {
			eyesClosed = 0.0f;
		}
	}

	/// <summary>
	/// The mouth opens by the larger of openmouth and lip sync: the jaw by the Bobmary lipsync_jaw
	/// angle up to its limit, or on a blend-shape model the blend shape named lipsync.
	/// </summary>
	partial void UpdateSpeech()
	{
		float lipsync = 0.0f;
		if (talkStatus || talkfileStatus) {
			tts.GetLipsync();
			lipsync = tts.lipsync * talkLipsync;
			talkStatus = talkStatus && tts.IsActive();
			talkfileStatus = talkfileStatus && (talkfilePreparing || GetComponent<AudioSource>().isPlaying);
		}
		if (openMouthStatus) {
			mouthTime += Time.deltaTime;
			float t = mouthDuration > 0 ? mouthTime / mouthDuration : 1.0f;
			mouthDegree = Mathf.Lerp(mouthFrom, mouthTo, TMath.Ease("servo", t));
			openMouthStatus = t < 1.0f;
		}
		if (expressionStatus) {
			faceTime += Time.deltaTime;
			float t = faceDuration > 0 ? faceTime / faceDuration : 1.0f;
			float e = TMath.Ease("servo", t);
			for (int i = 0; i < face.Length; i++) {
				face[i].mx = Mathf.Lerp(faceFrom[i].mx, faceTo[i].mx, e);
				face[i].my = Mathf.Lerp(faceFrom[i].my, faceTo[i].my, e);
				face[i].mz = Mathf.Lerp(faceFrom[i].mz, faceTo[i].mz, e);
			}
			expressionStatus = t < 1.0f;
		}
		if (blinkOn) {
			blinkTimer += Time.deltaTime;
			if (blinkTimer >= blinkFrequency + BLINK_DURATION) {
				blinkTimer -= blinkFrequency + BLINK_DURATION;
			}
			float b = (blinkTimer - blinkFrequency) / BLINK_DURATION;
			eyesClosed = b > 0 ? 1.0f - Mathf.Abs(2.0f * b - 1.0f) : 0.0f;
		}

		for (int i = (int)E_NODE.Jaw; i <= (int)E_NODE.Tongue; i++) {
			mandata.node[i].mx = face[i].mx + BlinkOffset(i).mx;
			mandata.node[i].my = face[i].my + BlinkOffset(i).my;
			mandata.node[i].mz = face[i].mz + BlinkOffset(i).mz;
		}
		if (model.bobmaryparam == null) {
			return;
		}
		float open = System.Math.Max(mouthDegree * (float)model.bobmaryparam["openmouth_degree"], lipsync);
		SkinnedMeshRenderer shapes = model.blend_shape ? GetComponentInChildren<SkinnedMeshRenderer>() : null;
		if (shapes == null) {
			mandata.node[(int)E_NODE.Jaw].rx = System.Math.Min(open * (float)model.bobmaryparam["lipsync_jaw"], (float)model.bobmaryparam["lipsync_jaw_limit"]);
			return;
		}
		int mouth = model.blendShapesName.IndexOf("lipsync");
		if (mouth >= 0) {
			shapes.SetBlendShapeWeight((int)model.blendShapesIndex[mouth], 100.0f * System.Math.Min(open, 1.0f));
		}
		shapes.SetBlendShapeWeight(model.IndexOfClosedEyesBlendShape, 100.0f * eyesClosed);
	}

	/// <summary>
	/// The eyelid offset between the XML's open and close blinks, by how far the eyes are closed.
	/// </summary>
	Node BlinkOffset(int i)
	{
		Node n = new Node();
		if (blinkNode == null) {
			return n;
		}
		Hashtable open = blinkNode[(int)E_BLINK.open].bonename;
		Hashtable close = blinkNode[(int)E_BLINK.close].bonename;
		Node o = open != null && open.ContainsKey((E_NODE)i) ? (Node)open[(E_NODE)i] : new Node();
		Node c = close != null && close.ContainsKey((E_NODE)i) ? (Node)close[(E_NODE)i] : new Node();
		n.mx = Mathf.Lerp(o.mx, c.mx, eyesClosed);
		n.my = Mathf.Lerp(o.my, c.my, eyesClosed);
		n.mz = Mathf.Lerp(o.mz, c.mz, eyesClosed);
		return n;
	}
}
