/*
 * Performer object for the immortal tree: it builds its game object through the base class, then
 * loops the idle_c animation.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class ImmortalTreeTownObject : NPCObject
    {
        public ImmortalTreeTownObject()
            : base()
        { }

        protected override void GenerateGameObject(GenerateGameObjectMode eGenerateGameObjectMode)
        {
            base.GenerateGameObject(eGenerateGameObjectMode);
            Animate("idle_c", 1f, WrapMode.Loop, 0f, 0f);
        }
    }
}
