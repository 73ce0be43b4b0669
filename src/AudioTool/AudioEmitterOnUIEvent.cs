/*
 * Plays the inherited audio event in response to one EventSystem UI interaction. The component
 * receives select, deselect, pointer enter, exit, click, submit and cancel callbacks, and each
 * handler plays only when its kind matches the UIEvent field, so the others are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using AudioTool;

namespace AudioTool
{
	public class AudioEmitterOnUIEvent : AudioEmitter, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, ISubmitHandler, ICancelHandler
	{
		public UIEvent UIEvent;


		/// <summary>
		/// The event data is not read; only the UIEvent setting decides whether to play.
		/// </summary>
		public void OnSelect( BaseEventData eventData )
		{
			if (UIEvent == UIEvent.Select)
			{
				Play();
			}
		}


		public void OnDeselect( BaseEventData eventData )
		{
			if (UIEvent == UIEvent.Deselect)
			{
				Play();
			}
		}


		public void OnPointerEnter( PointerEventData eventData )
		{
			if (UIEvent == UIEvent.PointerEnter)
			{
				Play();
			}
		}


		public void OnPointerExit( PointerEventData eventData )
		{
			if (UIEvent == UIEvent.PointerExit)
			{
				Play();
			}
		}


		public void OnPointerClick( PointerEventData eventData )
		{
			if (UIEvent == UIEvent.PointerClick)
			{
				Play();
			}
		}


		public void OnSubmit( BaseEventData eventData )
		{
			if (UIEvent == UIEvent.Submit)
			{
				Play();
			}
		}


		public void OnCancel( BaseEventData eventData )
		{
			if (UIEvent == UIEvent.Cancel)
			{
				Play();
			}
		}
	}
}
