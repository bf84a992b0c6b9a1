/*
 * Animates one role between two positions over Duration and fades a shader gloom factor between
 * Gloom and 1.0 to match its picked state. Set Picked before MoveTo: the setter keeps the prior
 * state in mPrePicked, and Update reads both while it fades. MoveTo records the start time and
 * adds a fresh TweenPosition that does the actual movement. Update only blends gloom, puts the
 * role at the target when time is up, and then raises OnTurnRoundFinished.
 */
using UnityEngine;
using System;

public class PickRoleEffect : MonoBehaviour
{   
    public event Action OnTurnRoundFinished = null;

	Vector3 mFrom;
	Vector3 mTo;
	Vector3 mPreDest;
    /// <summary>
    /// Writing this field directly leaves mPrePicked unchanged. The Picked setter updates both.
    /// </summary>
    public bool picked = false;
    private bool mPrePicked = false;
	public bool mMoving = false;

	float mStartTime;
    [HideInInspector]
    public float Duration = 1.0f;
    public float Gloom = 0.25f;
    Renderer[] mRends;
    private GameObject m_CubeCollider;

    float fDistance;

    // Use this for initialization
	void Start () 
    {
	    mRends = GetComponentsInChildren<Renderer>();

        mPreDest = transform.localPosition;
        mPrePicked = picked;
        if (picked)
        {
            SetGloom(1.0f);
        }
        else
        {
            SetGloom(this.Gloom);
		}
	}

    /// <summary>
    /// 设置cubeCollider
    /// </summary>
    /// <param name="boxCollider"></param>
    public void SetBoxCollider(GameObject boxCollider)
    {
        this.m_CubeCollider = boxCollider;
    }

    // Update is called once per frame
    void Update()
    {
        if (!mMoving)
        {
            return;
        }

        // Fraction of the move that has elapsed. For example, Duration 1.0 and 0.4 s since MoveTo
        // gives a step of 0.4.
        float step = (Time.time - mStartTime) / (Duration);
        if (step >= 1.0f)
        {
            this.mMoving = false;            

            // The TweenPosition moves the role during the move. This sets the end position exactly
            // at mTo.
            transform.localPosition = mTo;

            if (this.OnTurnRoundFinished != null)
            {
                OnTurnRoundFinished();
            }

            if (picked)
            {
                SetGloom(1.0f);
            }
            else
            {
                SetGloom(this.Gloom);
            }
        }
        else
        {
            if (picked)
            {
                // Fades in from Gloom to 1. With Gloom 0.25 and step 0.4: 0.25 + 0.4 × 0.75 =
                // 0.55.
                SetGloom(this.Gloom + step * (1.0f - this.Gloom));
            }
            else if (mPrePicked)
            {
                // The role that was picked fades out. With the same numbers: 1 − 0.4 × 0.75 = 0.7.
                SetGloom(1.0f - step * (1.0f - this.Gloom));
            }
            else
            {
                SetGloom(this.Gloom);
            }
        }
    }

    /// <summary>
    /// Writes factor to _GloomFactor and _CubeFactor on each child renderer's material that
    /// declares them.
    /// </summary>
    void SetGloom(float factor)
    {
        for (int i = 0; i < mRends.Length; ++i)
        {
            if (mRends[i].material.HasProperty("_GloomFactor"))
            {
                mRends[i].material.SetFloat("_GloomFactor", factor);
            }

            if (mRends[i].material.HasProperty("_CubeFactor"))
            {
                mRends[i].material.SetFloat("_CubeFactor", factor);
            }
        }
    }

    public bool Picked
    {
        get { return picked; }
        set
        {
            this.mPrePicked = picked;
            picked = value;
        }
    }

	public void MoveTo(Vector3 dest)
	{
		// A call made while a move is still running is dropped, so its target is lost.
		if (mMoving)
			return;

		mFrom = transform.localPosition;
		mPreDest = mTo;
		mTo = dest;
		mMoving = true;
		mStartTime = Time.time;
        
		if(gameObject.GetComponent<TweenPosition>() == null)
		{
			AddTween(gameObject);
		}
		else
		{
			// Any earlier tween is replaced, so each move runs from the current position to the
			// new target.
			Destroy(gameObject.GetComponent<TweenPosition>());
			AddTween(gameObject);
		}
	}
	
	private void AddTween(GameObject go)
	{
		TweenPosition tweenPos = go.AddComponent<TweenPosition>();			
		
		// The curve runs from key (0,0) to key (1,1), so the tween starts at from and ends at to.
		Keyframe[] tempFrame = new Keyframe[2];
		tempFrame[0] = new Keyframe(0,0);
		tempFrame[0].inTangent = 45;
		tempFrame[1] = new Keyframe(1,1);
		tempFrame[1].outTangent = 90;
		
		tweenPos.animationCurve = new AnimationCurve(tempFrame);
		
		tweenPos.from   = this.mFrom;
		tweenPos.to  = this.mTo;
		
		tweenPos.style   = UITweener.Style.Once;
		tweenPos.method  = UITweener.Method.EaseInOut;
		// This matches Duration, so the tween and the step in Update finish together.
		tweenPos.duration = this.Duration;
		
		tweenPos.enabled = true;
	}

    
}
