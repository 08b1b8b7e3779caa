// Starts one player place of the cabinet and turns typed lines into its buttons and frames.
using System;
using System.Globalization;
using SolreTec.Common.Device;
using SolreTec.CommonStates;
using SolreTec.MiniAppsCommon.Client;
using Stubs;

// Both arguments are optional, and a non-numeric one makes int.Parse throw before the scene
// exists.
int seed = args.Length > 0 ? int.Parse(args[0]) : 0;
int place = args.Length > 1 ? int.Parse(args[1]) : 1;
UnityEngine.Random.InitState(seed);
// This is set before the scene is built, so requests from the new place reach this seeded server.
MiniAppsGameClient.Instance.Server = new TowerServer(seed);
BinderScopeExt scope = TowerScene.Build(place);
Console.WriteLine("press: drop | second: next bet or cash out | max: highest bet | hold, release: the exit buttons | wait S | restart");

string line;
while ((line = Console.ReadLine()) != null) {
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	// Each known command then runs for this long. Run turns it into at least one 1/30 s frame.
	float seconds = TowerScene.Frame;
	switch (words.Length > 0 ? words[0] : "") {
		case "press":
			TowerScene.Click(scope, ECustomInputCode.Button);
			break;
		case "second":
			TowerScene.Click(scope, ECustomInputCode.SecondButton);
			break;
		case "max":
			TowerScene.Click(scope, ECustomInputCode.ScrollMoveUp);
			break;
		case "hold":
			TowerScene.Input(scope, ECustomInputCode.DoubleButton, EButtonMode.Down);
			break;
		case "release":
			TowerScene.Input(scope, ECustomInputCode.DoubleButton, EButtonMode.Up);
			break;
		// A wait with a missing or unreadable number falls through to default.
		case "wait" when words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s):
			seconds = s;
			break;
		case "restart":
			// The cabinet starts the game again; the server keeps its rounds.
			UnityEngine.Object.Destroy(scope.gameObject);
			// Awake of the new scope replaces the old scope's entry for this place in
			// BinderScopeExt's table.
			scope = TowerScene.Build(place);
			break;
		default:
			Console.WriteLine("unknown command");
			// This skips both the frames and the screen line, so no time passes.
			continue;
	}
	TowerScene.Run(seconds);
	Console.WriteLine(TowerScene.Screen(scope));
}
