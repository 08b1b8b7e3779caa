using org.ElvoMex.Core;

namespace com.ixdator.towermania_game_v0 {
	/// <summary>
	/// Values shared by all player places, kept under per-player keys.
	/// </summary>
	public static class Settings {
		public static Model Model { get; } = new Model();
	}
}
