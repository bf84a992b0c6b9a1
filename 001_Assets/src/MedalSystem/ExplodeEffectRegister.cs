using UnityEngine;

/// <summary>
/// 爆炸特效附件: 记录爆炸对象特效持续时间
/// </summary>
public class ExplodeEffectRegister : MonoBehaviour 
{
	// 爆炸持续时间
	public float m_fLifeTimeLength = 0f;
	
	/// <summary>
	/// Start and Update are empty; the component only carries m_fLifeTimeLength.
	/// </summary>
	void Start () 
	{
	}
	
	void Update () 
	{
	}
}
