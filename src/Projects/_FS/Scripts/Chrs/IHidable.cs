namespace alrato
{
	/// <summary>
	/// Something that can hide from sight (the player inside a hiding place or a vehicle).
	/// </summary>
	public interface IHidable
	{
		bool isHidden { get; }

		// 0 seen, 1 fully hidden
		float hiddenLevel { get; }
	}
}
