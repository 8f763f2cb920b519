// The "Track1".."Track5" scenes: one race track each (TrackManager.m_TrackIndex 0..4).
using UnityEngine;

namespace Host
{
	static partial class Scenes
	{
		static void Track( int index )
		{
			Transitions();
		}
	}
}
