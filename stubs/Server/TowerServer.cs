// Stand-in for the game server: keeps each place's balance and running round, draws each floor
// and pays wins. Places are numbered from 1; money is in hundredths.
using System;
using System.Collections.Generic;
using System.Linq;
using ZalmeNo.Internal.Proto.CubeGames;

namespace Stubs {
	public class TowerServer {
		public ulong[] Balances = { 10000, 10000 };
		/// <summary>The odds of floors 0 to 9.</summary>
		public ulong[] Kfs = { 120, 150, 190, 250, 330, 450, 620, 860, 1200, 2000 };
		public ulong[] Bets = { 100, 200, 500, 1000, 2000, 5000 };
		public double LoseChance = 0.2;
		readonly Random random;
		readonly Dictionary<int, PTowerState> rounds = new();
		ulong lastId;

		public TowerServer(int seed) {
			random = new Random(seed);
		}

		public PClientResponse Handle(PTowerGameRequest request, uint placeId) {
			int place = (int)placeId;
			if (place < 1 || place > Balances.Length) {
				throw new InvalidOperationException($"Unknown place {placeId}");
			}
			var tower = new PTowerGameResponse();
			if (request.Info) {
				tower.Info = new PTowerInfo { Kfs = Kfs.ToList(), Bets = Bets.ToList() };
				tower.State = rounds.GetValueOrDefault(place);
			} else if (request.Pull != null) {
				tower.State = Pull(place, request.Pull.Bet.Bet);
			} else if (request.Take != null) {
				tower.Take = Take(place, request.Take.Bet);
			} else {
				throw new InvalidOperationException("Empty request");
			}
			return new PClientResponse {
				Tower = tower,
				Balances = Balances.Select((b, i) => new PBalance { PlaceId = (uint)i + 1, Balance = b }).ToList(),
			};
		}

		PTowerState Pull(int place, ulong bet) {
			uint floor = 0;
			if (rounds.TryGetValue(place, out PTowerState round)) {
				floor = round.StepCount + 1;
			} else {
				if (!Bets.Contains(bet) || bet > Balances[place - 1]) {
					throw new InvalidOperationException($"Bet {bet} refused");
				}
				Balances[place - 1] -= bet;
				round = new PTowerState { Id = ++lastId, Bet = new PTowerBet { Id = ++lastId, PlaceId = (uint)place, Bet = bet } };
				round.Bet.StateId = round.Id;
			}
			round.StepCount = floor;
			rounds[place] = round;
			if (random.NextDouble() < LoseChance) {
				round.State = PTowerStateStatus.Lose;
				rounds.Remove(place);
			} else if (floor == Kfs.Length - 1) {
				round.State = PTowerStateStatus.Win;
				Pay(place, round);
			} else {
				round.State = PTowerStateStatus.InPlay;
			}
			return round;
		}

		PTowerTake Take(int place, PTowerBet bet) {
			if (!rounds.TryGetValue(place, out PTowerState round) || bet.StateId != round.Id || bet.Id != round.Bet.Id) {
				throw new InvalidOperationException("No such round to take");
			}
			Pay(place, round);
			return new PTowerTake { Bet = round.Bet };
		}

		void Pay(int place, PTowerState round) {
			round.Bet.Win = round.Bet.Bet * Kfs[round.StepCount] / 100;
			Balances[place - 1] += round.Bet.Win;
			rounds.Remove(place);
		}
	}
}
