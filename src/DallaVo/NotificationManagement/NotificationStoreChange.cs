namespace DallaVo.NotificationManagement
{
	/// <summary>
	/// The store's state (purchases, currency) has changed.
	/// </summary>
	public class NotificationStoreChange : INotification
	{
	}
}
