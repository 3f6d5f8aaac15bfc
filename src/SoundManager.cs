/*
 * Plays clips on the first idle source in a shared pool; if every source is busy, the request is
 * dropped.
 */
using UnityEngine;

[System.Serializable]
public class SoundManager : MonoBehaviour {
	
	public AudioClip[] SFX;
	public AudioClip[] Explosions;
	public AudioSource[] AudioPlayers;
	
	public void Start() {
		AudioListener.volume = 1;
	}
	
	public void playSound(int num, float vol) { // SFX
		// 0.8 is added to the requested volume, so 1 becomes 1.8.
		vol += 0.8f;
		for(int i = 0; i < AudioPlayers.Length; i++)
	      if (! AudioPlayers[i].isPlaying)
	      {
	          AudioPlayers[i].clip = SFX[num];
	          AudioPlayers[i].pitch = 1;
	          AudioPlayers[i].volume = vol;
	          AudioPlayers[i].Play();
	          break;
	      }
	}
	
	public void playExplosion(int num, float vol) { // Big bad Booms!!
		vol += 0.8f;
		for(int i = 0; i < AudioPlayers.Length; i++)
	      if (! AudioPlayers[i].isPlaying)
	        {
	          AudioPlayers[i].clip = Explosions[num];
	          AudioPlayers[i].volume = vol;
	          // Explosions get a random pitch; playSound sets pitch back to 1 because the sources
	          // are shared.
	          AudioPlayers[i].pitch = Random.Range(.75f, 2f);
	          AudioPlayers[i].Play();
	          break;
	        }
	}
	
	public void setMasterVolume (float vol){
		AudioListener.volume  = vol;
	}
}
