/*
 * The 2D physics counterpart: each Unity 2D contact callback plays the inherited event only when
 * it is the one selected in CollisionEvent and the other object passes AudioLayerMask.
 */
using UnityEngine;
using AudioTool;

namespace AudioTool
{
	public class AudioEmitterOnCollision2D : AudioEmitter
	{
		public CollisionEvent CollisionEvent;
		public AudioLayerMask AudioLayerMask;


		/// <summary>
		/// These callbacks are protected virtual, so a subclass can override one and still call the
		/// base version for the same event and layer test before Play.
		/// </summary>
		protected virtual void OnCollisionEnter2D( Collision2D collision )
		{
			if (CollisionEvent == CollisionEvent.OnCollisionEnter && AudioLayerMask.CheckGameObject( collision.gameObject ))
			{
				Play();
			}
		}


		protected virtual void OnCollisionExit2D( Collision2D collision )
		{
			if (CollisionEvent == CollisionEvent.OnCollisionExit && AudioLayerMask.CheckGameObject( collision.gameObject ))
			{
				Play();
			}
		}


		protected virtual void OnTriggerEnter2D( Collider2D collision )
		{
			if (CollisionEvent == CollisionEvent.OnTriggerEnter && AudioLayerMask.CheckGameObject( collision.gameObject ))
			{
				Play();
			}
		}


		protected virtual void OnTriggerExit2D( Collider2D collision )
		{
			if (CollisionEvent == CollisionEvent.OnTriggerExit && AudioLayerMask.CheckGameObject( collision.gameObject ))
			{
				Play();
			}
		}
	}
}
