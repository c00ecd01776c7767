namespace DallaVo.Helper
{
	public static class ObjectExtensions
	{
		/// <summary>
		/// True for a boxed integer or real number (false for null).
		/// </summary>
		public static bool IsNumber(this object value)
		{
			return value.IsIntegerNumber() || value.IsRealNumber();
		}

		public static bool IsIntegerNumber(this object value)
		{
			return value is sbyte || value is byte || value is short || value is ushort
				|| value is int || value is uint || value is long || value is ulong;
		}

		public static bool IsRealNumber(this object value)
		{
			return value is float || value is double || value is decimal;
		}
	}
}
