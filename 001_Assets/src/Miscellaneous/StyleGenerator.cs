/*
 * Builds a styled GameObject on the inherited avatar machinery. It first creates the skeleton from
 * a resource, then applies each requested gear through DoChangeGear, and finally returns Root.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class StyleGenerator : AvatarMgr
    {
        ///生成一个装备了style组件的游戏对象
        ///参数是装备和骨架的资源ID
        ///aStyleComponentID是装配通过AVATTYPEID_TO_ATTCHKEY转换过的
        public GameObject GenerateStyleGameObject(string sResourceFile, List<uint> aStyleComponentID)
        {
            m_skeleton = CreateSkeletonPart(sResourceFile);
            //调用装备
            for (int i = 0; i < aStyleComponentID.Count; i++)
            {
                DoChangeGear(aStyleComponentID[i], -1);
            }
            return Root;
        }

        /// <summary>
        /// Same build, but each gear passes its own int as the second argument instead of the fixed
        /// -1; gears are applied in dictionary enumeration order.
        /// </summary>
        public GameObject GenerateStyleGameObject(string sResourceFile, Dictionary<uint, int> aStyleComponent)
        {
            m_skeleton = CreateSkeletonPart(sResourceFile);
            foreach (KeyValuePair<uint, int> kStyleComponent in aStyleComponent)
            {
                DoChangeGear(kStyleComponent.Key, kStyleComponent.Value);
            }
            return Root;
        }
    }
}
