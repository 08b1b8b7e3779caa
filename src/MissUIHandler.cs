/*
 * Shows a miss marker on the side a block fell from, driven by the OutL_UI and OutR_UI events that
 * a falling HouseBlock raises.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using SolreTec.CommonStates;
using static SolreTec.Common.Device.ECustomInputCode;
using static SolreTec.Common.Device.EButtonMode;
using UnityEngine;

namespace SolreTec.Tower {
    public class MissUIHandler : Binder {
        public Animator Anima;
        public RectTransform LeftObj;
        public RectTransform RightObj;

        protected override void BindOnStart()
        {
            AutoBind("OutL_UI", OnOutL);
            AutoBind("OutR_UI", OnOutR);
        }

        public void OnOutL() {
            Anima.SetTrigger("L");
            // Keeps the marker's x and z and lifts it half a unit above the tower's current
            // TotalHeight.
            LeftObj.transform.position = new Vector3(LeftObj.transform.position.x, Model.Get<GameLogic>("GameLogicInstance").TotalHeight + 0.5f, LeftObj.transform.position.z);
        }
        public void OnOutR() {
            Anima.SetTrigger("R");
            RightObj.transform.position = new Vector3(RightObj.transform.position.x, Model.Get<GameLogic>("GameLogicInstance").TotalHeight + 0.5f, RightObj.transform.position.z);
        }
    }
}
