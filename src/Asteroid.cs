/*
 * Falling hazard that, while active, moves down each frame and returns itself to its pool once it
 * drops below the bottom bound. When it touches an object tagged "Player", it turns off its
 * collider, shows and plays the explosion particles, and returns to the pool half a second later.
 * OnEnable resets the scale, collider, active flag and explosion object, so each reuse from the
 * pool starts the same way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Asteroid : MonoBehaviour
{
    private Vector2 size;
    public ParticleSystem Boom;

    private bool activate;
    private PoolObject poolObj;
    private Transform thisTransform;
    private CapsuleCollider2D coll;



    private void Awake()
    {
        thisTransform = transform;
        coll = GetComponent<CapsuleCollider2D>();
        poolObj = GetComponent<PoolObject>();
    }

    private void Update()
    {
        if (activate)
        {
            CheckZoneOut();
            Move();
        }
    }

    private void OnEnable()
    {
        thisTransform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        coll.enabled = true;
        activate = true;
        size = coll.size;
        Boom.gameObject.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D coll2D)
    {
        if (coll2D.tag == "Player")
        {
            // Turning the collider off first stops a second contact from starting another
            // explosion coroutine, while activate stays true, so the asteroid keeps falling during
            // the blast.
            coll.enabled = false;
            StartCoroutine (StartBoom());
        }
    }

    IEnumerator StartBoom()
    {
        Boom.gameObject.SetActive(true);
        Boom.Play();
        yield return new WaitForSeconds(0.5f);
        poolObj.ReturnToPool();
    }
    public void CheckZoneOut()
    {
        // The 1.6-unit margin lets it pass WorldPoint.Bottom before it is recycled.
        if(thisTransform.position.y< WorldPoint.Bottom-1.6f)
        {
            activate = false;
            poolObj.ReturnToPool();

        }
    }    
    public void Move()
    {
        // Movement is per frame and not scaled by deltaTime: with _asteroidSpeed 1 it moves 0.1
        // units a frame, or 6 units a second at 60 fps.
        thisTransform.Translate(new Vector3(0, -GameControle._asteroidSpeed * 0.1f, 0));
    }
}
