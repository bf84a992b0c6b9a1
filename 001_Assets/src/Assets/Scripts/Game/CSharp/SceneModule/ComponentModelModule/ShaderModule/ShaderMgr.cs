/*
 * Loads a fixed set of shader resource bundles and signals when they are all ready. Init passes 28
 * paths to ResMgr.StartLoadBundleList and returns that count, so a caller can size progress
 * tracking before the load finishes. ResMgr calls the completion delegate, which raises
 * OnLoadComplete only if a handler is subscribed. Handlers should therefore be attached before
 * Init is called, because a completion with no subscriber is not replayed.
 */
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class ShaderMgr : Singleton<ShaderMgr>
    {
        /// <summary>
        /// Raised once per Init call, when ResMgr reports that the whole bundle list has finished
        /// loading.
        /// </summary>
        public event Action OnLoadComplete;

        public ShaderMgr()
        {
        }

        // init , return the total download needed , when download finish , call the OnLoadComplete;
        public int Init()
        {
            // The order here is the order in which the paths are passed to ResMgr; each entry is a
            // path relative to the resource root.
            List<string> pathList = new List<string>();

            pathList.Add("Shaders/Character.zwres");
            pathList.Add("Shaders/CharacterEx.zwres");
            pathList.Add("Shaders/TransparentCharacter.zwres");
            pathList.Add("Shaders/TransparentCharacterEx.zwres");
            pathList.Add("Shaders/cubemap.zwres");
            pathList.Add("Shaders/Terrain-TwoLayer-Lightmap.zwres");
            pathList.Add("Shaders/Water.zwres");
            pathList.Add("Shaders/glowWater.zwres");
            pathList.Add("Shaders/Illumin-Alpha-Addtive.zwres");
            pathList.Add("Shaders/Illumin-Alpha-Addtive-Double.zwres");
            pathList.Add("Shaders/Illumin-Alpha-Addtive-DoubleSide.zwres");
            pathList.Add("Shaders/Illumin-Alpha-Blended.zwres");
            pathList.Add("Shaders/Illumin-Alpha-Blended-DoubleSide.zwres");
            pathList.Add("Shaders/Illumin-Alpha-Multiply.zwres");
            pathList.Add("Shaders/Illumin-Alpha-Multiply-DoubleSide.zwres");
            pathList.Add("Shaders/Illumin-Cutoff-Mask.zwres");
            pathList.Add("Shaders/Lightmap-Alpha-SelfIllumin.zwres");
            pathList.Add("Shaders/Lightmap-Cutoff-Easy.zwres");
            pathList.Add("Shaders/Lightmap-Cutoff-Glow.zwres");
            pathList.Add("Shaders/Lightmap-Cutoff-HighLight.zwres");
            pathList.Add("Shaders/Lightmap-Cutoff-SelfIllumin.zwres");
            pathList.Add("Shaders/Lightmap-Diffuse.zwres");
            pathList.Add("Shaders/SelfIllumin-Diffuse-FogOff.zwres");
            pathList.Add("Shaders/X-Ray.zwres");
            pathList.Add("Shaders/X-RayEx.zwres");
            pathList.Add("Shaders/X-Ray-ghost.zwres");
            pathList.Add("Shaders/FakeFog.zwres");
            pathList.Add("Shaders/Unlit-TransparentColored.zwres");
            
            ResMgr.instance.StartLoadBundleList(pathList.ToArray(),
                delegate()
                {
                    if (OnLoadComplete != null)
                        OnLoadComplete();
                });
            // The count is the number of listed bundles, 28, and is returned straight after
            // loading starts, not after it completes.
            return pathList.Count;
        }
    }
}
