namespace alrato
{
	/// <summary>
	/// Kinds of Value compared with Value.type: Value's type codes.
	/// </summary>
	public static class VariantType
	{
		/// <summary>
		/// Must equal Value's own codes, because checks compare them with Value.type directly.
		/// </summary>
		public const int Int		= Value.TYPE_INTEGER;
		public const int Float		= Value.TYPE_FLOAT;
		public const int Vector2	= Value.TYPE_VECTOR2;
		public const int Vector2i	= Value.TYPE_VECTOR2I;
	}
}
