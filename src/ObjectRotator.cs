using UnityEngine;

public class ObjectRotator : MonoBehaviour
{
    float RotationSpeed;
    private Transform _transform;
    bool RandomizeStartRotation = true;

    //This will run once after this gameobject is deactivated and activated.
    void OnEnable()
    {
        // Rerolled on every enable, so reused objects get a new spin of 15 to 49 degrees per
        // second in a random direction.
        RotationSpeed = Random.Range(15, 50);
        RotationSpeed = Random.Range(0, 2) == 0 ? -RotationSpeed : RotationSpeed;
    }

    void Awake()
    {
        _transform = transform;
        // Awake runs once per instance, so the random start angle is not rerolled when the object
        // is reused.
        if (RandomizeStartRotation)
        {
            _transform.Rotate(0, 0, Random.Range(0, 360));
        }
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(0, 0, RotationSpeed * Time.deltaTime);
    }
}
