// Stand-in for the maker's game client (SolreTec.MiniAppsCommon.Client): requests go to the
// in-process server stand-in, and a refused request arrives as OnError.
using System;
using Stubs;
using UniRx;
using ZalmeNo.Internal.Proto.CubeGames;

namespace SolreTec.MiniAppsCommon.Client {
	public class MiniAppsGameClient {
		public static MiniAppsGameClient Instance { get; } = new();
		public TowerServer Server = new(0);

		public IObservable<PClientResponse> Request(PTowerGameRequest request, uint playerId) {
			try {
				return Observable.Return(Server.Handle(request, playerId));
			} catch (InvalidOperationException refused) {
				return Observable.Throw<PClientResponse>(refused);
			}
		}
	}
}
