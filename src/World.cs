using UnityEngine;

public class World : MonoBehaviour
{
    public static World instance = null;
    public float movement = 0.02f;
    public Camera cam;
    public GameObject levelObjects;

    void Awake()
    {
        // Check if instance already exists
        if (instance == null)

            // if not, set instance to this
            instance = this;

        // If instance already exists:
        else

            // Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a World.
            Destroy(gameObject);

    }
    // Start is called before the first frame update
    void Start()
    {

    }

    void FixedUpdate()
    {
        // Only levelObjects itself is shifted: its shift carries everything under it, so nested
        // objects keep their places.
        Transform[] worldGameObjects = { levelObjects.transform };

        for (int i = 0; i < worldGameObjects.Length; i++)
        {
            // In FixedUpdate, deltaTime is the fixed step: 0.02 × 0.02 s gives 0.0004 units per
            // step.
            worldGameObjects[i].position = new Vector3(worldGameObjects[i].position.x - movement * Time.deltaTime, worldGameObjects[i].position.y, worldGameObjects[i].position.z);
        }

    }
}
