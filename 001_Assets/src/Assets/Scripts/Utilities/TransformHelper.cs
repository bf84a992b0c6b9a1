/*
 * Static helpers over Unity Transforms: name lookup by depth-first search with a Transform.Find
 * fallback, recursive layer assignment, a local transform reset, and recursive component
 * collection. The recursive methods visit a node before its children, in child index order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 节点树查找与设置工具
    /// </summary>
    public static class TransformHelper
    {
        /// <summary>
        /// 在整个子树中按名字查找节点（深度优先，不含自身）
        /// </summary>
        public static Transform GetNode(Transform kParent, string sName)
        {
            // 整个子树中都没有时按名字取直接子节点(未载入的美术资源以空白占位, 其子节点此时才生成)
            return FindInTree(kParent, sName) ?? kParent.Find(sName);
        }

        /// <summary>
        /// A pre-order search compares each child before its own subtree. If two nodes share a
        /// name, the one reached first in index order wins, even if it is deeper. Returns plain
        /// null when nothing matches.
        /// </summary>
        private static Transform FindInTree(Transform kParent, string sName)
        {
            for (int i = 0; i < kParent.childCount; i++)
            {
                Transform kChild = kParent.GetChild(i);
                if (kChild.name == sName)
                {
                    return kChild;
                }
                Transform kFound = FindInTree(kChild, sName);
                if (kFound != null)
                {
                    return kFound;
                }
            }
            return null;
        }

        /// <summary>
        /// 按路径查找子节点，找不到时在整个子树中按名字查找
        /// </summary>
        public static Transform GetChild(Transform kParent, string sName)
        {
            // Find handles direct children and slash-separated paths first. On a miss, GetNode
            // searches the subtree and then calls Find once more.
            Transform kChild = kParent.Find(sName);
            if (kChild != null)
            {
                return kChild;
            }
            return GetNode(kParent, sName);
        }

        /// <summary>
        /// 把节点及其所有子节点设置到同一层
        /// </summary>
        public static void ChangeLayersRecursively(Transform kTransform, int nLayer)
        {
            // The node itself is set before recursing, so every node from kTransform down ends up
            // on nLayer.
            kTransform.gameObject.layer = nLayer;
            for (int i = 0; i < kTransform.childCount; i++)
            {
                ChangeLayersRecursively(kTransform.GetChild(i), nLayer);
            }
        }

        /// <summary>
        /// 复位局部变换
        /// </summary>
        public static void ResetTransform(Transform kTransform)
        {
            // Resets only the local values, so the node takes its parent's position, rotation and
            // scale.
            kTransform.localPosition = Vector3.zero;
            kTransform.localRotation = Quaternion.identity;
            kTransform.localScale = Vector3.one;
        }

        /// <summary>
        /// 收集节点及其子树上的所有 T 组件
        /// </summary>
        public static void GetComponentsInChildren<T>(Transform kTransform, ref List<T> kList) where T : Component
        {
            // Only the first T on each node is taken, because GetComponent returns a single
            // component. Results are appended to kList, which is not cleared and must not be null.
            // Walking the transforms directly also reaches inactive children.
            T kComponent = kTransform.GetComponent<T>();
            if (kComponent != null)
            {
                kList.Add(kComponent);
            }
            for (int i = 0; i < kTransform.childCount; i++)
            {
                GetComponentsInChildren<T>(kTransform.GetChild(i), ref kList);
            }
        }
    }
}
