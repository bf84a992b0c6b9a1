/*
 * Disposable world contract that exposes only its entity manager.
 */
using System;

namespace AssemblyCSharp
{
    /// <summary>
    /// 游戏世界(World)
    /// </summary>
    public interface WorldBase : IDisposable
    {
        EntityManager p_kEntityManager { get; }
    }
}
