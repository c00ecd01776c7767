namespace DallaVo.NotificationManagement
{
	/// <summary>
	/// A single touch went down and lifted.
	/// </summary>
	public class NotificationSingleTouchAndLift : INotification
	{
	}
}
