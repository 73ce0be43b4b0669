/*
 * Holds one audio layer index; the constructor maps anything outside 0 to 31 to 0, so new
 * AudioLayer(40).Value is 0.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace AudioTool
{
	[Serializable]
	public struct AudioLayer
	{
		public int Value;


		public AudioLayer( int layer )
		{
			if ((0 <= layer) && (layer < 32))
			{
				Value = layer;
			}
			else
			{
				Value = 0;
			}
		}
	}
}
