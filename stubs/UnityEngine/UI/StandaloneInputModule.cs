// Stand-in for Unity's UnityEngine.EventSystems BaseInputModule and StandaloneInputModule, driven by
// Rewired actions. While navigation events are on, Submit (6) and Cancel (7) presses of players 0-3
// and the system player go to the selected object; the pointer is the mouse: enter/exit follow the
// topmost raycast hit, and a mouse player's Submit press over a click handler is a click instead.
// A Navigate_Horizontally (4) or Navigate_Vertically (5) push past half moves the selection as
// Unity's automatic navigation does.
using System.Collections.Generic;
using Rewired;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public abstract class BaseInputModule : UIBehaviour { }

	public class StandaloneInputModule : BaseInputModule
	{
		private const int SubmitAction = 6, CancelAction = 7, NavigateHorizontally = 4, NavigateVertically = 5;

		private readonly List<RaycastResult> raycastResults = new List<RaycastResult>();
		private PointerEventData pointer;
		private readonly Dictionary<Player, Vector2> lastNavigation = new Dictionary<Player, Vector2>();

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
			Vector2 move = Vector2.zero;
			foreach (Player player in ReInput.players.AllPlayers)
			{
				bool submitDown = player.GetButtonDown(SubmitAction);
				if (submitDown && clickHandler != null && player.controllers.hasMouse) click = true;
				else submit |= submitDown;
				cancel |= player.GetButtonDown(CancelAction);
				Vector2 navigation = player.GetAxis2D(NavigateHorizontally, NavigateVertically), last;
				lastNavigation.TryGetValue(player, out last);
				lastNavigation[player] = navigation;
				if (Mathf.Abs(navigation.x) > 0.5f && Mathf.Abs(last.x) <= 0.5f) move = new Vector2(Mathf.Sign(navigation.x), 0);
				else if (Mathf.Abs(navigation.y) > 0.5f && Mathf.Abs(last.y) <= 0.5f) move = new Vector2(0, Mathf.Sign(navigation.y));
			}
			if (eventSystem.sendNavigationEvents)
			{
				BaseEventData eventData = new BaseEventData(eventSystem);
				if (submit) ExecuteEvents.Execute<ISubmitHandler>(eventSystem.currentSelectedGameObject, eventData, (handler, data) => handler.OnSubmit(data));
				if (cancel) ExecuteEvents.Execute<ICancelHandler>(eventSystem.currentSelectedGameObject, eventData, (handler, data) => handler.OnCancel(data));
				if (move != Vector2.zero) Navigate(eventSystem.currentSelectedGameObject, move);
			}
			HandlePointerExitAndEnter(over);
			if (click) ExecuteEvents.Execute<IPointerClickHandler>(clickHandler, pointer, (handler, data) => handler.OnPointerClick((PointerEventData)data));
		}

		// Selects the active, interactable Selectable that lies most nearly in the direction and
		// nearest (Unity's score: the offset along the direction over the squared distance).
		private static void Navigate(GameObject selected, Vector2 direction)
		{
			if (selected == null) return;
			Selectable next = null;
			float best = 0;
			foreach (Selectable candidate in FindObjectsOfType<Selectable>())
			{
				Vector2 offset = candidate.transform.position - selected.transform.position;
				float along = Vector2.Dot(direction, offset);
				if (along <= 0 || !candidate.IsActive() || !candidate.IsInteractable() || along / offset.sqrMagnitude <= best) continue;
				next = candidate;
				best = along / offset.sqrMagnitude;
			}
			if (next != null) next.Select();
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
