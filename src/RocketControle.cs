/*
 * Drives the rocket: GameControle calls InputControlling and Move each frame during a round, and
 * trigger contacts with asteroids and astronauts are reported through events. Move pushes the
 * rocket left with an impulse while a finger is down, limits horizontal speed, tilts the rocket
 * and reports when it leaves the play area.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public enum DeadType
{
    FogotAstronaut,
    HitAsteroid,
    ZoneOut,
}

/// <summary>
/// The object array carries extra data; the events raised here pass null.
/// </summary>
[System.Serializable]
public class DeadEvent : UnityEvent<DeadType, object[]>
{

}
/// <summary>
/// Rocket physics and input; physics stays off until Initialization and again after Freeze.
/// </summary>
public class RocketControle : MonoBehaviour
{
    public static RocketControle Instance;
    [Header("Effects")]
    private RocketVisualEffects visualEffect;

    private new Rigidbody2D rigidbody;

    [Header("Fail Events")]
    public DeadEvent OnHitAsteroid;
    public DeadEvent OnOutZone;

    [Header("Bonus Events")]
    public UnityEvent OnHitAstronaut;

    private bool touched = false;
    private CapsuleCollider2D capsuleCollider;

    private void Awake()
    {
        Instance = this;
        visualEffect = GetComponent<RocketVisualEffects>();

        rigidbody = GetComponent<Rigidbody2D>();
        capsuleCollider = GetComponent<CapsuleCollider2D>();

        rigidbody.isKinematic = true;
        rigidbody.simulated = false;
        rigidbody.velocity = Vector2.zero;
    }

    public void Initialization()
    {
        // Velocity is cleared so a new round does not keep motion from the last one.
        rigidbody.isKinematic = false;
        rigidbody.simulated = true;
        rigidbody.velocity = Vector2.zero;
        rigidbody.gravityScale = GameControle.RightSpeed;

        touched = false;
    }

    public void Freeze()
    {
        touched = false;
        visualEffect.StopPlay();

        rigidbody.simulated = false;
        rigidbody.isKinematic = true;
        rigidbody.velocity = Vector2.zero;
    }

    private void OnTriggerEnter2D(Collider2D collider2D)
    {
        if (collider2D.tag == "Asteroid")
        {
            OnHitAsteroid.Invoke(DeadType.HitAsteroid, null);

            StartCoroutine(OffActivate());
        }

        if (collider2D.tag == "Astronaut")
        {
            OnHitAstronaut.Invoke();
        }
    }

    private IEnumerator OffActivate()
    {
        yield return new WaitForSeconds(0.05f);

        gameObject.SetActive(false);
    }

    public void InputControlling()
    {
        // Any touch that begins sets the flag and any that ends or is canceled clears it, so lifting
        // one of two fingers stops the push.
        foreach (Touch touch in Input.touches)
        {
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    touched = true;
        
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    touched = false;
                    break;
            }
        };
    }

    public void Move()
    {
        if (touched)
        {
            visualEffect.Gass(false);
            // The impulse is added on every Move call while touched, so holding keeps accelerating
            // the rocket left until the speed cap below.
            rigidbody.AddForce(new Vector2(-GameControle.LeftSpeed, 0), ForceMode2D.Impulse);
        }
        else
        {
            visualEffect.Gass(true);
        }

        // The collider's size.y scaled by localScale.x serves as the rocket's width, so the rocket
        // counts as out only once all of it has crossed an edge; the event fires on each call
        // while it stays out.
        if (transform.position.x - capsuleCollider.size.y * transform.localScale.x / 2 > WorldPoint.Right ||
    transform.position.x + capsuleCollider.size.y * transform.localScale.x / 2 < WorldPoint.Left)
        {
            OnOutZone.Invoke(DeadType.ZoneOut, null);
        }

        if (Mathf.Abs(rigidbody.velocity.x) > GameControle.VelocityMax)
        {
            // Only the x velocity is clamped, and its sign is kept; with VelocityMax 9, −12
            // becomes −9.
            rigidbody.velocity = new Vector2(GameControle.VelocityMax * Mathf.Sign(rigidbody.velocity.x), rigidbody.velocity.y);
        }

        // The target tilt is proportional to x speed and reaches −15° at 9 to the right; the Lerp
        // covers 5·deltaTime of the remaining turn each frame.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, -rigidbody.velocity.x * (15 / GameControle.VelocityMax)), 5 * Time.deltaTime);

    }
}
