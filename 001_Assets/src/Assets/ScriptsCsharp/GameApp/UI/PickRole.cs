using UnityEngine;
using System;
using AssemblyCSharp;

public class PickRole : MonoBehaviour 
{
	enum MOVEDIRECTION
	{
		NONE,
		LEFT,
		RIGHT
	}


	public int mPickedRole = 0;
    private Vector3 mDownPos;
    public GameObject[] RoleObjs;
    public float MouseMoveSpan = 0.1f;
    public float Duration = 1.0f;
    private MOVEDIRECTION moveDirection = MOVEDIRECTION.NONE;    
    private bool m_contineTurning = false;
    public event Action<int> OnPickRole = null;
    public event Action OnRoleTurnRoundFinished = null;
    float mPreMoveTime = float.MinValue;

	// Use this for initialization
	void Start () 
    {
        for (int i = 0; i < RoleObjs.Length; ++i)
        {
            PickRoleEffect tempPickRole = RoleObjs[i].GetComponent<PickRoleEffect>();
            tempPickRole.Duration = Duration;
            
            if (tempPickRole.Picked)
            {
                this.mPickedRole = i;
            }
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
#if UNITY_EDITOR || UNITY_STANDALONE
        // 检测按下
        if (Input.GetMouseButtonDown(0))
        {
            if (GameClient.Instance.transform.Find("UI/UIAlertWindow") != null)
            {
                return;
            }
            mDownPos = Input.mousePosition;
        }
#endif

        //判断角色是否已死,死了则自动转到下一个角色
        if(RoleObjs[mPickedRole] != null && RoleObjs[mPickedRole].transform.childCount == 0 && moveDirection == MOVEDIRECTION.NONE)
        {
            moveDirection = MOVEDIRECTION.LEFT;
        }

#if UNITY_EDITOR || UNITY_STANDALONE
        // 检测弹起
        if (Input.GetMouseButtonUp(0))
        {
            if (GameClient.Instance.transform.Find("UI/UIAlertWindow") != null)
            {
                return;
            }

            if( GetAvaliableRoleCount() <= 1 )
            {
                return;
            }

            if ( Time.time - mPreMoveTime < Duration )
            {
                return;
            }

            if (RoleObjs[0].GetComponent<PickRoleEffect>().mMoving)
            {
                return;
            }

            mPreMoveTime = Time.time;

            Vector3 upPos = Input.mousePosition;            
            // 点击
            if (mDownPos.Equals(upPos))
            {
                Transform role = null;

                // 获取屏幕交点,判断是否点击人物头像
                Camera camera = GameClient.Transform.FindChild("Camera/RoleCamera").GetComponent<Camera>();
                while (null != camera)
                {
                    Ray kRay = CameraMgr.instance.uiCamera.ScreenPointToRay(upPos);
                    RaycastHit hit;

                    if (Physics.Raycast(kRay, out hit, 100, 1 << 8))
                    {
                        break;
                    }

                    kRay = camera.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(kRay, out hit, 100, 9))
                    {
                        if (IsCross(hit.transform.gameObject))
                        {
                            role = hit.transform.parent.parent.parent;
                        }
                    }
                    
                    if (null == role)
                    {
                        break;
                    }

                        if (role.localPosition.x < 0)
                        {
                            //右移
                            moveDirection = MOVEDIRECTION.LEFT;
                        }
                        else if (role.localPosition.x > 0)
                        {
                            //左移
                            moveDirection = MOVEDIRECTION.RIGHT;
                        }

                    break;
                }
            }
            else // 滑动
            {
                
                Ray kRay = CameraMgr.instance.uiCamera.ScreenPointToRay(upPos);
                RaycastHit hit;
                
                if (!Physics.Raycast(kRay, out hit, 100, 1 << 8))
                {
                
                    if (upPos.x - mDownPos.x >  Screen.width * this.MouseMoveSpan)
                    {
                        //右滑
                        moveDirection = MOVEDIRECTION.LEFT;
                    }
                    else if (mDownPos.x - upPos.x > Screen.width * this.MouseMoveSpan)
                    {
                        //左滑
                        moveDirection = MOVEDIRECTION.RIGHT;
                    }
                }
            }
            
            if (moveDirection != MOVEDIRECTION.NONE)
            {
                MoveRole(moveDirection);
            }
        }
#endif

        if(this.RoleObjs[0] != null)
        {
        PickRoleEffect prefPickRoleEffect = this.RoleObjs[0].GetComponent<PickRoleEffect>();
        if (!prefPickRoleEffect.mMoving && m_contineTurning)
        {
            MoveRole(moveDirection);
        }
        else
        {
            this.OnPickRole(this.mPickedRole);
        }
        }
	}

    bool IsCross(GameObject clickBoxCollider)
    {
        for (int index = 0; index < RoleObjs.Length; index++)
        {
            Transform temp = TransformHelper.GetNode(RoleObjs[index].transform, "CubeCollider");

            if (null == temp)
            {
                continue;
            }

            if (clickBoxCollider == temp.gameObject)
            {
                return true;
            }
        }

        return false;
    }

	/// <summary>
	/// 按照指定方向移动
	/// </summary>
	/// <param name="direction">Direction.</param>
	void MoveRole(MOVEDIRECTION direction)
	{
		if (direction == MOVEDIRECTION.LEFT)
		{
			//右移
			for(int i = 0;i < RoleObjs.Length;i++)
			{
				PickRoleEffect curPick    = RoleObjs[i].GetComponent<PickRoleEffect>();
				PickRoleEffect previewPcik = RoleObjs[(i + RoleObjs.Length - 1) % RoleObjs.Length].GetComponent<PickRoleEffect>();	
				
				if(i == mPickedRole)
				{
					curPick.OnTurnRoundFinished -= OnPickedTurnRoundFinished;
					curPick.Picked = false;
				}
				else if((i + RoleObjs.Length - 1) % RoleObjs.Length == mPickedRole)
				{
					curPick.OnTurnRoundFinished += OnPickedTurnRoundFinished;
					curPick.Picked = true;
				}
				else
				{
					curPick.OnTurnRoundFinished -= OnPickedTurnRoundFinished;
					curPick.Picked = false;
				}
				
				curPick.MoveTo(previewPcik.transform.localPosition);
			}
			
			mPickedRole = (mPickedRole + 1) % RoleObjs.Length;
		}
		else
		{
			//左移
			for(int i = 0;i < RoleObjs.Length;i++)
			{
			   PickRoleEffect curPick    = RoleObjs[i].GetComponent<PickRoleEffect>();
			   PickRoleEffect nextPick = RoleObjs[(i + 1) % RoleObjs.Length].GetComponent<PickRoleEffect>();	
				
				if(i == mPickedRole)
				{
					curPick.OnTurnRoundFinished -= OnPickedTurnRoundFinished;
					curPick.Picked = false;
				}
				else if((i + 1) % RoleObjs.Length == mPickedRole)
				{
					curPick.Picked = true;
					curPick.OnTurnRoundFinished += OnPickedTurnRoundFinished;
				}
				else
				{
					curPick.Picked = false;
					curPick.OnTurnRoundFinished -= OnPickedTurnRoundFinished;
				}

                curPick.MoveTo(nextPick.transform.localPosition);				
			}

			mPickedRole = (mPickedRole + RoleObjs.Length - 1) % RoleObjs.Length;
		}

        if(RoleObjs[mPickedRole].transform.childCount == 0)
        {
            m_contineTurning = true;
        }
        else
        {
            m_contineTurning = false;
            moveDirection = MOVEDIRECTION.NONE;
        }
	}
	
	public void OnPickedTurnRoundFinished()
	{
		if( OnRoleTurnRoundFinished != null )
			OnRoleTurnRoundFinished();
	}

    int GetAvaliableRoleCount()
    {
        int avaliableRoleCount = 0;
        for (int i = 0; i < RoleObjs.Length; ++i)
        {
            if (RoleObjs[i].transform.childCount > 0)
            {
                ++avaliableRoleCount;
            }
        }

        return avaliableRoleCount;
    }
}
