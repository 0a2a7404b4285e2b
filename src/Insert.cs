using UnityEngine;
using UnityEngine.SceneManagement;


public class Insert : MonoBehaviour
{

    float parameter;
    bool isStopped;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Escape is checked first, so pressing both keys in one frame only loads Menu.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SceneManager.LoadScene("Menu");
        }
        else if (Input.GetKeyDown(KeyCode.Space) && (isStopped || Time.timeScale > 0f))
        {
            // isStopped records only the toggles made here, so Space pauses only a running game and
            // leaves freezes set by other scripts alone.
            if (!isStopped)
            {
                Time.timeScale = 0f;
                isStopped = true;
            }
            else
            {
                Time.timeScale = 1f;
                isStopped = false;
            }
        }
    }
}
