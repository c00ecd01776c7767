/*
 * Notification carrying the id of a timeline that has ended.
 */
using UnityEngine;

namespace DallaVo.NotificationManagement
{
	public class NotificationTimelineEnd : INotification
	{
		public string timelineId;

		public NotificationTimelineEnd(string id)
		{
			timelineId = id;
		}
	}
}
