/*
 * A serializable 32-bit set of audio layers where bit n set means layer n is included. Layers are
 * added and removed as bits, tested against a GameObject's AudioLayerObject, and turned into names
 * through AudioLayers.Instance, so the name methods and ToString throw MissingReferenceException
 * when that instance is null.
 */
using UnityEngine;
using System.Diagnostics;
using System.Text;
using Debug = UnityEngine.Debug;

namespace AudioTool
{
	[System.Serializable]
	public struct AudioLayerMask
	{
		[HideInInspector]
		[SerializeField]
		private int mask;


		public int Mask { get { return mask; } }


		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.Append( "AudioLayerMask: " );
			var isEmpty = true;

			// Walks all 32 bits in order, so names appear from the lowest layer up, separated by
			// commas.
			for (var i = 0; i < 32; ++i)
			{
				if (HasLayer( i ))
				{
					if (isEmpty == false)
					{
						sb.Append( ", " );
					}
					sb.Append( LayerToName( i ) );
					isEmpty = false;
				}
			}

			if (isEmpty)
			{
				sb.Append( "no layers found" );
			}

			return sb.ToString();
		}


		/// <summary>
		/// Only layers 1 to 31 change the mask; AddLayer(3) ORs in 1 &lt;&lt; 3, which is 8, and
		/// RemoveLayer(3) clears that same bit.
		/// </summary>
		public void AddLayer( int layer ) //alters the mask variable
		{
			if ((layer <= 0) || (layer >= 32))
			{
				return;
			}
			mask |= (1 << layer);
		}


		public void RemoveLayer( int layer ) //alters the mask variable
		{
			if ((layer <= 0) || (layer >= 32))
			{
				return;
			}
			mask &= ~(1 << layer);
		}


		/// <summary>
		/// Returns false for a null object or one with no AudioLayerObject, otherwise tests the bit
		/// of that object's layer.
		/// </summary>
		public bool CheckGameObject( GameObject gameObject )
		{
			if (gameObject == null)
			{
				return false;
			}
			AudioLayerObject layerObject = AudioLayerObject.Get( gameObject );
			if (layerObject == null)
			{
				return false;
			}

			return HasLayer( layerObject.AudioLayer.Value );
		}


		public static int NameToLayer( string layerName )
		{
			if (AudioLayers.Instance != null)
			{
				return AudioLayers.Instance.NameToLayer( layerName );
			}
			else
			{
				throw new MissingReferenceException( "The AudioLayers asset is missing!" );
			}
		}


		public static string LayerToName( int layerValue )
		{
			if (AudioLayers.Instance != null)
			{
				return AudioLayers.Instance.LayerToName( layerValue );
			}
			else
			{
				throw new MissingReferenceException( "The AudioLayers asset is missing!" );
			}
		}


		private bool HasLayer( int layer ) //check when masking
		{
			return (mask & (1 << layer)) != 0;
		}
	}
}
