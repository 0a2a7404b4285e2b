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
        else if (Input.GetKeyDown(KeyCode.Space))
        {
            // isStopped records only the toggles made here, not freezes set by other scripts.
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
