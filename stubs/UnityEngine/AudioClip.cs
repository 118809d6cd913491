// Stand-in for UnityEngine.AudioClip: a clip that is never heard; it keeps its length, which an AudioSource plays for.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
		public int frequency { get; set; } = 44100;
		public int channels { get; set; } = 2;
		public int samples { get { return (int)(length * frequency); } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.channels = channels;
			c.frequency = frequency;
			c.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			return c;
		}
	}
}
