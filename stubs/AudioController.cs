// Stand-in for the audio plug-in. There is no sound device here, so playing a sound records its
// name in the order played.
using System.Collections.Generic;


public static class AudioController
{
	public static readonly List<string> played = new List<string>();
	
	public static void Play(string name)
	{
		played.Add(name);
	}
}
