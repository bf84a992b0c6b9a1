/*
 * Component that links a Unity game object back to its entity, entity object and definition.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class GameObjectValue : MonoBehaviour
    {
        public Entity m_kEntity;
        public EntityObject m_kEntityObject;
        public GameObjectDefine m_kGameObjectDefine;

        public void ShakePositionEnd(string f)
        {
            Debug.Log(f);
        }
    }
}
