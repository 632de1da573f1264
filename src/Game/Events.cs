namespace Game {
	public enum Events {
		/// <summary>
		/// Numbering starts at 1, so a default Events value of 0 matches no member.
		/// </summary>
		LevelLoaded = 1,
		LevelStarted,
		LevelWon,
		UnitProduced,
		UpgradeReady,
		SwitchPanelOpened,
		UnitSwitched,
		BothPlayersLoaded,
		EnemySpotted,
		UpgradeButtonClicked
	};
}
