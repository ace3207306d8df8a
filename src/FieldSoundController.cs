/*
 * Plays a sound chosen by type from an inspector-filled table. Nothing plays when sound is off in
 * the options or the source is already playing.
 */
using UnityEngine;

public class FieldSoundController : MonoBehaviour {

	public FieldSoundControllerItemData[] Sounds;

	AudioSource GetAudioSource(SoundType type) {
		// Null entries are skipped and the first match wins. An unmatched type returns null, so
		// nothing plays.
		for (int i = 0; i < Sounds.Length; i++) {
			if (Sounds[i] != null) {
				if (type == Sounds[i].SoundType) {
					return Sounds[i].AudioSource;
				}
			}
		}
		return null;
	}
	
	
	public void PlaySound(SoundType type) {
		AudioSource source = this.GetAudioSource(type);
		if (source != null) {
			this.PlayIfNotPlayed(source);
		}
		
	}

	private void PlayIfNotPlayed(AudioSource source) {
		if (UserDataHolder.Options.Sound && !source.isPlaying) {
			source.Play();
		}
	}
}

[System.Serializable]
public class FieldSoundControllerItemData {
	public SoundType SoundType;
	public AudioSource AudioSource;
}
