namespace AssemblyCSharp
{
	// 实体GameObject上的节点
	public enum EntityGameObjectNodeType
	{
		ENTITY,				// 实体根节点(位置、朝向、缩放)
		COLLIDER,			// 碰撞体所在节点
		ANIMATE_SET,		// 动画组件所在节点
		ANIMATE_TARGET,		// 动画驱动的骨骼根节点(Bip01)
	}
}
