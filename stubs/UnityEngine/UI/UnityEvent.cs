// Stand-in for Unity's UnityEngine.Events: UnityEvent<T0> with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>
	/// Listeners can only be added here; Unity's UnityEvent&lt;T0&gt; can also remove them.
	/// </summary>
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEvent<T0>
	{
		[NonSerialized] private List<UnityAction<T0>> calls;

		public void AddListener(UnityAction<T0> call) { (calls ??= new List<UnityAction<T0>>()).Add(call); }

		public void Invoke(T0 arg0)
		{
			if (calls != null) foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
		}
	}
}
