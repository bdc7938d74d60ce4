/*
 * Keeps a growing pool of AudioSources under this object and hands out the first one that is not
 * playing, instantiating audioSourcePrefab only when all are busy; Awake publishes the pool as the
 * static Instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Audio
{
    public class AudioSourcePool : MonoBehaviour
    {
        public static AudioSourcePool Instance;

        public AudioSource audioSourcePrefab;

        private List<AudioSource> _audioSources;

        public void Awake()
        {
            Instance = this;

            _audioSources = new List<AudioSource>();
        }

        public AudioSource GetAudioSource()
        {
            foreach (AudioSource audioSource in _audioSources)
            {
                // Nothing marks a returned source as taken; it counts as busy only once it starts
                // playing.
                if (!audioSource.isPlaying)
                {
                    return audioSource;
                }
            }

            AudioSource result = Instantiate(audioSourcePrefab, transform);
            _audioSources.Add(result);
            return result;
        }
    }
}
