/*
 * Holds the rocket's fire and side gas particle systems behind a static instance set in Awake, and
 * switches which gas side runs.
 */
using UnityEngine;

public class RocketVisualEffects : MonoBehaviour
{
    public static RocketVisualEffects instance;

    [Header("Gass")]
    public ParticleSystem LeftGass;
    public ParticleSystem RightGass;

    [Header("Fire")]
    public ParticleSystem Fire;


    #region Properties
    public static RocketVisualEffects Instance
    {
        get { return instance; }
    }
    #endregion

    private void Awake()
    {
        instance = this;
    }

    public void PlayFire()
    {
        Fire.gameObject.SetActive(true);
    }
    public void StopPlay()
    {
        Fire.gameObject.SetActive(false);
        LeftGass.Stop();
        RightGass.Stop();
    }

    public void Gass(bool left)
    {
        var rightMain = RightGass.main;
        var leftMain = LeftGass.main;

        // Turning looping off on one side lets it finish its current cycle and stop. The chosen
        // side loops and is started only if it is not already playing, so it does not restart each
        // frame.
        if (left)
        {
            rightMain.loop = false;
            leftMain.loop = true;

            if (!LeftGass.isPlaying)
                LeftGass.Play();
        }
        else
        {
            rightMain.loop = true;
            leftMain.loop = false;

            if (!RightGass.isPlaying)
                RightGass.Play();
        }
    }
}
