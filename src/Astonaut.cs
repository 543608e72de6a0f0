/*
 * Falling collectible that moves down each frame while it is active and the shared gameOver flag
 * is unset. When an object tagged "Player" touches it, it stops, turns off its catch trigger, and
 * a coroutine pulls it toward the player while shrinking it, then returns it to its pool. If it
 * falls past the bottom bound uncaught, it ends the game through GameControle with the
 * FogotAstronaut reason at its x position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Astonaut : MonoBehaviour
{
 private Vector2 size;
    private BoxCollider2D coll;
    private CircleCollider2D radiusColl;
    private Transform thisTransform;
    private bool activate;
    private PoolObject poolObj;

    /// <summary>
    /// Because this is static, Stop freezes every astronaut at once, and any astronaut's OnEnable
    /// sets it back to false.
    /// </summary>
    public static bool gameOver;
    public float CathRadious = 0.8f;

    public static void Stop()
    {
        gameOver = true;
    }
    private void Awake()
    {
        thisTransform = transform;
        radiusColl = GetComponent<CircleCollider2D>();
        coll = GetComponent<BoxCollider2D>();
        poolObj = GetComponent<PoolObject>();
    }

    private void Update()
    {
        if (activate && !gameOver)
        {
            CheckZoneOut();
            Move();
        }
    }

    private void OnEnable()
    {
       
        gameOver = false;  
        thisTransform.localScale = new Vector3(1.3f,1.3f,1.3f);                      
        radiusColl.enabled = true;
        size = coll.size;
        activate = true;
        radiusColl.radius = CathRadious;
    }

    private void OnTriggerEnter2D(Collider2D coll2D)
    {
        if(coll2D.tag == "Player")
        {
            activate = false;
            radiusColl.enabled = false;
            StartCoroutine(Scale(coll2D.transform));
        }
    }
    
    public void CheckZoneOut()
    {
        if (thisTransform.position.y < WorldPoint.Bottom-1f)
        {
            activate = false;
            GameControle.Instance.GameOver(DeadType.FogotAstronaut, thisTransform.position.x, WorldPoint.Bottom);
            poolObj.ReturnToPool();
       
        }
    }   

    public void Move()
    {
        // It falls per frame like the asteroids, at the astronauts' own speed.
        thisTransform.Translate(new Vector3(0, -GameControle._astronautSpeed * 0.1f, 0));
    }


    IEnumerator Scale(Transform target)
    {
        while(transform.localScale.x > 0.2f)
        {
            // Lerp with 5·deltaTime closes a fixed share of the remaining gap each frame, about 8%
            // at 60 fps. A scale of 1.3 therefore falls below the 0.2 exit threshold after about
            // 22 frames.
            thisTransform.position = Vector3.Lerp(thisTransform.position, target.position, 5f*Time.deltaTime);
            thisTransform.localScale = Vector3.Lerp(thisTransform.localScale, Vector3.zero, 5f * Time.deltaTime);
            yield return null;
        }
        poolObj.ReturnToPool();
    }

}
