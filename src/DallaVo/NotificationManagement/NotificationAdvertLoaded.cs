using DallaVo.Utilities.Adverts;

namespace DallaVo.NotificationManagement
{
	/// <summary>
	/// An advert of the given type has loaded.
	/// </summary>
	public class NotificationAdvertLoaded : INotification
	{
		public NotificationAdvertLoaded(AdType advertType)
		{
			AdvertType = advertType;
		}

		public AdType AdvertType { get; }
	}
}
