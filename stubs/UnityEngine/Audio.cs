// Stand-in for the Unity engine's audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio mixers): no sound is made;
// a source counts as playing for its clip's length in engine time, mixers keep their exposed parameters.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
		public int frequency { get; internal set; } = 44100;
		public int channels { get; internal set; } = 2;
		public int samples { get { return (int)(length * frequency); } }
		public bool LoadAudioData() { return true; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency, channels = channels, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		float started;
		float pausedAt = -1f;
		bool playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public int priority { get; set; } = 128;
		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		public float time
		{
			get { return !playing ? 0f : (pausedAt >= 0 ? pausedAt : Time.time) - started; }
			set { started = (pausedAt >= 0 ? pausedAt : Time.time) - value; }
		}
		/// <summary>True from Play until the clip's length has passed (scaled by pitch), for ever when looping, false while paused.</summary>
		public bool isPlaying
		{
			get { return playing && pausedAt < 0 && Time.time >= started && (loop || clip == null || Time.time - started < clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f)); }
		}

		public void Play() { PlayDelayed(0f); }
		public void Play(ulong delay) { PlayDelayed(delay / 44100f); }
		public void PlayDelayed(float delay) { playing = true; pausedAt = -1f; started = Time.time + delay; }
		/// <summary>
		/// Plays nothing and changes no state, so isPlaying and time are unaffected, where Unity
		/// plays the clip.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { playing = false; pausedAt = -1f; }
		public void Pause() { if (playing && pausedAt < 0) { pausedAt = Time.time; } }
		public void UnPause() { if (pausedAt >= 0) { started += Time.time - pausedAt; pausedAt = -1f; } }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		/// <summary>
		/// Unknown names are accepted: SetFloat and GetFloat always return true, GetFloat giving 0
		/// for a name never set, where Unity returns false for a parameter that is not exposed.
		/// </summary>
		public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
		public bool GetFloat(string name, out float value) { parameters.TryGetValue(name, out value); return true; }
		public bool ClearFloat(string name) { return parameters.Remove(name); }
		/// <summary>Groups are made on first request: a path "Master/Music" names the group "Music".</summary>
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			string groupName = (subPath ?? "Master").Split('/').Last();
			AudioMixerGroup[] found = groups.Where(g => g.name.Contains(groupName)).ToArray();
			if (found.Length > 0) { return found; }
			var group = new AudioMixerGroup { name = groupName, audioMixer = this };
			groups.Add(group);
			return new[] { group };
		}
		public AudioMixerSnapshot FindSnapshot(string name) { return new AudioMixerSnapshot { name = name, audioMixer = this }; }
		/// <summary>
		/// Empty: snapshots leave the stored parameters unchanged, unlike Unity, which blends the
		/// mixer toward them.
		/// </summary>
		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) { }
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; internal set; }
	}

	public class AudioMixerSnapshot : Object
	{
		public AudioMixer audioMixer { get; internal set; }
		public void TransitionTo(float timeToReach) { }
	}
}
