/*
 * Drives a fading copy of an animated model. Initialize switches the child renderers to
 * transparent shaders, applies alpha and tint, and stores the fade settings. Each frame, Update
 * pins one named clip at m_fAnimateTime, advances elapsed time, fades alpha inside the fade window
 * and destroys the object at its end. On the first frame that has a valid clip state, Update also
 * shifts the object so its grandchild lies inside the scene region. Update expects a child and a
 * grandchild at index 0.
 */
using UnityEngine;

using System;

namespace AssemblyCSharp
{
	/// <summary>
	/// 游戏对象特效处理器
	/// </summary>
	public class GameObjectEffectProcessor : MonoBehaviour
	{
		/// <summary>
		/// Set only when Initialize finds both shaders supported; while it is null, no fade or
		/// self-destruction happens.
		/// </summary>
		private MirageValue m_kMirageValue;
		public float m_fTime;
		public float m_fAnimateTime;
		private bool m_bInitializedAnimate = false;
		/// <summary>
		/// Filled on the first SetAlpha call and reused, so renderers added later are not faded.
		/// </summary>
		private Renderer[] mRenderers;
		public string m_sAnimation = string.Empty;

		private void Update()
		{
			Transform kChild = this.transform.GetChild(0);
			Animation kAnimation = kChild.animation;
			// A clip name the Animation lacks gives null, and the frame then ends before time
			// advances.
			AnimationState kAnimateState = kAnimation[this.m_sAnimation];

			if(kAnimateState == null)
			{
				return;
			}

			kAnimateState.time = this.m_fAnimateTime;
			kAnimation.Stop();

			this.m_fTime += Time.deltaTime;
			
			if(this.m_kMirageValue != null)
			{
				if(this.m_fTime >= this.m_kMirageValue.m_fEndFadeTime)
				{
					GameObject.Destroy(this.gameObject);
				}
				else if(this.m_fTime > this.m_kMirageValue.m_fBeginFadeTime)
				{
					// Linear fade: with begin 1, end 3, elapsed 2 and m_fAlpha 0.8, alpha is
					// (3-2)/(3-1)*0.8 = 0.4. The destroy check runs first, so elapsed time equal
					// to end never reaches this division.
					float fAlpha = (this.m_kMirageValue.m_fEndFadeTime - this.m_fTime) / (this.m_kMirageValue.m_fEndFadeTime - this.m_kMirageValue.m_fBeginFadeTime);
					fAlpha *= this.m_kMirageValue.m_fAlpha;
					
					SetAlpha(fAlpha);
				}
			}

			if(!this.m_bInitializedAnimate)
			{
				Transform kChildTransform = kChild.GetChild(0);
				Vector3 kBeforePlace = kChildTransform.position;

				if(!GameClient.Instance.p_kWorld.p_kScene.BeInRegion((Vector2)kBeforePlace))
				{
					// The offset that brings the grandchild inside the region is applied to this
					// root, which moves the whole hierarchy together.
					Vector3 kAfterPlace = GameClient.Instance.p_kWorld.p_kScene.GetPlaceInsideScene(kBeforePlace, 0.01f);

					Vector3 kOffset = kAfterPlace - kBeforePlace;
					Vector3 kProcessPosition = this.transform.position;
					kProcessPosition += kOffset;
					this.transform.position = kProcessPosition;
				}
				// Set even when no move was needed, so the region check happens only once.
				this.m_bInitializedAnimate = true;
			}
		}

		public void SetAlpha(float fAlpha)
		{
			if(mRenderers == null)
			{
				mRenderers = this.GetComponentsInChildren<Renderer>();
			}
			
			foreach(Renderer kRenderer in mRenderers)
			{
				Color kMirageColor = kRenderer.material.color;
				
				kMirageColor.a = fAlpha;
				
				kRenderer.material.color = kMirageColor;
			}
		}
		
		public void Initialize(MirageValue kMirageValue)
		{
			Shader kCharacterShader = Shader.Find("Transparent/Character");
			Shader kCharacterExShader = Shader.Find("Transparent/CharacterEx");
			// If either shader is unsupported, nothing changes and m_kMirageValue stays null.
			if (false == kCharacterShader.isSupported || false == kCharacterExShader.isSupported)
			{
				return;
			}
			Renderer[] kRendererArray = this.GetComponentsInChildren<Renderer>();
			foreach(Renderer kRenderer in kRendererArray)
			{
				if(!kRenderer.material.shader.name.Equals("Character") && !kRenderer.material.shader.name.Equals("CharacterEx"))
				{
					// Any renderer whose shader is neither Character nor CharacterEx loses its
					// whole GameObject, children included.
					GameObject.Destroy(kRenderer.gameObject);
					continue;
				}

				Material[] kMaterialArray = new Material[kRenderer.materials.Length];
				int nIndex = 0;
				foreach(Material kMaterial in kRenderer.materials)
				{
					Material kInstanceMaterial = GameObject.Instantiate(kMaterial) as Material;
					
					kMaterialArray[nIndex] = kInstanceMaterial;
					
					nIndex++;
				}
				
				// Only the first material (Renderer.material) gets the shader swap, alpha and
				// tint; the other slots keep their clones unchanged.
				kRenderer.materials = kMaterialArray;
				
				// character shader
				if(kRenderer.material.shader.name.Equals("Character"))
				{
					kRenderer.material.shader = kCharacterShader;
				}
				// characteEx shader
				else if(kRenderer.material.shader.name.Equals("CharacterEx"))
				{
					kRenderer.material.shader = kCharacterExShader;
				}
				
				Color kMirageColor = kRenderer.material.color;
				
				kMirageColor.a = kMirageValue.m_fAlpha;
				
				kRenderer.material.color = kMirageColor;
				
				// White counts as no tint; any other colour enables the illumination properties
				// with factor 1.
				if(kMirageValue.m_kTint != Color.white)
				{
					kRenderer.material.SetColor("_IlluminColor", kMirageValue.m_kTint);
					kRenderer.material.SetFloat("_IlluminFactor", 1);
				}
			}
			
			m_kMirageValue = kMirageValue;
		}
	}
}
