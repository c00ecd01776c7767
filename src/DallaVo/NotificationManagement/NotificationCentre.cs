using System;
using System.Collections.Generic;

namespace DallaVo.NotificationManagement
{
	/// <summary>
	/// Registry of notification listeners by notification type. Manager.Trigger delivers through it; panels listen
	/// with their own object as the listener key, so StopListener can remove them again.
	/// </summary>
	public static class NotificationCentre
	{
		private sealed class Listener
		{
			public object owner;
			public Action<INotification> action;
		}

		private static readonly Dictionary<Type, List<Listener>> listenersByType = new Dictionary<Type, List<Listener>>();

		/// <summary>
		/// Calls the action for every later notification of type TNotification (a listener may add several).
		/// </summary>
		public static void Listen<TNotification>(object listener, Action<TNotification> action) where TNotification : INotification
		{
			if (!listenersByType.TryGetValue(typeof(TNotification), out var listeners))
			{
				listeners = new List<Listener>();
				listenersByType.Add(typeof(TNotification), listeners);
			}

			listeners.Add(new Listener { owner = listener, action = notification => action((TNotification)notification) });
		}

		/// <summary>
		/// Removes every action the listener registered for TNotification.
		/// </summary>
		public static void StopListener<TNotification>(object listener) where TNotification : INotification
		{
			if (listenersByType.TryGetValue(typeof(TNotification), out var listeners))
			{
				listeners.RemoveAll(entry => entry.owner == listener);
			}
		}

		/// <summary>
		/// Delivers the notification to the listeners of its runtime type, in the order they started listening.
		/// </summary>
		public static void Trigger<TNotification>(TNotification notification) where TNotification : INotification
		{
			if (notification == null || !listenersByType.TryGetValue(notification.GetType(), out var listeners))
			{
				return;
			}

			// Listeners may start or stop listening meanwhile: only those present at the start and still present get it.
			foreach (var entry in listeners.ToArray())
			{
				if (listeners.Contains(entry))
				{
					entry.action(notification);
				}
			}
		}

		/// <summary>
		/// Drops every listener.
		/// </summary>
		public static void Clear()
		{
			listenersByType.Clear();
		}
	}
}
