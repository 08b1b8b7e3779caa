// Stand-in for the game server's protocol messages (ZalmeNo.Internal.Proto.CubeGames): plain
// classes with the members the scripts read. Money is in hundredths.
using System.Collections.Generic;

namespace ZalmeNo.Internal.Proto.CubeGames {
	public class PTowerGameRequest {
		public bool Info;
		public PTowerPull Pull;
		public PTowerTake Take;
	}

	public class PTowerPull {
		public PTowerBet Bet;
	}

	public class PTowerTake {
		public PTowerBet Bet;
	}

	public class PTowerBet {
		public ulong Id;
		public ulong StateId;
		public uint PlaceId;
		public ulong Bet;
		public ulong Win;
	}

	public enum PTowerStateStatus { Unspecified, InPlay, Lose, Win }

	public class PTowerState {
		public ulong Id;
		public PTowerStateStatus State;
		/// <summary>The index of the last floor played.</summary>
		public uint StepCount;
		public PTowerBet Bet;
	}

	public class PTowerInfo {
		public List<ulong> Kfs;
		public List<ulong> Bets;
	}

	public class PTowerGameResponse {
		public PTowerInfo Info;
		public PTowerState State;
		public PTowerTake Take;
	}

	public class PBalance {
		public uint PlaceId;
		public ulong Balance;
	}

	public class PClientResponse {
		public PTowerGameResponse Tower;
		/// <summary>Every place, in order.</summary>
		public List<PBalance> Balances;
	}
}
