/*
 * Plays random music loops back to back on two AudioSources, alternating channels: the next clip
 * starts on the idle source just before the playing one ends, and the old one stops a frame later.
 * Awake starts the volume fade-in, which runs apart from the loop. levelMusicTrack and maxVolumes
 * each need at least two entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
	public AudioClip[] musicLoops;
	public AudioSource[] levelMusicTrack;
	public float[] maxVolumes;
	public float offset = 0.05f;
	public bool allowDupes = true;
	public bool escelate;
	private int currentLoopChannel;
	private int oldLoopChannel;
	private AudioClip oldClip;

	public void Awake ()
	{
		StartCoroutine(mainVolumeUp());
	}
	
	public IEnumerator Start ()
	{
		if (musicLoops.Length == 0 || maxVolumes.Length == 0)
		{
			print ("No music loops, exit music");
			yield break;
		}
		
		bool keepLooping = true;
		while (keepLooping)
		{
			oldLoopChannel = currentLoopChannel;
			oldClip = levelMusicTrack[currentLoopChannel].clip;
			currentLoopChannel ++;
			if (currentLoopChannel > 1) currentLoopChannel = 0;
			levelMusicTrack[currentLoopChannel].clip = null;
			// With escalation the pool is the first round(wave/2)+1 loops, capped at the array
			// length; wave 4 gives the first three loops.
			if (escelate) levelMusicTrack[currentLoopChannel].clip = musicLoops[Random.Range(0, Mathf.Clamp(Mathf.RoundToInt(LevelManager.instance.wave/2) + 1, 0, musicLoops.Length))];
			else levelMusicTrack[currentLoopChannel].clip = musicLoops[Random.Range(0, musicLoops.Length)];
			// With dupes off, this spins until a different clip comes up while more than one loop can
			// be chosen, so it never ends if those loops hold one distinct clip.
			while (!allowDupes && levelMusicTrack[currentLoopChannel].clip == oldClip && (escelate ? Mathf.Clamp(Mathf.RoundToInt(LevelManager.instance.wave/2) + 1, 0, musicLoops.Length) : musicLoops.Length) > 1)
			{
				if (escelate) levelMusicTrack[currentLoopChannel].clip = musicLoops[Random.Range(0, Mathf.Clamp(Mathf.RoundToInt(LevelManager.instance.wave/2) + 1, 0, musicLoops.Length))];
				else levelMusicTrack[currentLoopChannel].clip = musicLoops[Random.Range(0, musicLoops.Length)];
				yield return null;
			}
			// A null array entry can leave the clip empty; one more draw is tried, and if that is
			// empty too the outer loop ends after this pass.
			if (!levelMusicTrack[currentLoopChannel].clip) if (escelate) levelMusicTrack[currentLoopChannel].clip = musicLoops[Random.Range(0, Mathf.Clamp(Mathf.RoundToInt(LevelManager.instance.wave/2) + 1, 0, musicLoops.Length) )];
			else levelMusicTrack[currentLoopChannel].clip = musicLoops[Random.Range(0, musicLoops.Length)];
			
			if (!levelMusicTrack[currentLoopChannel].clip) keepLooping = false;
			
			// Calls Play on the old source each frame until either source plays, which starts it
			// when nothing is playing yet, as can happen on the first pass.
			while (!levelMusicTrack[oldLoopChannel].isPlaying && !levelMusicTrack[currentLoopChannel].isPlaying)
			{
				yield return null;
				levelMusicTrack[oldLoopChannel].Play();
			}
			
			while (levelMusicTrack[oldLoopChannel].isPlaying)
			{
				// Starts the next clip offset seconds early so there is no gap: a 30 s clip with
				// offset 0.05 hands over at 29.95 s.
				if (levelMusicTrack[oldLoopChannel].time >= levelMusicTrack[oldLoopChannel].clip.length - offset)
				{
					if (levelMusicTrack[currentLoopChannel].clip) levelMusicTrack[currentLoopChannel].Play();
					yield return null;
					levelMusicTrack[oldLoopChannel].Stop();
				}
				else yield return null;
			}
			
			yield return null;
		}
	}
		
	public IEnumerator mainVolumeUp ()
	{
		levelMusicTrack[0].volume = 0;
		levelMusicTrack[1].volume = maxVolumes[1];
		while (levelMusicTrack[0].volume < maxVolumes[0])
		{
			// Rises 0.1 per second, so a maximum of 0.8 takes about eight seconds.
			levelMusicTrack[0].volume += Time.deltaTime * 0.1f;
			yield return null;
		}
		levelMusicTrack[0].volume = maxVolumes[0];
	}
		
	public IEnumerator reStart ()
	{
		levelMusicTrack[0].volume = 0;
		levelMusicTrack[0].Play();
		levelMusicTrack[1].volume = maxVolumes[1];
		while (levelMusicTrack[0].volume < maxVolumes[0])
		{
			levelMusicTrack[0].volume += Time.deltaTime * 0.1f;
			yield return null;
		}
		levelMusicTrack[0].volume = maxVolumes[0];
	}
	
	public IEnumerator mainVolumeDown ()
	{
		while (levelMusicTrack[0].volume > 0 || levelMusicTrack[1].volume > 0)
		{
			// Falls five times faster than the fade-in; the loop ends once both reach zero.
			levelMusicTrack[0].volume -= Time.deltaTime * 0.5f;
			levelMusicTrack[1].volume -= Time.deltaTime * 0.5f;
			yield return null;
		}
		levelMusicTrack[0].volume = levelMusicTrack[1].volume = 0;
	}
}
