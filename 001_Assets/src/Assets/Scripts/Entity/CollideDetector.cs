/*
 * Entity whose game object carries a CollideProcessor on its COLLIDER node; OnEnter is the
 * overridable hook and does nothing by default.
 */
using UnityEngine;


namespace AssemblyCSharp
{
    public class CollideDetector:Entity
    {
        public CollideDetector(string sTemplate) : base(sTemplate) 
        {
        }
		
		/// <summary>
		/// Replaces the base entity object so that InitializeGameObject below attaches the collider
		/// component.
		/// </summary>
		protected override void NewEntityObject() 
		{
            m_kEntityObject = new CollideDetectorObject();
		}
		
        public virtual void OnEnter(Entity kOtherEntity) 
        {
            return;
        }

    }
	
    public class CollideDetectorObject : EntityObject
    {
        public CollideDetectorObject() 
		{
		}
		
		protected override void InitializeGameObject() 
		{
			base.InitializeGameObject();
            GameObject obj = GetNode(EntityGameObjectNodeType.COLLIDER).gameObject;
            obj.AddComponent<CollideProcessor>();
		}

        /// <summary>
        /// Sets _GloomFactor on each renderer whose material uses the Character or CharacterEx
        /// shader and skips all others.
        /// </summary>
        public void ChangeIllumin(float factor)
        {
            int count = Renderers.Length;
            for (int i = 0; i < count; i++)
            {
                if (Renderers[i].material.shader.name != "Character" && Renderers[i].material.shader.name != "CharacterEx")
                {
                    continue;
                }
                Renderers[i].material.SetFloat("_GloomFactor", factor);
            }
        }
    }
}
