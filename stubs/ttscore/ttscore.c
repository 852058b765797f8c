/* Stands in for ttscore.dll, the native speech engine that src/TTS.cs calls: a voice is opened by
   its type (NoTTS and any other type too; the part after a ':' picks an espeak-ng voice of that name
   where there is one, else the default voice), and text is synthesized by Debian's libespeak-ng to
   16-bit mono PCM at espeak-ng's rate. Strings come from .NET as UTF-16. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <espeak-ng/speak_lib.h>

typedef struct {
	char voice[64];
	int rate, pitch, range, volume;
	short *pcm;
	size_t samples, capacity;
} Tts;

static int sampling_rate = 0;
static Tts *current;

/* UTF-16 (with surrogate pairs) to a new UTF-8 string. */
static char *utf8(const uint16_t *s)
{
	size_t n = 0, o = 0;
	while (s[n]) n++;
	char *out = malloc(n * 3 + 1);
	for (size_t i = 0; i < n; i++) {
		uint32_t c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		if (c < 0x80) out[o++] = c;
		else if (c < 0x800) { out[o++] = 0xC0 | c >> 6; out[o++] = 0x80 | (c & 0x3F); }
		else if (c < 0x10000) { out[o++] = 0xE0 | c >> 12; out[o++] = 0x80 | (c >> 6 & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
		else { out[o++] = 0xF0 | c >> 18; out[o++] = 0x80 | (c >> 12 & 0x3F); out[o++] = 0x80 | (c >> 6 & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
	}
	out[o] = 0;
	return out;
}

static int collect(short *wav, int n, espeak_EVENT *events)
{
	if (wav == NULL || n <= 0 || current == NULL) return 0;
	if (current->samples + n > current->capacity) {
		current->capacity = (current->samples + n) * 2;
		current->pcm = realloc(current->pcm, current->capacity * sizeof(short));
	}
	memcpy(current->pcm + current->samples, wav, n * sizeof(short));
	current->samples += n;
	return 0;
}

static int clampi(float v, int lo, int hi)
{
	return v < lo ? lo : v > hi ? hi : (int)(v + 0.5f);
}

int TtsInitialize(void)
{
	if (sampling_rate > 0) return 0;
	sampling_rate = espeak_Initialize(AUDIO_OUTPUT_SYNCHRONOUS, 0, NULL, espeakINITIALIZE_DONT_EXIT);
	if (sampling_rate <= 0) return -1;
	espeak_SetSynthCallback(collect);
	return 0;
}

void *TtsOpen(const uint16_t *voicetype)
{
	if (TtsInitialize() != 0) return NULL;
	Tts *t = calloc(1, sizeof(Tts));
	char *type = utf8(voicetype), *colon = strchr(type, ':');
	strcpy(t->voice, "en");
	if (colon != NULL && colon[1] && strlen(colon + 1) < sizeof(t->voice) && espeak_SetVoiceByName(colon + 1) == EE_OK)
		strcpy(t->voice, colon + 1);
	free(type);
	t->rate = espeakRATE_NORMAL;
	t->pitch = 50;
	t->range = 50;
	t->volume = 100;
	return t;
}

/* speed, pitch, intonation and volume are 1 for the voice's own; param0..2 and paramtype have no
   counterpart in espeak-ng. */
int TtsSetParameter(Tts *t, const uint16_t *paramtype, float speed, float pitch, float intonation, float volume,
	double param0, double param1, double param2)
{
	if (t == NULL) return -1;
	t->rate = clampi(espeakRATE_NORMAL * speed, espeakRATE_MINIMUM, espeakRATE_MAXIMUM);
	t->pitch = clampi(50 * pitch, 0, 100);
	t->range = clampi(50 * intonation, 0, 100);
	t->volume = clampi(100 * volume, 0, 200);
	return 0;
}

/* Synthesizes at once, so the status is 0 (done) when this returns. */
int TtsSetText(Tts *t, const uint16_t *text)
{
	if (t == NULL || sampling_rate <= 0) return -1;
	t->samples = 0;
	espeak_SetVoiceByName(t->voice);
	espeak_SetParameter(espeakRATE, t->rate, 0);
	espeak_SetParameter(espeakPITCH, t->pitch, 0);
	espeak_SetParameter(espeakRANGE, t->range, 0);
	espeak_SetParameter(espeakVOLUME, t->volume, 0);
	char *s = utf8(text);
	current = t;
	espeak_ERROR e = espeak_Synth(s, strlen(s) + 1, 0, POS_CHARACTER, 0, espeakCHARS_UTF8, NULL, NULL);
	current = NULL;
	free(s);
	return e == EE_OK ? 0 : -1;
}

int TtsGetStatus(Tts *t)
{
	return 0;
}

uint32_t TtsGetDataSize(Tts *t)
{
	return t == NULL ? 0 : (uint32_t)(t->samples * sizeof(short));
}

/* Little-endian 16-bit samples; pcm holds at least TtsGetDataSize bytes. */
int TtsGetData(Tts *t, uint8_t *pcm)
{
	if (t == NULL) return -1;
	for (size_t i = 0; i < t->samples; i++) {
		pcm[2 * i] = (uint16_t)t->pcm[i] & 0xFF;
		pcm[2 * i + 1] = (uint16_t)t->pcm[i] >> 8;
	}
	return 0;
}

int TtsGetSoundFormat(Tts *t, int *sampling, int *pcm_format, short *channels)
{
	*sampling = sampling_rate;
	*pcm_format = 16;
	*channels = 1;
	return t == NULL ? -1 : 0;
}

int TtsClose(Tts *t)
{
	if (t == NULL) return -1;
	free(t->pcm);
	free(t);
	return 0;
}

int TtsClear(void)
{
	if (sampling_rate > 0) espeak_Terminate();
	sampling_rate = 0;
	return 0;
}
