// Stand-in for Rewired.Player: one input player's action values and assigned controllers. The host
// sets action values per player (the script stands for whatever device the player has); they take
// effect at the next ReInput.BeginFrameInternal, which also gives the button down/up edges. A player
// with no controller assigned gets no input; the system player takes every device's.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	public class Player
	{
		public readonly int id;
		public readonly ControllerHelper controllers = new ControllerHelper();

		private Dictionary<int, float> pending = new Dictionary<int, float>(), current = new Dictionary<int, float>(), previous = new Dictionary<int, float>();

		internal Player(int id) { this.id = id; }

		public void HostSetButton(string actionName, bool held) { pending[ReInput.mapping.Id(actionName)] = held ? 1 : 0; }
		public void HostSetAxis(string actionName, float value) { pending[ReInput.mapping.Id(actionName)] = value; }

		// Presses and releases since the last fixed step, so a FixedUpdate reader sees each edge once
		// even when a frame runs no fixed step.
		private HashSet<int> downSinceFixed = new HashSet<int>(), upSinceFixed = new HashSet<int>(), fixedDown = new HashSet<int>(), fixedUp = new HashSet<int>();

		internal void BeginFrame()
		{
			previous = current;
			current = id == ReInput.SystemPlayerId || controllers.hasAny ? new Dictionary<int, float>(pending) : new Dictionary<int, float>();
			foreach(int action in current.Keys.Union(previous.Keys))
			{
				bool held = Value(current, action) != 0, wasHeld = Value(previous, action) != 0;
				if(held && !wasHeld) downSinceFixed.Add(action);
				if(!held && wasHeld) upSinceFixed.Add(action);
			}
		}

		internal void BeginFixedStep()
		{
			fixedDown = downSinceFixed;
			fixedUp = upSinceFixed;
			downSinceFixed = new HashSet<int>();
			upSinceFixed = new HashSet<int>();
		}

		private static float Value(Dictionary<int, float> values, int actionId) { float v; return values.TryGetValue(actionId, out v) ? v : 0; }

		public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId) { return new Vector2(Value(current, xAxisActionId), Value(current, yAxisActionId)); }
		public bool GetButton(int actionId) { return Value(current, actionId) != 0; }
		public bool GetButtonDown(int actionId) { return Time.inFixedStep ? fixedDown.Contains(actionId) : GetButton(actionId) && Value(previous, actionId) == 0; }
		public bool GetButtonUp(int actionId) { return Time.inFixedStep ? fixedUp.Contains(actionId) : !GetButton(actionId) && Value(previous, actionId) != 0; }
		public bool GetButtonUp(string actionName) { return GetButtonUp(ReInput.mapping.Id(actionName)); }

		// Stand-in for Rewired.Player.ControllerHelper: the controllers assigned to this player.
		public class ControllerHelper
		{
			private readonly List<Controller> assigned = new List<Controller>();

			internal bool hasAny { get { return assigned.Count > 0; } }
			public bool hasMouse { get { return Mouse != null; } }
			public Mouse Mouse { get { return assigned.OfType<Mouse>().FirstOrDefault(); } }
			public int joystickCount { get { return assigned.Count(c => c.type == ControllerType.Joystick); } }

			public void AddController(Controller controller, bool removeFromOtherPlayers)
			{
				if(controller == null || assigned.Contains(controller)) return;
				if(removeFromOtherPlayers) foreach(Player p in ReInput.players.AllPlayers) p.controllers.RemoveController(controller);
				assigned.Add(controller);
			}

			public bool RemoveController(Controller controller) { return assigned.Remove(controller); }
			public void ClearAllControllers() { assigned.Clear(); }
		}
	}
}
