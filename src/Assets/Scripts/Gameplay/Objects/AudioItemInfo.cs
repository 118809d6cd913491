using UnityEngine;

namespace alrato
{
	/// <summary>
	/// A named sound from "audio_items": one of its "clips" at random, its volume and how far it is heard
	/// (0: everywhere, not placed in the world).
	/// </summary>
	public class AudioItemInfo
	{
		protected string m_pID;
		protected string[] m_pClips;
		protected float m_pVolume;
		protected float m_pAudibleDistance;
		protected AudioCache m_pCache;

		public AudioItemInfo(string id, ValueDictionary parameters, AudioCache cache)
		{
			m_pID = id;
			m_pCache = cache;
			m_pVolume = parameters.GetValue<float>("volume", 1.0f);
			m_pAudibleDistance = parameters.GetValue<float>("audible_distance", 0.0f);

			Value clips;
			m_pClips = parameters.TryGetValue("clips", out clips) ? clips.ToArray<string>() : new string[0];
		}

		public AudioClip GetRandomClip()
		{
			if (m_pClips.Length == 0)
			{
				return null;
			}
			return m_pCache.Get(m_pClips[Random.Range(0, m_pClips.Length)]);
		}

		public string id { get { return m_pID; } }
		public string[] clips { get { return m_pClips; } }
		public float volume { get { return m_pVolume; } }
		public float audibleDistance { get { return m_pAudibleDistance; } }
	}
}
