/*
 * Waits for the player between drops. Entry shows the start or mid-round tooltip, and input then
 * picks a bet, sends a pull or goes to TakeAwait to cash out. A pull response stores the status,
 * floor, full state and balance, then moves to Drop.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using SolreTec.Common.Device;
using ZalmeNo.Internal.Proto.CubeGames;
using SolreTec.MiniAppsCommon.Client;
using UniRx;
using static SolreTec.Common.Device.ECustomInputCode;
using static SolreTec.Common.Device.EButtonMode;
using com.ixdator.towermania_game_v0;
using System;

namespace SolreTec.Tower.States {
    public class BetAwaitState : FSMScopeState {
        private bool reqSent;
        public BetAwaitState(int playerIndex, IBinderScope scope) : base(playerIndex, scope) {
            AddEnter(Enter);
            Bind<ECustomInputCode, EButtonMode>("OnPlayerInputEvent", InputReceived);
            Bind("ExitToLobbyEvent", ExitToLobby);
        }

        public override string StateName => "BetAwait";

        public void Enter() {
            Model.EventManager.Invoke("AwaitingBet");
            // Cleared on each entry. It stays true after a pull is sent, so further presses do
            // nothing until the state is entered again.
            reqSent = false;
            // A CurrentFloor of -1 means no round is running.
            if (Model.GetInt("CurrentFloor", 0) == -1) {
                Model.EventManager.Invoke("UI_ShowStartTooltip");
            } else {
                Model.EventManager.Invoke("MidGameInputTooltip");
            }
        }

        void InputReceived(ECustomInputCode input, EButtonMode mode) {
            if (input == DoubleButton) {
                // Leaving is refused mid-round. Otherwise holding both buttons starts the exit and
                // releasing stops it. This input is consumed here in every case.
                if (Model.GetInt("CurrentFloor", 0) > -1) {
                    Model.EventManager.Invoke("UI_CantLeaveToLobby");
                }
                else if (mode == Down) {
                    Model.EventManager.Invoke("StartHoldExit");
                } 
                else if (mode == Up) {
                    Model.EventManager.Invoke("StopHoldExit");
                }
                return;
            }
            if (input == Button && mode == Up && !reqSent) {
                // Balance is checked only for the opening pull, so a bet of 500 against a balance
                // of 300 is rejected.
                if (Model.GetInt("CurrentFloor", 0) == -1 && 
                    Model.Get<ulong>("BetValue", 0) > Model.Get<ulong>("BalanceValue", 0) )
                {
                    Model.EventManager.Invoke("UI_InsufficientBalance");
                    return;
                }
                MiniAppsGameClient.Instance.Request(new PTowerGameRequest() {
                    Pull = new PTowerPull() {
                        Bet = new PTowerBet() {
                            Bet = Model.Get<ulong>("BetValue", 0),
                            PlaceId = (uint) PlayerIndex
                        }
                    }
                }, playerId: (uint) PlayerIndex)
                .ObserveOnMainThread()
                .Subscribe(response => {
                    PTowerGameResponse tower = response.Tower;
                    Model.Set("TGameStatus", tower.State.State);
                    Settings.Model.Set($"P{PlayerIndex}State", tower.State);
                    // A finished round only advances the floor by one, while an ongoing one takes
                    // the server's StepCount.
                    if (tower.State.State == PTowerStateStatus.Lose || tower.State.State == PTowerStateStatus.Win) {
                        Model.Inc("CurrentFloor", 1);
                    } else {
                        if (tower.State != null) {
                            Model.Set("CurrentFloor", (int) tower.State.StepCount);
                        } else {
                            Model.Set("CurrentFloor", 0);
                        }
                    }
                    bool doAnimation = true;
                    // A win skips the balance animation.
                    if (tower.State.State == PTowerStateStatus.Win) {
                        Model.Set("WinAmount", tower.State.Bet.Win);
                        doAnimation = false;
                    }
                    // Balances is indexed from zero, while player indices start at 1.
                    var balanceUpdate = response.Balances[PlayerIndex-1];
                    ServerToClient.Upd_Balance(balanceUpdate, doAnimation);
                    Parent.Change("Drop");
                }, OnServerRequestError);
                // Set right after sending, before any response, so one press sends one request.
                reqSent = true;
            } else if (input == SecondButton && mode == Up) {
                // Before a round this steps to the next bet. During a round it cashes out through
                // TakeAwait, unless a pull is still pending.
                if (Model.GetInt("CurrentFloor", 0) == -1) {
                    Model.Inc("BetArrayIndex", 1);
                    ServerToClient.CheckAndSetValidBet(PlayerIndex);
                } else if (!reqSent) {
                    Parent.Change("TakeAwait");
                }
            }
            // Runs after the branches above for any input except the double button, so scrolling
            // up before a round jumps to the largest bet.
            if (Model.GetInt("CurrentFloor", 0) == -1 && input == ScrollMoveUp) {
                Model.Set("BetArrayIndex", Model.Get("MaxBetIndex"));
                ServerToClient.CheckAndSetValidBet(PlayerIndex);
            }
        }

        private void ExitToLobby() {
            Parent.Change("ToLobby");
        }
    }
}
