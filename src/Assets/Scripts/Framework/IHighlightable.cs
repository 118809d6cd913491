namespace alrato
{
	/// <summary>
	/// Something that shows a highlight (outline) when aimed at.
	/// </summary>
	public interface IHighlightable
	{
		void Highlight();
	}
}
