// Stand-in for org.ElvoMex.Tools.Anims: a flash animation; nothing is drawn, plays are counted.
using UnityEngine;

namespace org.ElvoMex.Tools.Anims.AnimCore {
	public class AxAnim : MonoBehaviour {
		public int Plays { get; private set; }
		public void Play() => Plays++;
	}
}
