using System;

namespace DallaVo.Helper
{
	public static class StringExtensions
	{
		/// <summary>
		/// Copy of the string with every character that matches the predicate replaced.
		/// </summary>
		public static string Replace(this string value, Func<char, bool> predicate, char replacement)
		{
			var characters = value.ToCharArray();
			for (int i = 0; i < characters.Length; i++)
			{
				if (predicate(characters[i]))
				{
					characters[i] = replacement;
				}
			}

			return new string(characters);
		}
	}
}
