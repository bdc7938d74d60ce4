// Stand-in for the engine's audio: clips with a length, and sources that play them for that long.
// The sound device is not rebuilt: a source prints what it plays.
namespace UnityEngine;

public class AudioClip : Object
{
    public float length { get; private set; }

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new() { name = name, length = (float)lengthSamples / frequency };
}

public class AudioSource : Behaviour
{
    private float _playedAt = float.NegativeInfinity;

    public AudioClip clip;
    public float volume = 1;
    public float pitch = 1;

    public bool isPlaying => clip != null && Time.time < _playedAt + clip.length;

    public void Play()
    {
        _playedAt = Time.time;
        Debug.Log($"{name} #{GetInstanceID()} plays {clip.name} at volume {volume:F2}, pitch {pitch:F2}");
    }
}
