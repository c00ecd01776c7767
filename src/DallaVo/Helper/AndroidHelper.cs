/*
 * Gets the app's Android external and internal files directories through Unity's Java bridge. Each
 * getter asks the current Unity activity for its directory only on the first read, then caches the
 * result as a SystemPath in a static field. The using blocks release the Java references once the
 * path string has been read.
 */
using UnityEngine;
using DallaVo.Io.Path;

namespace DallaVo.Helper {

	public static class AndroidHelper {

		private static SystemPath androidExternalPath;
		private static SystemPath androidInternalPath;

		public static SystemPath AndroidExternalPath {
			get {
				if (androidExternalPath == null) {
					using (AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
						using (AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity")) {
							// Passing null as the type to getExternalFilesDir asks Android for the
							// root of the app's external files area rather than a typed subfolder.
							androidExternalPath = new SystemPath(unityActivity.Call<AndroidJavaObject>("getExternalFilesDir", null).Call<string>("getAbsolutePath"));
						}
					}
				}
				return androidExternalPath;
			}
		}

		public static SystemPath AndroidInternalPath {
			get {
				if (androidInternalPath == null) {
					using (AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
						using (AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity")) {
							androidInternalPath = new SystemPath(unityActivity.Call<AndroidJavaObject>("getFilesDir").Call<string>("getAbsolutePath"));
						}
					}
				}
				return androidInternalPath;
			}
		}

	}

}
