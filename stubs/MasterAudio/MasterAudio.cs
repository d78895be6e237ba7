// Stand-in for the MasterAudio plug-in (the audio device): nothing sounds, it keeps what was last asked for.
using System.Collections;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public static class MasterAudio
	{
		public static string lastSound;
		public static string playlist;

		public static void PlaySoundAndForget(string sound)
		{
			lastSound = sound;
		}

		public static IEnumerator PlaySoundAndWaitUntilFinished(string sound)
		{
			lastSound = sound;
			yield return new WaitForSeconds(0.3f);
		}

		public static void ChangePlaylistByName(string name, bool playFirstClip = true)
		{
			playlist = name;
		}
	}
}
