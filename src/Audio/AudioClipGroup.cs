/*
 * Asset that plays a random clip from its list at random volume and pitch. Play either takes a
 * free source from AudioSourcePool or uses one the caller gives. A cooldown of delay seconds, kept
 * on the asset, drops calls that come too soon.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Audio
{
    [CreateAssetMenu(menuName = "AudioClipGroup")]
    public class AudioClipGroup : ScriptableObject
    {
        [Range(0, 2)]
        public float volumeMin = 1;

        [Range(0, 2)]
        public float volumeMax = 1;

        [Range(0, 2)]
        public float pitchMin = 1;

        [Range(0, 2)]
        public float pitchMax = 1;

        public float delay = .1f;

        public List<AudioClip> audioClips;

        private float _timestamp;

        public void OnEnable()
        {
            _timestamp = 0;
        }

        public void Play()
        {
            if (AudioSourcePool.Instance == null)
            {
                return;
            }

            Play(AudioSourcePool.Instance.GetAudioSource());
        }

        public void Play(AudioSource source)
        {
            if (audioClips.Count <= 0)
            {
                return;
            }

            // The cooldown is shared by every caller of this asset: if a clip plays at Time.time 5
            // with delay 0.1, any call before 5.1 returns silently.
            if (_timestamp > Time.time)
            {
                return;
            }

            _timestamp = Time.time + delay;

            source.volume = Random.Range(volumeMin, volumeMax);
            source.pitch = Random.Range(pitchMin, pitchMax);
            // Integer Random.Range excludes its upper bound, so with 3 clips the index is 0, 1 or
            // 2.
            source.clip = audioClips[Random.Range(0, audioClips.Count)];
            source.Play();
        }
    }
}
