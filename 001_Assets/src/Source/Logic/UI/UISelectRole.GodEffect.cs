/*
 * Shows the god-rank outline glow on a role model. When the rank info asks for it, every OutGolw
 * under the model, inactive ones included, gets the rank colour and is switched on. Otherwise
 * nothing is changed, and an already visible glow stays as it is.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public partial class UISelectRole
    {
        /// <summary>
        /// 元神进阶特效：角色模型上的外发光按进阶等级的颜色显示
        /// </summary>
        private void SetGodForEffect(GameObject roleGameObject, GodRankInfo info)
        {
            if (!info.mIsShowOut)
            {
                return;
            }
            OutGolw[] arrayOutEffect = roleGameObject.GetComponentsInChildren<OutGolw>(true);
            foreach (OutGolw effect in arrayOutEffect)
            {
                effect.SetGodForEffect(info.mOutColor);
                effect.gameObject.SetActive(true);
            }
        }
    }
}
