/*
 * Plays music and sound effects through a lazily created singleton that loads every clip under
 * Resources "Sounds/" into a static dictionary keyed by clip name. Music uses one looping source,
 * and plain effects share a pool of three 2D sources. Positional and timed effects use temporary
 * objects of their own. Every public static method goes through Instance, and an unknown clip name
 * logs an error and plays nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	private static AudioManager instance;
	private const int MaxAudioSources = 3;
	private AudioSource musicSource;
	private AudioSource[] audioSources;
	private static Dictionary<string, AudioClip> audioClips;

	/// <summary>
	/// Looks for an existing AudioManager in the scene first, and Init runs only when the getter
	/// creates a new object itself.
	/// </summary>
	private static AudioManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Object.FindObjectOfType<AudioManager>();
				if (instance == null)
				{
					instance = new GameObject("AudioManager").AddComponent<AudioManager>();
					instance.Init();
				}
			}
			return instance;
		}
	}

	private void Init()
	{
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.playOnAwake = false;
		musicSource.loop = true;
		musicSource.maxDistance = 3000f;
		musicSource.minDistance = 2000f;
		musicSource.rolloffMode = AudioRolloffMode.Linear;
		audioSources = new AudioSource[MaxAudioSources];
		for (int i = 0; i < audioSources.Length; i++)
		{
			audioSources[i] = gameObject.AddComponent<AudioSource>();
			audioSources[i].playOnAwake = false;
			audioSources[i].spatialBlend = 0f;
			audioSources[i].maxDistance = 3000f;
			audioSources[i].minDistance = 2000f;
			audioSources[i].rolloffMode = AudioRolloffMode.Linear;
			audioSources[i].volume = 1f;
		}
		// The dictionary is static, so it is loaded once and reused by later instances; if two
		// clips share a name, the last one loaded wins.
		if (audioClips == null)
		{
			audioClips = new Dictionary<string, AudioClip>();
			foreach (AudioClip audioClip in Resources.LoadAll<AudioClip>("Sounds/"))
			{
				audioClips[audioClip.name] = audioClip;
			}
		}
	}

	/// <summary>
	/// Returns the first pooled source that is not playing, or null when all three are busy.
	/// </summary>
	private AudioSource GetFreeAudioSource()
	{
		foreach (AudioSource audioSource in audioSources)
		{
			if (!audioSource.isPlaying)
			{
				return audioSource;
			}
		}
		return null;
	}

	public static void PlayMusic(string fileName, float volume = 0.5f)
	{
		if (Instance == null)
		{
			return;
		}
		if (audioClips.ContainsKey(fileName))
		{
			AudioClip audioClip = audioClips[fileName];
			// The music restarts only when the clip differs or the same clip has stopped, so
			// calling again with the current track does not restart it; the volume is updated
			// either way.
			if (Instance.musicSource.clip != audioClip || (Instance.musicSource.clip == audioClip && !Instance.musicSource.isPlaying))
			{
				Instance.musicSource.clip = audioClip;
				Instance.musicSource.Play();
			}
			Instance.musicSource.volume = volume;
		}
		else
		{
			Debug.LogError("Не загружен аудио клип \"" + fileName + "\"");
		}
	}

	public static void StopMusic()
	{
		Instance.musicSource.Stop();
	}

	public static void PlaySound(string fileName, float volume = 1f)
	{
		if (Instance == null)
		{
			return;
		}
		if (audioClips.ContainsKey(fileName))
		{
			AudioSource freeAudioSource = Instance.GetFreeAudioSource();
			// When all pooled sources are busy, the effect is dropped without any message.
			if (freeAudioSource != null)
			{
				freeAudioSource.PlayOneShot(audioClips[fileName], volume);
			}
		}
		else
		{
			Debug.LogError("Не загружен аудио клип \"" + fileName + "\"");
		}
	}

	public static void PlaySound(string fileName, Vector3 position, float volume = 1f)
	{
		if (Instance != null)
		{
			if (audioClips.ContainsKey(fileName))
			{
				// PlayClipAtPoint makes its own temporary source at the position, so the pool is
				// not involved.
				AudioSource.PlayClipAtPoint(audioClips[fileName], position, volume);
			}
			else
			{
				Debug.LogError("Не загружен аудио клип \"" + fileName + "\"");
			}
		}
	}

	/// <summary>
	/// Creates a throwaway object with its own source and destroys it after duration seconds, so a
	/// short duration cuts the clip off.
	/// </summary>
	public static void PlaySound(string fileName, float duration, float volume)
	{
		if (Instance == null)
		{
			return;
		}
		if (audioClips.ContainsKey(fileName))
		{
			AudioSource audioSource = new GameObject("TempAudioSource").AddComponent<AudioSource>();
			audioSource.volume = volume;
			audioSource.maxDistance = 3000f;
			audioSource.minDistance = 2000f;
			audioSource.rolloffMode = AudioRolloffMode.Linear;
			audioSource.clip = audioClips[fileName];
			audioSource.Play();
			Object.Destroy(audioSource.gameObject, duration);
		}
		else
		{
			Debug.LogError("Не загружен аудио клип \"" + fileName + "\"");
		}
	}
}
