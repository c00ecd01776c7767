/*
 * Stores fonts in a serialized array ordered by ascending size and picks one for a requested size,
 * rounding up to the next larger font and clamping to the smallest or largest.
 */
using System;
using System.Collections.Generic;

using DallaVo.Legacy.Linq;

using UnityEngine;

namespace DallaVo.Ui
{
	[Serializable]
	public class FontGroup
		: UnityScriptableObject
	{
		[SerializeField]
		Font[] fontsBySize;

		/// <summary>
		/// Gives a negative result when the requested size is below the font's size, so the search
		/// needs the array sorted by ascending size.
		/// </summary>
		static int FontSizeComparer(int fontSize, Font font)
		{
			return fontSize - font.fontSize;
		}

		public Font smallestFont
		{
			get
			{
				return fontsBySize[0];
			}
		}

		public Font largestFont
		{
			get
			{
				return fontsBySize[fontsBySize.Length - 1];
			}
		}

		public IEnumerable<Font> fonts
		{
			get
			{
				return fontsBySize;
			}
		}

		public Font GetBestFontForSize(int fontSize)
		{
			// Needs at least one font, since both ends of the array are read.
			int smallestFontSize = smallestFont.fontSize;
			if (fontSize <= smallestFontSize)
			{
				return smallestFont;
			}
			
			int index = fontsBySize.BinarySearch(fontSize, FontSizeComparer);
			if (index < 0)
			{
				int numFonts = fontsBySize.Length;
				// The complement of a negative result is the index of the first larger font: with
				// sizes 10, 14, 20, a request of 12 gives index 1, so 14, and 25 gives 3, so the
				// largest.
				index = ~index;
				if (index >= numFonts)
				{
					return largestFont;
				}
				else
				{
					return fontsBySize[index];
				}
			}
			else
			{
				return fontsBySize[index];
			}
		}
	}
}
