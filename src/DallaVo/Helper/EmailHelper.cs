using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace DallaVo.Helper {

	public static class EmailHelper {

		private static readonly Regex AddressPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

		/// <summary>
		/// Hands the mail to the device's mail app as a mailto: link.
		/// </summary>
		public static void SendEmail(string recipient, string subject, string body) {
			Application.OpenURL("mailto:" + recipient + "?subject=" + Uri.EscapeDataString(subject ?? "") + "&body=" + Uri.EscapeDataString(body ?? ""));
		}

		/// <summary>
		/// Trims the address, then checks that it looks like name@domain.tld.
		/// </summary>
		public static bool ValidateAddress(ref string address) {
			address = address?.Trim();
			return address != null && AddressPattern.IsMatch(address);
		}

	}

}
