using UnityEngine;

/// <summary>
/// Holds a per-object animation speed as a public field, so it is editable in the Inspector.
/// </summary>
public class DebugValue : MonoBehaviour {

	public float m_fAnimateSpeed = 1.0f;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
