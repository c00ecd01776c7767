/*
 * Reports device form factors as constants; both properties always return false.
 */
namespace DallaVo.Helper {

	public static class DeviceHelper {

		public static bool IsTablet => false;
		public static bool IsIPhoneX => false;

	}

}
