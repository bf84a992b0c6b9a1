using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// 可点击的场景实体: 按下时收到被按下的GameObject
    /// </summary>
    public interface IClickableEntity
    {
        void OnClick(GameObject go);
    }
}
