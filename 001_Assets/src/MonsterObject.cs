/*
 * Monster game object that, when its template lists impenetrable entity types, adds a scene
 * obstacle processor to its collider node and gives it that list.
 */
namespace AssemblyCSharp
{
	public class MonsterObject : MovableEntityObject
	{
		public MonsterObject()
		{
		}

		protected override void InitializeGameObject()
		{
			base.InitializeGameObject();
			if (p_kEntity.p_kEntityTemplate.m_aImpenetrableEntityType.Count > 0)
			{
				SceneObstacleProcesser sceneObstacleProcesser = GetNode(EntityGameObjectNodeType.COLLIDER).gameObject.AddComponent<SceneObstacleProcesser>();
				sceneObstacleProcesser.m_aImpenetrateObjectType = p_kEntity.p_kEntityTemplate.m_aImpenetrableEntityType;
			}
		}
	}
}
