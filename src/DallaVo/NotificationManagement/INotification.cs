namespace DallaVo.NotificationManagement
{
	/// <summary>
	/// A message sent through NotificationCentre to the listeners of its type.
	/// </summary>
	public interface INotification
	{
	}
}
