/*
 * Carries a single public LifeTime float with no behaviour of its own.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class MGDropAnim
    {
        public float LifeTime;
    }
}
