/*
 * Static helpers that act on a whole object hierarchy, either through GetComponentsInChildren
 * (whose default overload skips inactive objects) or through recursion over transforms. They set
 * or read Animation speed and length, merge renderer bounds into one box that an EffectSizeDefine
 * can reshape, and walk or search the transform tree depth-first. Nothing is cached, so every call
 * walks the hierarchy again.
 */
using UnityEngine;
using System;
using AssemblyCSharp;

public class GameObjectHelper 
{
	public static void SetGameObjectAnimateSpeed(GameObject kGameObject, float fSpeed)
	{
		DebugValue kDebugValue = kGameObject.GetComponent<DebugValue>();
		if(kDebugValue == null)
		{
			// Added on first use, so the chosen speed stays recorded on the object.
			kDebugValue = kGameObject.AddComponent<DebugValue>();
		}
			
		kDebugValue.m_fAnimateSpeed = fSpeed;
			
		Animation[] kAnimationArray = kGameObject.GetComponentsInChildren<Animation>();
		foreach(Animation kAnimation in kAnimationArray)
		{
			// Enumerating an Animation yields its AnimationStates, so every clip in the hierarchy
			// gets the same speed.
			foreach(AnimationState kAnimationState in kAnimation)
			{
				kAnimationState.speed = fSpeed;
			}
		}
	}
	
	public static float GetGameObjectAnimateTimeLength(GameObject kGameObject)
	{
		Animation[] kAnimationArray = kGameObject.GetComponentsInChildren<Animation>();
		foreach(Animation kAnimation in kAnimationArray)
		{
			foreach(AnimationState kAnimationState in kAnimation)
			{
				// Returns on the first state found, so only one clip is measured: a 2 s clip at
				// speed 0.5 gives 4 s. A speed of 0 makes the float division give infinity.
				float fAnimationState = kAnimationState.length/kAnimationState.speed;
				return fAnimationState;
			}
		}
		// Reached only when no Animation in the hierarchy has any state.
		return 0.0f;
	}

	private static void TraverseRenderer(GameObject kGameObject, Action<Renderer> dProcessRenderer)
	{
		Renderer[] kRendererArray = kGameObject.GetComponentsInChildren<Renderer>();
		foreach(Renderer kRenderer in kRendererArray)
		{
			if(dProcessRenderer != null)
			{
				dProcessRenderer(kRenderer);
			}
		}
	}
	
	/// <summary>
	/// 遍历GameObject子对象
	/// </summary>
	/// <param name="kGameObject">
	/// The game object.<see cref="GameObject"/>
	/// </param>
	/// <param name="dProcessGameObject">
	/// The process game object.<see cref="Action<GameObject>"/>
	/// </param>
	public static void RecursiveGameObject(GameObject kGameObject, Action<GameObject> dProcessGameObject)
	{
		// Pre-order: the root is visited first, and each parent before its children.
		dProcessGameObject(kGameObject);
		
		for(int i = 0; i < kGameObject.transform.childCount; ++i)
		{
			GameObject kTempGameObject = kGameObject.transform.GetChild(i).gameObject;
			RecursiveGameObject(kTempGameObject, dProcessGameObject);
		}
	}
	
	/// <summary>
	/// 获得物体的体积(静态方法, 对象参数为实例参数)
	/// </summary>
	/// <returns>
	/// The game object volume.<see cref="Bounds"/>
	/// </returns>
	public static Bounds GetGameObjectVolume(GameObject kGameObject, EffectSizeDefine kEffectSize)
	{
		if(kEffectSize != null)
		{
			// 找到对象所有的renderer, 计算之前对象的体积大小
			Bounds kBeforeBounds = GetGameObjectVolume(kGameObject);
			Vector3 kMinPostion = kBeforeBounds.min;
			Vector3 kMaxPostion = kBeforeBounds.max;
			
			// x由宽度长度确定 center.x +- m_fXLength / 2f
			kMinPostion.x = kBeforeBounds.center.x - kEffectSize.m_fXLength / 2f;
			kMaxPostion.x = kBeforeBounds.center.x + kEffectSize.m_fXLength / 2f;
			
			// y由指定高度范围切割确定
			kMinPostion.y = kEffectSize.m_kYRange.x;
			kMaxPostion.y = kEffectSize.m_kYRange.y;
			
			Bounds kAfterBounds = kBeforeBounds;
			kAfterBounds.SetMinMax(kMinPostion, kMaxPostion);
			
			return kAfterBounds;
		}
		else
		{
			Bounds kBounds = GetGameObjectVolume(kGameObject);
			return kBounds;
		}
		
	}
	
	private static Bounds GetGameObjectVolume(GameObject kGameObject)
	{
		Bounds kBounds = new Bounds( );
		// Start inverted so the first renderer sets both corners; with no renderers these extremes
		// reach SetMinMax unchanged.
		Vector3 kMinVector = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 kMaxVector = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		GameObjectHelper.TraverseRenderer(kGameObject, delegate(Renderer kRenderer)
		{
			// Renderer.bounds is in world space, so the result is a world-space box that encloses
			// every renderer.
			Bounds ObjectBounds = kRenderer.bounds;
			kMinVector = Vector3.Min(kMinVector, ObjectBounds.min);
			kMaxVector = Vector3.Max(kMaxVector, ObjectBounds.max);
		}
		                              );
	
		kBounds.SetMinMax(kMinVector, kMaxVector);
		
		return kBounds;
		
	}
	
	public static Transform GetNode(Transform kNode, string sName)
	{
		
		// Checks the node itself before its children and returns the first match found in
		// depth-first order. With duplicate names, the earliest in child order wins; null means no
		// match anywhere in the subtree.
		if(kNode.name == sName)
		{
			return kNode;
		}
		else
		{
			for (Int32 i = 0; i < kNode.childCount; i++)
			{
				Transform kChildTransForm = kNode.GetChild(i);
				Transform kFindTransForm = GetNode(kChildTransForm, sName);
				if(kFindTransForm!=null)
				{
					return kFindTransForm;
				}
			}
			
			return null;
		}
	}
}
