// Stand-in for Rewired's controllers (Rewired.Controller, Keyboard, Mouse, Joystick) and the
// controller connection event data. The keyboard and mouse always exist; joysticks are the host's pads.
using System;
using UnityEngine;

namespace Rewired
{
	public enum ControllerType { Keyboard, Mouse, Joystick }

	public class Controller
	{
		public readonly int id;
		public readonly string name;
		public readonly ControllerType type;

		internal Controller(int id, string name, ControllerType type) { this.id = id; this.name = name; this.type = type; }
	}

	public class Keyboard : Controller { internal Keyboard() : base(0, "Keyboard", ControllerType.Keyboard) { } }

	public class Mouse : Controller
	{
		internal Mouse() : base(0, "Mouse", ControllerType.Mouse) { }
		public Vector2 screenPosition { get { return Input.mousePosition; } }
	}

	public class Joystick : Controller { internal Joystick(int id) : base(id, "Gamepad " + id, ControllerType.Joystick) { } }

	public class ControllerStatusChangedEventArgs : EventArgs
	{
		public readonly int controllerId;
		public readonly ControllerType controllerType;
		public readonly string name;

		internal ControllerStatusChangedEventArgs(Controller c) { controllerId = c.id; controllerType = c.type; name = c.name; }
	}
}

namespace Rewired.Dev
{
	// Stand-in for Rewired.Dev.ActionIdFieldInfoAttribute: tags an action id constant for Rewired's tools.
	[AttributeUsage(AttributeTargets.Field)]
	public class ActionIdFieldInfoAttribute : Attribute
	{
		public string categoryName;
		public string friendlyName;
	}
}
