/*
 * Tracks a combo counter and lights one progress part per combo. Once the counter reaches
 * DRAGON_COMBOS, it switches the button to its ready look and pulses a glow. Use asks the field
 * for the items to hit, resets the counter and sends one particle to each item, reporting damage
 * as each particle arrives. The callback handed to the field ends the dragon sequence and runs the
 * caller's end action.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dragon : MonoBehaviour 
{
	public FieldController FieldController;
	private List<BaseItem> _damagableItems;
	private System.Action _onUseEnds;
	private int _counter;
	public tk2dSprite ButtonGraphics;
	
	public tk2dSprite Glow;
	public AnimationCurve GlowScale;
	public AnimationCurve GlowAlpha;
	private bool _isAnimationPlayed;
	private float _timer;
	public GameObject InHandEffect;
	public tk2dSprite DragonSprite;
	
	public GameObject[] ProgressParts;
	
	public DragonParticle[] Particles;
	
	void Start () 
	{
	
	}
	public void Init(float scale)
	{
		foreach(DragonParticle particle in Particles)
		{
			particle.Init(scale);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(_isAnimationPlayed)
		{
			// The timer runs at twice real time and wraps to 0 after reaching 1, so one glow pulse
			// lasts about half a second; the value can pass 1 slightly for one frame before the
			// wrap.
			if(_timer < 1.0f)
			{
				_timer += Time.deltaTime * 2.0f;
			}
			else
			{
				_timer = 0.0f;
			}
			float scale = GlowScale.Evaluate(_timer);
			Glow.scale = new Vector3(scale, scale, scale);
			Glow.color = new Color(1.0f, 1.0f, 1.0f, GlowAlpha.Evaluate(_timer));
		}
	}
	
	public void Use(System.Action onUseStart, System.Action onUseEnds)
	{
		onUseStart();
		// The counter resets to 0 on every use, which returns the button to its disabled look.
		_damagableItems = FieldController.UseDragon(OnDestroyAnimationEnds);
		_onUseEnds = onUseEnds;
		_counter = 0;
		RefreshProgressParts();
		
		Debug.Log(_damagableItems.Count);
		// Particles are indexed by item, so there must be at least as many particles as damagable
		// items.
		for(int i = 0; i < _damagableItems.Count; i++)
		{
			// The item is copied into a per-iteration local so that each arrival callback damages
			// its own item instead of reading the shared loop index later.
			BaseItem itemToDamage = _damagableItems[i];
			Particles[i].StartMove(_damagableItems[i].Coords, ()=>{PlayEffect(itemToDamage);});
		}
	}
	
	private void PlayEffect(BaseItem item)
	{
		FieldController.ReportDragonItemDamaged(item);
	}
	
	private void OnDestroyAnimationEnds()
	{
		FieldController.EndDragonSequence();
		_onUseEnds();
	}
	
	public void OnAutoCombination(int count)
	{
		_counter += count;
		RefreshProgressParts();
	}

	public int GetCounter()
	{
		return _counter;
	}
	
	/// <summary>
	/// Part i is active when i is below the counter; for example, a counter of 2 lights parts 0 and
	/// 1. The activeInHierarchy checks below only skip redundant SetActive calls.
	/// </summary>
	private void RefreshProgressParts()
	{
		for(int i = 0; i < ProgressParts.Length; i++)
		{
			if(i < _counter)
			{
				ProgressParts[i].SetActive(true);
			}
			else
			{
				ProgressParts[i].SetActive(false);
			}
		}
		if(_counter >= Constants.DRAGON_COMBOS)
		{
			ButtonGraphics.SetSprite("btnBoom");
			
			_isAnimationPlayed = true;
			if(!Glow.gameObject.activeInHierarchy)
			{
				Glow.gameObject.SetActive(true);
			}
			
			if(!InHandEffect.activeInHierarchy)
			{
				InHandEffect.SetActive(true);
			}
			DragonSprite.SetSprite("dragonUse");
		}
		else
		{
			ButtonGraphics.SetSprite("btnBoom_disabled");
			
			_isAnimationPlayed = false;
			_timer = 0.0f;
			if(Glow.gameObject.activeInHierarchy)
			{
				Glow.gameObject.SetActive(false);
			}
			
			if(InHandEffect.activeInHierarchy)
			{
				InHandEffect.SetActive(false);
			}
			
			DragonSprite.SetSprite("dragonBoom");
		}
	}
	
	public void Cheat()
	{
		_counter = Constants.DRAGON_COMBOS;
		RefreshProgressParts();
	}
	
	public void Show(bool enabled)
	{
		gameObject.SetActive(enabled);
	}
}
