/*
 * Builds a movable scenario entity whose data is monster data created from its template's property
 * set ID; the data is linked back to the entity, and the collider is switched off once the object
 * is generated.
 */
using UnityEngine;
namespace AssemblyCSharp
{
  public class ScenarioPerformer : MovableEntity
  {
    public ScenarioPerformer(string sTemplate):base(sTemplate)
    {
    }
    protected override void NewEntityObject()
    {
      m_kEntityObject=new MovableEntityObject();
    }

    public override void InitData()
    {
      Data=Singleton< MonsterDataFactory >.Instance.CreateMonsterData((uint)p_kEntityTemplate.m_nPropertySetID);
      Data.m_kEntity=this;
    }
    protected override void OnAfterGenerateEntityObject()
    {
      base.OnAfterGenerateEntityObject ();
      m_kEntityObject.p_bColliderActive=false;

    }
  }
}
