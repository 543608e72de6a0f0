/*
 * Holds the scene's star particle system behind a static instance set in Awake, so other code can
 * play or pause it.
 */
using UnityEngine;
using UnityEngine.Events;

public class BackgroundChange : MonoBehaviour
{
	public static BackgroundChange instance;
	public ParticleSystem StarsStait;
	public static BackgroundChange Instance
	{
		get
		{   
            return instance;
		}
	}


	private void Awake()
	{
		instance = this;
	}


  
	public void PlayMoved()
	{
		StarsStait.Play();
	}
	public void StopMoved()
	{
		StarsStait.Pause();
	}

}
