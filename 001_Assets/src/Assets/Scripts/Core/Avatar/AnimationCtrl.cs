/*
 * Loads a list of animation asset bundles and then copies each bundle's Animation clip into one
 * target Animation, under the bundle's main asset name, before raising OnLoadAnimationFinish.
 * LoadAnimation must run first, because the load callback reads the stored component and name
 * list.
 */
using UnityEngine;
using System;

namespace AssemblyCSharp
{
	public class AnimationCtrl : MonoBehaviour
	{
		protected Animation m_animation;
		protected string[] m_strlist;
		public event System.Action OnLoadAnimationFinish;

		public AnimationCtrl()
		{
		}
		
		public void LoadAnimation(Animation animation, string[] strlist)
		{
			// A null component returns without loading anything, so the finish event is not
			// raised.
			if(animation == null)
				return;
			m_animation = animation;
			m_strlist = strlist;
			ResMgr.instance.StartLoadBundleList(strlist, OnLoadFinish);
		}

		protected void OnLoadFinish()
		{
			for(int i = 0; i < m_strlist.Length; i++)
			{
				Animation anim = ResMgr.instance.LoadResourceFromBundle(m_strlist[i], ResourceManager.instance.GetBundle(m_strlist[i]).mainAsset.name, false, typeof(Animation)) as Animation;
				m_animation.AddClip(anim.clip, ResMgr.instance.GetBundle(m_strlist[i]).mainAsset.name);
			}
			if(OnLoadAnimationFinish != null)
			{
				OnLoadAnimationFinish();
			}
		}
	}
}
