/*
 * Shows a progress group while an operation runs, then blinks a success or failure sprite before
 * hiding everything and raising OnAnimationFinished with the result. ReportOperationStart and
 * ReportOperationEnd are the entry points. Update drives the blink each frame through fade state
 * shared by both sprites, and OnAnimationEnds is the virtual hook that subclasses extend.
 */
using UnityEngine;
using System;

public class BaseAsyncIndication : MonoBehaviour 
{
    /// <summary>
    /// Number of fade-out and fade-in cycles. With ALPHA_SPEED 2 each half takes about 0.5 seconds,
    /// so the whole blink lasts about 2 seconds.
    /// </summary>
    private const int REPEATS = 2;
    private const float ALPHA_SPEED = 2f;

	[SerializeField]
	protected GameObject ProgressGroup;
	
	public tk2dSprite Success;
	public tk2dSprite Failed;
	
	private bool _isSuccessAnimation;
	private bool _isFailedAnimation;
	
	private bool _addAlpha;
	private int _animationCounter = 0;
	
	public event Action<bool> OnAnimationFinished;
	
    protected virtual void Start()
    {
        ProgressGroup.SetActive(false);
        Success.gameObject.SetActive(false);
        Failed.gameObject.SetActive(false);
    }

    public virtual void ReportOperationStart()
	{
		ProgressGroup.SetActive(true);
	}
	
	public virtual void ReportOperationEnd(bool result)
	{
		ProgressGroup.SetActive(false);

		// The counter and the fade direction are reset for every result, so each run starts by
		// fading out.
		_addAlpha = false;
		if(result)
		{
			Success.gameObject.SetActive(true);
			Success.color = Color.white;
			_animationCounter = 0;
			_isSuccessAnimation = true;
		}
		else
		{
			Failed.gameObject.SetActive(true);
			Failed.color = Color.white;
			_animationCounter = 0;
			_isFailedAnimation = true;
		}
	}
	
	void Update ()
	{
		SuccessAnimation();
		FailedAnimation();
	}
	
	private void SuccessAnimation()
	{
		if(_isSuccessAnimation)
		{
			if(!_addAlpha)
			{
				// Alpha drops by about 2 per second until it reaches or passes zero, then the
				// direction flips. The last step can leave alpha slightly below 0, or slightly
				// above 1 on the way up, before the turn.
				if(Success.color.a > 0.0f)
				{
					Success.color -= new Color(0, 0, 0, ALPHA_SPEED) * Time.deltaTime;
				}
				else
				{
					_addAlpha = true;
				}
			}
			else
			{
				if(Success.color.a < 1.0f)
				{
					Success.color += new Color(0, 0, 0, ALPHA_SPEED) * Time.deltaTime;
				}
				else
				{
					// A cycle counts only when alpha is back at full. After REPEATS cycles the
					// sprite stays visible until OnAnimationEnds hides it.
					_animationCounter ++;
					if(_animationCounter == REPEATS)
					{
						_isSuccessAnimation = false;
						OnAnimationEnds(true);
					}
					else
					{
						_addAlpha = false;
					}
				}
			}
		}
	}
	
	private void FailedAnimation()
	{
		if(_isFailedAnimation)
		{
			if(!_addAlpha)
			{
				if(Failed.color.a > 0.0f)
				{
					Failed.color -= new Color(0, 0, 0, ALPHA_SPEED) * Time.deltaTime;
				}
				else
				{
					_addAlpha = true;
				}
			}
			else
			{
				if(Failed.color.a < 1.0f)
				{
					Failed.color += new Color(0, 0, 0, ALPHA_SPEED) * Time.deltaTime;
				}
				else
				{
					_animationCounter ++;
					if(_animationCounter == REPEATS)
					{
						_isFailedAnimation = false;
						OnAnimationEnds(false);
					}
					else
					{
						_addAlpha = false;
					}
				}
			}
		}
	}

    /// <summary>
    /// All indicators are hidden before the event fires, so listeners see the final hidden state.
    /// </summary>
    protected virtual void OnAnimationEnds(bool result)
    {
        ProgressGroup.SetActive(false);
        Success.gameObject.SetActive(false);
        Failed.gameObject.SetActive(false);
        FireOnAnimationFinished(result);
    }

    protected void FireOnAnimationFinished(bool result)
    {
        if (OnAnimationFinished != null)
        {
            OnAnimationFinished(result);
        }
    }
}
