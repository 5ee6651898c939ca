/*
 * Plays the menu and mini-game music and pools of sound effects from one instance that survives
 * scene loads. At Start each AudioPool's clips get their own child AudioSource, and the pools are
 * indexed by type for playFromPool. Volumes come from DataController at Start and then follow its
 * volume events while enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class MenuSoundController : MonoBehaviour {

	public AudioSource menuMusicSource;
	public AudioSource miniGameMusicSource;
	public AudioPool[] pool;

	private Dictionary<AudioType, AudioPool> audioList;
	public static MenuSoundController instance;
	
	/// <summary>
	/// A copy that arrives with a newly loaded scene destroys itself, so the first instance and its
	/// playing music survive.
	/// </summary>
	private void Awake () {
		if (instance != null) {
			DestroyObject(gameObject);
		} else {
			DontDestroyOnLoad(gameObject);
			instance = this;
		}
	}

	/// <summary>
	/// Linear fade over 1 s from the starting volume, so at 0.5 s the volume is half of it; the
	/// source is stopped afterward.
	/// </summary>
	private IEnumerator fadeOutMiniGameMusic () {
		float startTime = Time.time;
		float startVolume = instance.miniGameMusicSource.volume;

		while (Time.time < startTime + 1f) {
			float lerpTime = (Time.time - startTime) / 1f;
			instance.miniGameMusicSource.volume = (1f - lerpTime) * startVolume;
			yield return new WaitForEndOfFrame();
		}
		
		instance.miniGameMusicSource.Stop();
	}

	public void musicVolumeChanged (float newVolume) {
		menuMusicSource.volume = newVolume;
		miniGameMusicSource.volume = newVolume;
	}
	
	private void OnDisable () {
		DataController.sfxVolumeChanged -= sfxVolumeChanged;
		DataController.musicVolumeChanged -= musicVolumeChanged;
	}

	private void OnEnable () {
		DataController.sfxVolumeChanged += sfxVolumeChanged;
		DataController.musicVolumeChanged += musicVolumeChanged;
	}
   
    /// <summary>
    /// audioList is built in Start, and a type that has no pool throws KeyNotFoundException.
    /// </summary>
    public void playFromPool (AudioType audioType) {
		audioList[audioType].play();
	}

	public void sfxVolumeChanged (float newVolume) {
		foreach (KeyValuePair<AudioType, AudioPool> entry in audioList) {
			entry.Value.setVolume(newVolume);
		}
	}

	private void Start () {
		DontDestroyOnLoad(gameObject);

		audioList = new Dictionary<AudioType, AudioPool>();

		foreach (AudioPool item in pool) {
			item.length = item.clips.Length;
			item.sources = new AudioSource[item.length];

			for (int i = 0; i < item.length; i++) {
				AudioClip clip = item.clips[i];

				GameObject newAS = new GameObject();
				newAS.name = clip.name;
				newAS.transform.parent = transform;
				newAS.AddComponent<AudioSource>();
				newAS.GetComponent<AudioSource>().clip = clip;
				item.sources[i] = newAS.GetComponent<AudioSource>();
				// spatialBlend 0 makes the effect fully 2D.
				item.sources[i].spatialBlend = 0;
			}

			// A later pool with the same type replaces the earlier one.
			audioList[item.type] = item;
		}

	    musicVolumeChanged(DataController.instance.musicVolume);
        sfxVolumeChanged(DataController.instance.sfxVolume);
    }

    public static void startMenuMusic () {
		instance.menuMusicSource.Play();
	}

	/// <summary>
	/// Cancels a running fade by name, then restores the music volume, because a fade leaves the
	/// source quiet.
	/// </summary>
	public static void startMiniGameMusic () {
		instance.StopCoroutine("fadeOutMiniGameMusic");
		instance.miniGameMusicSource.volume = DataController.instance.musicVolume;
		instance.miniGameMusicSource.Play();
	}
	
	public static void stopMenuMusic () {
		instance.menuMusicSource.Stop();
	}

	public static void stopMiniGameMusic (bool shouldFade) {
		if (shouldFade) {
			// Started by name so that startMiniGameMusic can stop it with StopCoroutine.
			instance.StartCoroutine("fadeOutMiniGameMusic");
		} else {
			instance.miniGameMusicSource.Stop();
		}
	}
}
