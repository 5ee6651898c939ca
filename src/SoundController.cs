/*
 * Central audio manager for engine, brake, music and pooled one-shot effects. Start builds one 2D
 * AudioSource per pooled clip under a new "AudioPool" object, indexes the pools by AudioType,
 * applies the stored volumes and starts a random music track. Volume changes from DataController
 * are cached in musicVolume and sfxVolume, which later serve as fade-in targets. GameController's
 * pause, resume and restart events drive the fades. Each fade coroutine is stored per source, so a
 * new fade first stops the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundController : MonoBehaviour {
    public AudioSource audioCarEngine;
    public AudioSource audioCarBrake;
    public AudioSource audioMusic;
    public AudioClip[] musicSounds;
    
    public AudioPool[] pool;
    
    /// <summary>
    /// Handles to running coroutines; fadeVolume and startBrakeSound stop them before starting new
    /// work on the same source.
    /// </summary>
    private IEnumerator audioCarBrakeEnumerator;
    private IEnumerator audioCarEngineEnumerator;
    private IEnumerator audioMusicEnumerator;
    private Dictionary<AudioType, AudioPool> audioList;
    

    private float musicVolume;
    private float sfxVolume;

    public void endBrakeSound() {
        audioCarBrakeEnumerator = endBrakeSoundEnumerator();
        StartCoroutine(audioCarBrakeEnumerator);
    }

    public IEnumerator endBrakeSoundEnumerator() {
        float timeStart = Time.time;
        // Uses scaled Time.time, so while the time scale is 0 this fade does not progress.
        float duration = 0.3f;
        float timeEnd = timeStart + duration;

        // Starts from the cached sfxVolume rather than the source's current volume. With sfxVolume
        // 1, the brake is at 0.5 after 0.15 s of the 0.3 s fade.
        float startVolume = sfxVolume;
        float endVolume = 0.0f;

        while (Time.time < timeEnd) {
            audioCarBrake.volume = Mathf.Lerp(startVolume, endVolume, (Time.time - timeStart) / duration);
            yield return new WaitForEndOfFrame();
        }

        audioCarBrake.Stop();
        // Clearing the handle tells startBrakeSound there is nothing left to stop.
        audioCarBrakeEnumerator = null;
    }

    public void endSlowDownAudio() {
        audioMusic.pitch = 1;
    }

    public void fadeInAll() {
        fadeInMusicVolume();
        fadeInCarEngineVolume();
    }

    public void fadeInCarEngineVolume() {
        audioCarEngineEnumerator = fadeVolume(audioCarEngine, audioCarEngineEnumerator, sfxVolume);
    }

    public void fadeInMusicVolume() {
        audioMusicEnumerator = fadeVolume(audioMusic, audioMusicEnumerator, musicVolume);
    }

    public void fadeOutAll() {
        fadeOutMusicVolume();
        fadeOutCarEngineVolume();
    }

    public void fadeOutCarEngineVolume() {
        audioCarEngineEnumerator = fadeVolume(audioCarEngine, audioCarEngineEnumerator, 0.0f);
    }

    public void fadeOutMusicVolume() {
        audioMusicEnumerator = fadeVolume(audioMusic, audioMusicEnumerator, 0.0f);
    }

    private IEnumerator fadeVolume(AudioSource source, IEnumerator running, float endVolume) {
        // Stopping the running fade first keeps two coroutines from writing the same source's
        // volume. Callers must store the returned enumerator so the next call can stop it.
        if (running != null) {
            StopCoroutine(running);
        }

        IEnumerator enumerator = fadeVolumeEnumerator(source, endVolume);
        StartCoroutine(enumerator);
        return enumerator;
    }

    // Measured in real time, so that it also runs while the pause sets the time scale to 0.
    public IEnumerator fadeVolumeEnumerator(AudioSource source, float endVolume) {
        float timeStart = Time.realtimeSinceStartup;
        float duration = 0.3f;
        float timeEnd = timeStart + duration;

        // Starts from the source's current volume, so a fade interrupted halfway carries on from
        // where it stopped.
        float startVolume = source.volume;

        while (Time.realtimeSinceStartup < timeEnd) {
            source.volume = Mathf.Lerp(startVolume, endVolume, (Time.realtimeSinceStartup - timeStart) / duration);
            yield return new WaitForEndOfFrame();
        }

        // The loop can end before reaching t = 1, so the final volume is set exactly.
        source.volume = endVolume;
    }

    void gamePaused() {
        fadeOutAll();
    }

    void gameRestarted() {
        // A restart fades in only the music; the engine volume is set again by
        // startCarEngineSound.
        fadeInMusicVolume();
    }

    void gameResumed() {
        fadeInAll();
    }

    public static SoundController instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<SoundController>();
            }
            return _instance;
        }
    }

    public void musicVolumeChanged(float newVolume) {
        musicVolume = newVolume;
        audioMusic.volume = newVolume;
    }

    void OnDisable() {
        DataController.sfxVolumeChanged -= sfxVolumeChanged;
        DataController.musicVolumeChanged -= musicVolumeChanged;

        GameController.gamePaused -= gamePaused;
        GameController.gameResumed -= gameResumed;
        GameController.gameRestarted -= gameRestarted;
    }

    void OnEnable() {
        DataController.sfxVolumeChanged += sfxVolumeChanged;
        DataController.musicVolumeChanged += musicVolumeChanged;

        GameController.gamePaused += gamePaused;
        GameController.gameResumed += gameResumed;
        GameController.gameRestarted += gameRestarted;
    }

    public void playFromPool(AudioType audioType) {
            // Needs Start to have built audioList first; a type with no pool throws
            // KeyNotFoundException.
            audioList[audioType].play();
    }

    public void resumeMusic() {
        audioMusic.Play();
    }

    public void setCarEngineSound(int id) {
        audioCarEngine.clip = Resources.Load("Sounds/Car/[000001]engine_" + id) as AudioClip;
    }

    public void setCarEngineSoundPitch(float pitch) {
            // Scaling the pitch by Time.timeScale lowers the engine sound in slow motion.
            // slowDownAudio does the same for music, and endSlowDownAudio restores pitch 1.
            audioCarEngine.pitch = pitch * Time.timeScale;
    }

    public void sfxVolumeChanged(float newVolume) {
        sfxVolume = newVolume;
        audioCarEngine.volume = newVolume;
        // Every pool gets the new effect volume along with the engine; the brake picks it up from
        // sfxVolume when it next plays.
        foreach(KeyValuePair<AudioType, AudioPool> audioPool in audioList) {
            audioPool.Value.setVolume(newVolume);
        }
    }

    public void slowDownAudio() {
        audioMusic.pitch = Time.timeScale;
    }

    void Start() {
        GameObject audioPoolGO = new GameObject();
        audioPoolGO.name = "AudioPool";
        audioList = new Dictionary<AudioType, AudioPool>();
        foreach (AudioPool audioPool in pool) {
            audioPool.length = audioPool.clips.Length;
            audioPool.sources = new AudioSource[audioPool.length];
            for(int i = 0; i < audioPool.length; i++) {
                AudioClip clip = audioPool.clips[i];
                GameObject poolObject = new GameObject();
                poolObject.name = clip.name;
                poolObject.transform.parent = audioPoolGO.transform;
                poolObject.AddComponent<AudioSource>();
                poolObject.GetComponent<AudioSource>().clip = clip;
                audioPool.sources[i] = poolObject.GetComponent<AudioSource>();
                audioPool.sources[i].spatialBlend = 0f;
            }

            // Assigning through the indexer means a later pool with the same type replaces an
            // earlier one instead of throwing.
            audioList[audioPool.type] = audioPool;
        }

        // These calls must follow the building of audioList, since sfxVolumeChanged iterates over
        // it.
        sfxVolumeChanged(DataController.instance.sfxVolume);
        musicVolumeChanged(DataController.instance.musicVolume);

        startMusic();
    }

    public void startBrakeSound() {
        // Cancels a brake fade still running, so that fade cannot stop the sound being started
        // here.
        if (audioCarBrakeEnumerator != null) {
            StopCoroutine(audioCarBrakeEnumerator);
            audioCarBrakeEnumerator = null;
        }

        // A random pitch between 0.9 and 1.1 varies repeated brake sounds.
        audioCarBrake.pitch = UnityEngine.Random.Range(0.9f, 1.1f);

        audioCarBrake.volume = sfxVolume;
        audioCarBrake.Play();
    }

    public void startCarEngineSound() {
        audioCarEngine.volume = sfxVolume;
        audioCarEngine.Play();
    }

    public void startMusic() {
        // The integer Random.Range excludes its upper bound, so it picks an index from 0 to
        // Length-1; musicSounds needs at least one clip.
        audioMusic.clip = musicSounds[UnityEngine.Random.Range(0,musicSounds.Length)];
        audioMusic.Play();
    }

    public void stopCarEngineSound() {
        audioCarEngine.Stop();
    }

    public void stopMusic() {
        audioMusic.Pause();
    }

    private static SoundController _instance;
}
