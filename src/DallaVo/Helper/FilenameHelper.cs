using DallaVo.Io.Path;
using System;
using UnityEngine;

namespace DallaVo.Helper {

	public static class FilenameHelper {

		public static string GetFileUrl(SystemPath path) {
			string[] elements = path.Split();
			string fileUrl = "file://";
			foreach (string element in elements) {
				if (!String.IsNullOrEmpty(element)) {
					// EscapeURL writes spaces as '+', so they are replaced with %20; for example,
					// 'my file' becomes '/my%20file'.
					fileUrl += "/" + WWW.EscapeURL(element).Replace("+", "%20");
				}
			}
			return fileUrl;
		}

	}

}
