/*
 * Supplies a player's scene object and switches to a separate demon model while the owning
 * Player's data reports Demon. In that state the object, bone root, renderer, illumination and
 * shader-list accessors all return the demon versions, so the demon fields must be assigned before
 * Demon turns on. It also builds an optional point light from scene effect settings, applies
 * god-rank outline colors, and generates the player model from style components and their levels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace AssemblyCSharp
{
  public class PlayerObject : MovableEntityObject
  {
    private bool m_bUseActorPointLight;
    private Color m_ActorPointLightColor = Color.white;
    private int m_ActorPointLightRange = 16;
    private float m_ActorPointLightIntensity = 1.2f;
    protected Transform m_actorPointLightRoot;

    GameObject m_DemonGameObject;
    Transform m_DemonBoneRoot;
    Renderer[] m_DemonRenderer;

    Dictionary<string,Illumin> m_DemonIlluminDic;
    string[] m_strDemonShaderList;
    /// <summary>
    /// False for any entity that is not a Player.
    /// </summary>
    private bool Demon
    {
      get { return m_kEntity is Player && (m_kEntity as Player).Data.Demon; }
    }

    public GameObject DemonGameObject
    {
      get { return m_DemonGameObject; }
      set
      {
        m_DemonGameObject = value;
        // Resolving the Bip01 bone here and clearing the cached animate-target node keeps later
        // lookups pointed at the new model.
        m_DemonBoneRoot = null != m_DemonGameObject ? TransformHelper.GetChild(m_DemonGameObject.transform, "Bip01") : null;
        m_kCacheAnimateTargetNode = null;
      }
    }

    public Renderer[] DemonRenderer
    {
      get { return m_DemonRenderer; }
      set { m_DemonRenderer = value; }
    }

    public Dictionary<string,Illumin> DemonIlluminDic
    {
      get { return m_DemonIlluminDic; }
      set { m_DemonIlluminDic = value; }
    }

    public string[] DemonShaderList
    {
      get { return m_strDemonShaderList; }
      set { m_strDemonShaderList = value; }
    }

    /// <summary>
    /// 角色光效
    /// </summary>
    public Transform ActorPointLightRoot
    {
      get { return m_actorPointLightRoot; }
    }

    public bool UseActorPointLight
    {
      get { return m_bUseActorPointLight; }
      set { m_bUseActorPointLight = value; }
    }

    public Color ActorPointLightColor
    {
      get { return m_ActorPointLightColor; }
      set { m_ActorPointLightColor = value; }
    }

    public int ActorPointLightRange
    {
      get { return m_ActorPointLightRange; }
      set { m_ActorPointLightRange = value; }
    }

    public float ActorPointLightIntensity
    {
      get { return m_ActorPointLightIntensity; }
      set { m_ActorPointLightIntensity = value; }
    }

    public override GameObject gameObject()
    {
      return Demon ? DemonGameObject : base.gameObject();
    }

    public override Transform BONEROOT()
    {
      return Demon ? m_DemonBoneRoot : base.BONEROOT();
    }

    public override Renderer[] GetRenderer()
    {
      return Demon ? m_DemonRenderer : base.GetRenderer();
    }

    public override Dictionary<string,Illumin> GetIlluminDict()
    {
      return Demon ? m_DemonIlluminDic : base.GetIlluminDict();
    }

    public override string[] GetShaderNameList()
    {
      return Demon ? m_strDemonShaderList : base.GetShaderNameList();
    }

    public void ClearSomething()
    {
      // Unity's object test also treats an already destroyed light as absent.
      if (m_actorPointLightRoot)
      {
        Object.Destroy(m_actorPointLightRoot.gameObject);
        m_actorPointLightRoot = null;
      }
    }

    /// <summary>
    /// Each call builds a fresh point light from the stored settings; only the latest is kept in
    /// m_actorPointLightRoot, which ClearSomething destroys.
    /// </summary>
    public void AddActorLight()
    {
      GameObject lightObj = new GameObject("ActorPointLight");
      Light light = lightObj.AddComponent<Light>();
      light.type = LightType.Point;
      light.color = m_ActorPointLightColor;
      light.renderMode = LightRenderMode.ForceVertex;
      light.range = m_ActorPointLightRange;
      light.intensity = m_ActorPointLightIntensity;
      // The mask covers layers 10 and 0 (value 1025), so the light affects only those layers.
      light.cullingMask = 1 << 10;
      light.cullingMask |= 1;
      // Parented to the first child of whichever object gameObject returns, demon or normal, so
      // that object needs at least one child. The offset is set after parenting, so it places the
      // light 1.7 above that child.
      lightObj.transform.parent = gameObject().transform.GetChild(0).transform;
      m_actorPointLightRoot = lightObj.transform;
      lightObj.transform.localPosition = new Vector3(0.0f, 1.7f, 0.0f);
    }

    public override void SetEntitySceneEffectSetting(EntitySceneEffectSetting kEntitySceneEffectSetting)
    {
      base.SetEntitySceneEffectSetting(kEntitySceneEffectSetting);

      UseActorPointLight = kEntitySceneEffectSetting.m_bUseActorPointLight;
      // When disabled, the previous color, range and intensity stay as they were.
      if (m_bUseActorPointLight)
      {
        ActorPointLightColor = kEntitySceneEffectSetting.m_kActorPointLightColor;
        ActorPointLightRange = kEntitySceneEffectSetting.m_nActorPointLightRange;
        ActorPointLightIntensity = kEntitySceneEffectSetting.m_fActorPointLightIntensity;

        // The values also go to the local player's magic bottle ornament, whichever player this
        // object belongs to.
        MagicBottleOrnament kMagicBottleOrnament = GameClient.Instance.SelfPlayer.IOrnamentMgr.GetOrnament(OrnamentType.MagicBottle) as MagicBottleOrnament;
        if (kMagicBottleOrnament != null)
        {
          kMagicBottleOrnament.ActorPointLightColor = ActorPointLightColor;
          kMagicBottleOrnament.ActorPointLightRange = ActorPointLightRange;
          kMagicBottleOrnament.ActorPointLightIntensity = ActorPointLightIntensity;
        }
      }
    }

    public void SetLookAtCamera(Camera camera)
    {
      Billboard[] ui;
      int up;
    }

    public void SetGodForEffect(GodRankInfo info)
    {
      if (info.mIsShowOut)
      {
        // Passing true includes inactive children, so hidden outline effects are also found,
        // recolored and switched on.
        OutGolw[] ui = GetGameObject().GetComponentsInChildren<OutGolw>(true);
        for (int up = 0; up < ui.Length; up++)
        {
          ui[up].SetGodForEffect(info.mOutColor);
          ui[up].gameObject.SetActive(info.mIsShowOut);
        }
      }
    }

    public override GameObject GenerateGameObject(StyleGenerator kStyleGenerator)
    {
      // Treats the entity as a Player. The model file comes from the entity's template, and the
      // style levels come from the player.
      Dictionary<uint,int> kStyleComponentWithLevel = (m_kEntity as Player).GetStyleComponentWithLevel();
      GameObject gameObject = kStyleGenerator.GenerateStyleGameObject(m_kEntity.p_kEntityTemplate.m_sModelFile, kStyleComponentWithLevel);
      return gameObject;
    }
  }
}
