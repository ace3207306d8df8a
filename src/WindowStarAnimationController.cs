/*
 * Plays a star reward animation. StartAnimation lights the glows for the earned stars and starts
 * the animator. The per-star methods emit particles and show stars by index, and OnAimationEnds
 * runs the stored callback.
 */
using UnityEngine;
using System;

public class WindowStarAnimationController : MonoBehaviour 
{
    private const string ACTIVATED =  "activated";
    private Action _callback;

    public GameObject[] Glows;
    public ParticleSystem[] ParicleSystems;
    public Animator MainAnimator;
    public GameObject[] Stars;
    
    
    private int _totalStars;

	// Use this for initialization
	void Start () 
    {
	}
	
    public void StartAnimation(int stars, Action callback)
    {
        // With zero stars the callback runs at once and the animator never starts, so _callback is
        // not stored.
        if(stars == 0)
        {
            callback();
            return;
        }
        _callback = callback;
        _totalStars = stars;
        // With 2 stars and 3 glows, glows 0 and 1 turn on and glow 2 turns off.
        for(var i = 0; i < Glows.Length; i++)
        {
            if(i < stars)
            {
                Glows[i].SetActive(true);
            }
            else
            {
                Glows[i].SetActive(false);
            }
        }
        MainAnimator.SetBool(ACTIVATED, true);
    }

    public void EmmitPartcles(int i)
    {
        // Particles burst only at earned stars, as ActivateStar lights only those.
        if(i < _totalStars)
        {
            ParicleSystems[i].Emit(100);
        }
        ActivateStar(i);
    }

    public void ActivateStar(int i)
    {
        if(i < Stars.Length && i < _totalStars)
        {
            Stars[i].SetActive(true);
        }
    }

    public void OnAimationEnds()
    {
        if(_callback != null)
        {
            _callback();
        }
    }
}
