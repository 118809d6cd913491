namespace alrato
{
	/// <summary>
	/// Kinds of user interface objects, as CoreObject.objectType values.
	/// </summary>
	public enum CoreObjectType
	{
		window = 1
	}
}
