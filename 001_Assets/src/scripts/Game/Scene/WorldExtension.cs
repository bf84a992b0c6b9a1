/*
 * Shortens World.GenerateServerEntity by defaulting the mode to POOL and hiding one argument, so
 * callers give only template, type, ID and optional callbacks.
 */
using System;

namespace AssemblyCSharp
{
    /// <summary>
    /// 服务器实体生成的简写: 生成方式默认取对象池, 两个回调分别在数据初始化后与实体对象生成后
    /// </summary>
    public static class WorldExtension
    {
        public static Entity GenerateServerEntity(this World kWorld,
                                    string sTemplateName,
                                    string sEntityType,
                                    uint uEntityID,
                                    GenerateGameObjectMode eGenerateGameObjectMode = GenerateGameObjectMode.POOL,
                                    Action<Entity> EntityPreReadyEventHandler = null,
                                    Action<Entity> EntityReadyEventHandler = null)
        {
            // Calls the World instance method with seven arguments; the literal null fills the one
            // parameter this shorthand hides, and the rest pass through unchanged.
            return kWorld.GenerateServerEntity(sTemplateName,
                                    sEntityType,
                                    uEntityID,
                                    eGenerateGameObjectMode,
                                    null,
                                    EntityPreReadyEventHandler,
                                    EntityReadyEventHandler);
        }
    }
}
