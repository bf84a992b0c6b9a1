/*
 * Raises m_dProcessAfterTranslateReady once, during the second LateUpdate this component receives.
 */
using System;
using UnityEngine;

public class ExtendBehaviour:MonoBehaviour
{
	public event Action m_dProcessAfterTranslateReady;

	private const int PROCESS_AFTER_TRANSLATE_READY_FRAME_INDEX = 1;
	private int m_nFrameIndex;

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {			
	}

	protected virtual void ProcessAfterTranslateReady()
	{
		if (m_dProcessAfterTranslateReady != null) {
			m_dProcessAfterTranslateReady();
		}
	}

	void LateUpdate()
	{
		// Index 0 is skipped and index 1 fires. After that the counter stops at 2 and nothing more
		// runs.
		if (m_nFrameIndex <= PROCESS_AFTER_TRANSLATE_READY_FRAME_INDEX) {
			if (m_nFrameIndex == PROCESS_AFTER_TRANSLATE_READY_FRAME_INDEX) {
				ProcessAfterTranslateReady();
			}
			m_nFrameIndex++;			
		}
	}
}
