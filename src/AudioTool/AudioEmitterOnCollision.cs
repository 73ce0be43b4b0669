/*
 * Plays the inherited audio event on one chosen 3D physics contact, collision or trigger, enter or
 * exit, picked by CollisionEvent, and only when the other object passes AudioLayerMask.
 */
using UnityEngine;
using AudioTool;

namespace AudioTool
{
	public class AudioEmitterOnCollision : AudioEmitter
	{
		public CollisionEvent CollisionEvent;
		public AudioLayerMask AudioLayerMask;


		private void OnCollisionEnter( Collision collision )
		{
			// Both the event kind and the layer test must match; CheckGameObject returns false for
			// objects without an AudioLayerObject, so those stay silent.
			if (CollisionEvent == CollisionEvent.OnCollisionEnter && AudioLayerMask.CheckGameObject( collision.gameObject ))
			{
				Play();
			}
		}


		private void OnCollisionExit( Collision collision )
		{
			if (CollisionEvent == CollisionEvent.OnCollisionExit && AudioLayerMask.CheckGameObject( collision.gameObject ))
			{
				Play();
			}
		}


		private void OnTriggerEnter( Collider collision )
		{
			if (CollisionEvent == CollisionEvent.OnTriggerEnter && AudioLayerMask.CheckGameObject( collision.gameObject ))
			{
				Play();
			}
		}


		private void OnTriggerExit( Collider collision )
		{
			if (CollisionEvent == CollisionEvent.OnTriggerExit && AudioLayerMask.CheckGameObject( collision.gameObject ))
			{
				Play();
			}
		}
	}
}
