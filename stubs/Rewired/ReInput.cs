// Stand-in for Rewired.ReInput, the Rewired input manager: players 0-3 and the system player,
// actions by id and name, controllers with connect/disconnect events. The host registers the
// actions, sets action values per player and plugs pads in and out.
using System;
using System.Collections.Generic;

namespace Rewired
{
	public static class ReInput
	{
		internal const int SystemPlayerId = 9999999;

		public static readonly MappingHelper mapping = new MappingHelper();
		public static PlayerHelper players { get; private set; } = new PlayerHelper();
		public static ControllerHelper controllers { get; private set; } = new ControllerHelper();

		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

		public static void HostConnectJoystick(int id)
		{
			if(controllers.GetJoystick(id) != null) return;
			Joystick joystick = new Joystick(id);
			controllers.joysticks.Add(joystick);
			if(ControllerConnectedEvent != null) ControllerConnectedEvent(new ControllerStatusChangedEventArgs(joystick));
		}

		public static void HostDisconnectJoystick(int id)
		{
			Joystick joystick = controllers.GetJoystick(id);
			if(joystick == null) return;
			controllers.joysticks.Remove(joystick);
			foreach(Player player in players.AllPlayers) player.controllers.RemoveController(joystick);
			if(ControllerDisconnectedEvent != null) ControllerDisconnectedEvent(new ControllerStatusChangedEventArgs(joystick));
		}

		public static void BeginFrameInternal() { foreach(Player player in players.AllPlayers) player.BeginFrame(); }
		public static void BeginFixedStepInternal() { foreach(Player player in players.AllPlayers) player.BeginFixedStep(); }

		// Actions are configuration (Rewired's input manager data), so they survive a reset.
		public static void ResetInternal()
		{
			players = new PlayerHelper();
			controllers = new ControllerHelper();
			ControllerConnectedEvent = null;
			ControllerDisconnectedEvent = null;
		}

		public class MappingHelper
		{
			private readonly Dictionary<string, int> ids = new Dictionary<string, int>();

			public void AddAction(int id, string name) { ids[name] = id; }

			internal int Id(string actionName)
			{
				int id;
				if(!ids.TryGetValue(actionName, out id)) throw new ArgumentException("Rewired: the action \"" + actionName + "\" does not exist.");
				return id;
			}
		}

		public class PlayerHelper
		{
			private readonly List<Player> all = new List<Player> { new Player(SystemPlayerId) };

			/// <summary>
			/// Players 0 to 3 are a fixed set in this stub, where Rewired creates the players
			/// listed in its input manager configuration.
			/// </summary>
			internal PlayerHelper() { for(int i = 0; i < 4; i++) all.Add(new Player(i)); }

			public IList<Player> AllPlayers { get { return all.AsReadOnly(); } }
			public Player SystemPlayer { get { return all[0]; } }

			public Player GetPlayer(int playerId) { return all.Find(p => p.id == playerId); }
			public Player GetSystemPlayer() { return all[0]; }
		}

		public class ControllerHelper
		{
			internal readonly List<Joystick> joysticks = new List<Joystick>();

			public Keyboard Keyboard { get; } = new Keyboard();
			public Mouse Mouse { get; } = new Mouse();
			public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }
			public int joystickCount { get { return joysticks.Count; } }

			public Joystick GetJoystick(int joystickId) { return joysticks.Find(j => j.id == joystickId); }
		}
	}
}
