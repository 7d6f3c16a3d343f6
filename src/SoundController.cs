using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the music and the sound effects through two AudioSources of its own, at the volumes the
/// Player holds. One instance lives across scenes: the first one made (by a scene, or by Instance
/// when no scene holds one) keeps itself, later copies remove themselves.
/// </summary>
public class SoundController : MonoBehaviour
{
	private const string SOUNDS_PATH = "Sounds/";

	private static SoundController instance;

	private AudioSource musicSource;
	private AudioSource soundSource;
	private string currentMusic = string.Empty;
	private Dictionary<Sounds, AudioClip> clips = new Dictionary<Sounds, AudioClip>();

	public static SoundController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("SoundController").AddComponent<SoundController>();
				instance._setUp();
			}
			return instance;
		}
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		if (instance == this)
		{
			_setUp();
		}
		else
		{
			Destroy(this);
		}
	}

	/// <summary>
	/// Runs once for the kept instance, from Awake or from Instance, whichever comes first.
	/// </summary>
	private void _setUp()
	{
		if (musicSource != null)
		{
			return;
		}
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;
		musicSource.playOnAwake = false;
		soundSource = gameObject.AddComponent<AudioSource>();
		soundSource.playOnAwake = false;
		_applyVolumes();
		DontDestroyOnLoad(gameObject);
	}

	public AudioSource GetMusicSource()
	{
		return musicSource;
	}

	public AudioSource GetSoundSource()
	{
		return soundSource;
	}

	/// <summary>
	/// Loads a sound ahead of its first use; PlaySound loads it too when it isn't loaded yet.
	/// </summary>
	public void LoadSound(Sounds sound)
	{
		if (!clips.ContainsKey(sound))
		{
			clips.Add(sound, Resources.Load<AudioClip>(SOUNDS_PATH + sound.ToString()));
		}
	}

	/// <summary>
	/// Plays a sound over any others playing; volume scales the player's sound volume.
	/// </summary>
	public void PlaySound(Sounds sound, float volume = 1f)
	{
		LoadSound(sound);
		AudioClip clip = clips[sound];
		if (clip == null)
		{
			return;
		}
		_applyVolumes();
		soundSource.PlayOneShot(clip, volume);
	}

	/// <summary>
	/// Plays a track (a Music path) in a loop. The track already playing goes on undisturbed; an
	/// empty name, such as an unknown theme gives, stops the music.
	/// </summary>
	public void PlayMusic(string music)
	{
		if (string.IsNullOrEmpty(music))
		{
			StopMusic();
			return;
		}
		if (music == currentMusic && musicSource.isPlaying)
		{
			return;
		}

		AudioClip clip = Resources.Load<AudioClip>(music);
		if (clip == null)
		{
			StopMusic();
			return;
		}
		currentMusic = music;
		musicSource.Stop();
		musicSource.clip = clip;
		_applyVolumes();
		musicSource.Play();
	}

	public void StopMusic()
	{
		currentMusic = string.Empty;
		musicSource.Stop();
	}

	private void _applyVolumes()
	{
		musicSource.volume = Player.MusicVolume;
		soundSource.volume = Player.SoundVolume;
	}
}
