// Stand-in for the online sign-in service behind the game's Authentication (accounts and log-ins).
// In-process: it keeps the accounts registered while the program runs (none built in) and answers
// each request ResponseDelay seconds of engine time later. It refuses connections while
// RefuseConnections is set (environment variable SUMO_SIGNIN_REFUSE=1); a refused connection is
// never answered.
using System;
using System.Collections.Generic;
using MovementEffects;

namespace SignIn
{
	public static class SignInService
	{
		public const float ResponseDelay = 0.5f;

		public static bool RefuseConnections = Environment.GetEnvironmentVariable("SUMO_SIGNIN_REFUSE") == "1";

		// Passwords by user name; the user name is also the account's user ID.
		private static readonly Dictionary<string, string> passwordsByUserName = new Dictionary<string, string>();
		private static readonly HashSet<string> emails = new HashSet<string>();
		// Bumped on disconnection, so requests made before it are never answered.
		private static int connection;

		public static bool IsConnected { get; private set; }

		public static void Connect()
		{
			if(!RefuseConnections) Answer(() => IsConnected = true);
		}

		public static void Disconnect()
		{
			IsConnected = false;
			connection++;
		}

		// Answers the user ID, or null unless connected with an account of that name and password.
		public static void LogIn(string userName, string password, Action<string> answer)
		{
			Answer(() =>
			{
				string accountPassword;
				answer(IsConnected && passwordsByUserName.TryGetValue(userName, out accountPassword) && accountPassword == password ? userName : null);
			});
		}

		// Answers the new account's user ID, or null unless connected with a user name and e-mail not taken yet.
		public static void Register(string email, string userName, string password, Action<string> answer)
		{
			Answer(() =>
			{
				bool registered = IsConnected && !passwordsByUserName.ContainsKey(userName) && emails.Add(email);
				if(registered) passwordsByUserName.Add(userName, password);
				answer(registered ? userName : null);
			});
		}

		private static void Answer(Action answer) { Timing.RunCoroutine(AnswerLater(answer, connection)); }

		private static IEnumerator<float> AnswerLater(Action answer, int requestConnection)
		{
			yield return Timing.WaitForSeconds(ResponseDelay);
			if(requestConnection == connection) answer();
		}
	}
}
