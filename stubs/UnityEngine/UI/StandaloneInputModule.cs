// Stand-in for Unity's UnityEngine.EventSystems BaseInputModule and StandaloneInputModule, driven by
// Rewired actions. While navigation events are on, Submit (6) and Cancel (7) presses of players 0-3
// and the system player go to the selected object; the pointer is the mouse: enter/exit follow the
// topmost raycast hit, and a mouse player's Submit press over a click handler is a click instead.
using System.Collections.Generic;
using Rewired;

namespace UnityEngine.EventSystems
{
	public abstract class BaseInputModule : UIBehaviour { }

	public class StandaloneInputModule : BaseInputModule
	{
		private const int SubmitAction = 6, CancelAction = 7;

		private readonly List<RaycastResult> raycastResults = new List<RaycastResult>();
		private PointerEventData pointer;

		protected virtual void Update()
		{
			EventSystem eventSystem = GetComponent<EventSystem>();
			if (eventSystem == null || eventSystem != EventSystem.current) return;
			pointer = pointer ?? new PointerEventData(eventSystem);
			pointer.position = Input.mousePosition;
			eventSystem.RaycastAll(pointer, raycastResults);
			GameObject over = raycastResults.Count > 0 ? raycastResults[0].gameObject : null;
			GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);

			bool submit = false, cancel = false, click = false;
			foreach (Player player in ReInput.players.AllPlayers)
			{
				bool submitDown = player.GetButtonDown(SubmitAction);
				if (submitDown && clickHandler != null && player.controllers.hasMouse) click = true;
				else submit |= submitDown;
				cancel |= player.GetButtonDown(CancelAction);
			}
			if (eventSystem.sendNavigationEvents)
			{
				BaseEventData eventData = new BaseEventData(eventSystem);
				if (submit) ExecuteEvents.Execute<ISubmitHandler>(eventSystem.currentSelectedGameObject, eventData, (handler, data) => handler.OnSubmit(data));
				if (cancel) ExecuteEvents.Execute<ICancelHandler>(eventSystem.currentSelectedGameObject, eventData, (handler, data) => handler.OnCancel(data));
			}
			HandlePointerExitAndEnter(over);
			if (click) ExecuteEvents.Execute<IPointerClickHandler>(clickHandler, pointer, (handler, data) => handler.OnPointerClick((PointerEventData)data));
		}

		// Exit goes to the old object and its ancestors, enter to the new one and its ancestors, up
		// to the first ancestor they share.
		private void HandlePointerExitAndEnter(GameObject target)
		{
			GameObject old = pointer.pointerEnter;
			if (old == target) return;
			Transform common = null;
			for (Transform a = old != null ? old.transform : null; a != null && common == null; a = a.parent)
				for (Transform b = target != null ? target.transform : null; b != null; b = b.parent)
					if (a == b) { common = a; break; }
			for (Transform t = old != null ? old.transform : null; t != null && t != common; t = t.parent)
				ExecuteEvents.Execute<IPointerExitHandler>(t.gameObject, pointer, (handler, data) => handler.OnPointerExit((PointerEventData)data));
			pointer.pointerEnter = target;
			for (Transform t = target != null ? target.transform : null; t != null && t != common; t = t.parent)
				ExecuteEvents.Execute<IPointerEnterHandler>(t.gameObject, pointer, (handler, data) => handler.OnPointerEnter((PointerEventData)data));
		}
	}
}
