/*
 * Plays one sound type by rotating through its sources, so a new play does not cut off one still
 * sounding. Calls within minInterval of the last play are skipped.
 */
using UnityEngine;

[System.Serializable]
public class AudioPool
{
	public string name;
	public AudioType type;
	[System.NonSerialized] public AudioSource[] sources;
	public AudioClip[] clips;
	[System.NonSerialized] public int index;
	[System.NonSerialized] public int length;
	public float minInterval;

	private float lastPlay;

	public void play()
	{
		var time = Time.time;
		if(time - lastPlay > minInterval)
		{
			lastPlay = time;
			sources[index].Play();
			// Wraps around: with length 3 the sources play in the order 0, 1, 2, 0.
			index = (index + 1) % length;
		}
	}

	public void setVolume(float newVolume)
	{
		for(var a = 0; a < length; a++)
		{
			sources[a].volume = newVolume;
		}
	}
}
