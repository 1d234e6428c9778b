// Stand-in for Managed DirectX (Microsoft.DirectX.AudioVideoPlayback.Audio), for building and running
// under Mono. It plays nothing: the file must exist (like the real one), Play and Stop change nothing else.
using System;
using System.IO;

namespace Microsoft.DirectX.AudioVideoPlayback
{
	public class Audio
	{
		public Audio(string fileName)
		{
			if (!File.Exists(fileName))
				throw new FileNotFoundException("Audio file not found: " + fileName, fileName);
		}

#pragma warning disable 67
		/// <summary>Never raised: nothing plays to an end.</summary>
		public event EventHandler Ending;
#pragma warning restore 67

		public void Play()
		{
		}

		public void Stop()
		{
		}
	}
}
