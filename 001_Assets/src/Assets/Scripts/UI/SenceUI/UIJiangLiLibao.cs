/*
 * A reward page that only hands setup to the base page and does nothing when its parent closes.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class UIJiangLiLibao : UIJiangLiPageBase
    {
        public UIJiangLiLibao()
        {

        }

        public override void Init(GameObject panelParent, GameObject panel)
        {
            base.Init(panelParent, panel);
        }

		public override void OnParentClose()
		{
		}
    }
}
