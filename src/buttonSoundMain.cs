/*
 * Plays randomized UI sounds through one AudioSource, belonging to the last instance to run Awake
 * and reached through the static s. Each buttonTypes value indexes the sounds array, so the array
 * order must match the enum: def at 0, news at 1, tape at 2. Each static method checks its flag in
 * that entry, sets a random pitch between minPitch and maxPitch, and plays a random clip from the
 * matching array at volume or volumeT.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class buttonSoundMain : MonoBehaviour{
	public static buttonSoundMain s;
	public AudioSource Source;
	public float minPitch;
	public float maxPitch;
	public soundTypes[]sounds;
	[System.Serializable]
	public class soundTypes{
		public float volume;
		public bool playSoundDown;
		public AudioClip[]soundDown;
		public bool playSoundUp;
		public AudioClip[]soundUp;
		public float volumeT;
		public bool playTouchSoundDown;
		public AudioClip[]soundTDown;
		public bool playTouchSoundUp;
		public AudioClip[]soundTUp;
	}
	public enum buttonTypes{
		def,//0
		news,//1
		tape,//2
	}
	private void Awake(){
		s=this;
	}
	public static void SoundDown(buttonTypes _type){
		int Type=(int)_type;
		if(!s.sounds[Type].playSoundDown)return;
		s.Source.pitch=Random.Range(s.minPitch,s.maxPitch);
		// Random.Range with ints excludes the upper bound, so a three-clip array gives index 0, 1
		// or 2; each array needs at least one clip while its flag is set.
		s.Source.PlayOneShot(s.sounds[Type].soundDown[Random.Range(0,s.sounds[Type].soundDown.Length)],s.sounds[Type].volume);
	}
	public static void SoundUp(buttonTypes _type){
		int Type=(int)_type;
		if(!s.sounds[Type].playSoundUp)return;
		s.Source.pitch=Random.Range(s.minPitch,s.maxPitch);
		s.Source.PlayOneShot(s.sounds[Type].soundUp[Random.Range(0,s.sounds[Type].soundUp.Length)],s.sounds[Type].volume);
	}
	public static void SoundTDown(buttonTypes _type){
		int Type=(int)_type;
		if(!s.sounds[Type].playTouchSoundDown)return;
		s.Source.pitch=Random.Range(s.minPitch,s.maxPitch);
		s.Source.PlayOneShot(s.sounds[Type].soundTDown[Random.Range(0,s.sounds[Type].soundTDown.Length)],s.sounds[Type].volumeT);
	}
	public static void SoundTUp(buttonTypes _type){
		int Type=(int)_type;
		if(!s.sounds[Type].playTouchSoundUp)return;
		if(s.Source==null)return;
		s.Source.pitch=Random.Range(s.minPitch,s.maxPitch);
		s.Source.PlayOneShot(s.sounds[Type].soundTUp[Random.Range(0,s.sounds[Type].soundTUp.Length)],s.sounds[Type].volumeT);
	}
}
