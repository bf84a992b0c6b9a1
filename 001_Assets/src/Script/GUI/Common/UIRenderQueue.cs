/*
 * Sets every material on this object's renderer to renderQueue at Start, and again whenever the
 * field changes, which Update checks each frame.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 挂在界面里的特效/模型上：把自身渲染器材质的渲染队列设为renderQueue，使其画在界面面板之上
    /// </summary>
    public class UIRenderQueue : MonoBehaviour
    {
        //NGUI面板从3000开始排渲染队列，特效默认排在面板之后
        public int renderQueue = 3500;

        private int m_nAppliedRenderQueue = -1;

        void Start()
        {
            ApplyRenderQueue();
        }

        void Update()
        {
            if (m_nAppliedRenderQueue != renderQueue)
            {
                ApplyRenderQueue();
            }
        }

        private void ApplyRenderQueue()
        {
            // Recorded before the renderer check, so an object without a renderer does not retry
            // every frame.
            m_nAppliedRenderQueue = renderQueue;
            Renderer kRenderer = GetComponent<Renderer>();
            if (kRenderer == null)
            {
                return;
            }
            // Renderer.materials returns instances owned by this renderer, so other objects using
            // the same shared materials keep their queue.
            Material[] aMaterial = kRenderer.materials;
            for (int i = 0; i < aMaterial.Length; i++)
            {
                aMaterial[i].renderQueue = renderQueue;
            }
        }
    }
}
