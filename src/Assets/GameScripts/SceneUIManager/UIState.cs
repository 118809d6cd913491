namespace alrato
{
	/// <summary>
	/// What the scene UI shows: the game alone, a popup over it, a full-screen menu (the game paused) or a side panel.
	/// </summary>
	public enum UIState
	{
		InGame = 0,
		PopupWindow,
		FullScreenMenu,
		SidePanel
	}
}
