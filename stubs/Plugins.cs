// Small replacements for the outside plug-ins that the scripts call, written from their callers: the
// NGUI 2.x widgets and Localization, the audio toolkit's AudioController, PlayerPrefsX and the Vignetting
// image effect. There is no screen or sound device: widgets hold their values, and the audio
// controller keeps what plays, for the host to list.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIPanel : MonoBehaviour { }
public class UIButton : MonoBehaviour { }
public class UILabel : MonoBehaviour { public string text; }
public class UISprite : MonoBehaviour { public Color color = new Color(1, 1, 1); }
public class UISlider : MonoBehaviour { public float sliderValue; }
public class UICheckbox : MonoBehaviour { public bool isChecked; }
public class UIPopupList : MonoBehaviour { public string selection; }
public class Localization { public static Localization instance = new Localization(); public string currentLanguage; }

public class AudioObject { public string audioID; public float volume = 1; public bool paused; }

public static class AudioController
{
    public static string[] musicPlaylist = new string[0];
    public static readonly List<AudioObject> playing = new List<AudioObject>();
    public static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
    static AudioObject music;
    static int track;

    public static AudioObject Play(string audioID) { AudioObject o = new AudioObject { audioID = audioID }; playing.Add(o); return o; }
    public static AudioObject Play(string audioID, Vector3 worldPosition) => Play(audioID);
    public static AudioObject Play(string audioID, Transform parentObj) => Play(audioID);
    public static AudioObject Play(string audioID, float volume) { AudioObject o = Play(audioID); o.volume = volume; return o; }
    public static bool IsPlaying(string audioID) => playing.Any(o => o.audioID == audioID);
    public static void Stop(string audioID) => playing.RemoveAll(o => o.audioID == audioID);
    public static void SetCategoryVolume(string name, float volume) => categoryVolumes[name] = volume;
    public static void PlayMusicPlaylist() { track = 0; PlayTrack(); }
    public static void PlayNextMusicOnPlaylist() { track = (track + 1) % musicPlaylist.Length; PlayTrack(); }
    public static void PauseMusic() { if (music != null) music.paused = true; }
    public static void UnpauseMusic() { if (music != null) music.paused = false; }
    public static bool IsMusicPaused() => music != null && music.paused;
    static void PlayTrack() { playing.Remove(music); music = Play(musicPlaylist[track]); }
    internal static void Reset() { playing.Clear(); categoryVolumes.Clear(); music = null; track = 0; }
}

public static class PlayerPrefsX
{
    public static bool GetBool(string name, bool defaultValue) => PlayerPrefs.GetInt(name, defaultValue ? 1 : 0) == 1;
    public static void SetBool(string name, bool value) => PlayerPrefs.SetInt(name, value ? 1 : 0);
}

// The image effect's settings; it renders nothing.
public class Vignetting : MonoBehaviour
{
    public float intensity, blurSpread, blur, chromaticAberration;
    public Shader vignetteShader, separableBlurShader, chromAberrationShader;
}
