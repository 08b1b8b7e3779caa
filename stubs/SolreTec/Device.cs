// Stand-in for the cabinet's input codes (SolreTec.Common.Device). The cabinet raises
// "OnPlayerInputEvent" (code, mode) on the player's model; here the example does.
namespace SolreTec.Common.Device {
	public enum ECustomInputCode { Button, SecondButton, DoubleButton, ScrollMoveUp }

	public enum EButtonMode { Down, Up }
}
