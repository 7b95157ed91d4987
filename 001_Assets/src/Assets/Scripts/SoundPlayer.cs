/*
 * Plays a clip after a delay, then destroys its own object lifeTime seconds after that delay,
 * whether or not there is a clip.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour {
    public float lifeTime = 1f;

    public void PlaySound(AudioClip clip, float volume, float delay) {
        AudioSource src = GetComponent<AudioSource>();
        src.clip = clip;
        src.volume = volume;
        if (clip != null) {
            src.PlayDelayed(delay);
        }
        Destroy(gameObject, delay + lifeTime);
    }
}
