/*
 * Wires the level-end buttons: the next-level button moves Level 1 to Level 2 and Level 2 to Level
 * 3, and the menu button loads the Menu scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelEndScreen : MonoBehaviour
{
    public Text endtext;
    public Button nextLvl;
    public Button menu;

    // Start is called before the first frame update
    void Start()
    {
        nextLvl.onClick.AddListener(() =>
        {
            onButtonClicked(0);
        });
        menu.onClick.AddListener(() =>
        {
            onButtonClicked(1);
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onButtonClicked(int i)
    {
        // Code 0 in any other scene, Level 3 included, matches neither branch and loads nothing.
        switch (i)
        {
            case 0:
                if (SceneManager.GetActiveScene().name == "Level 1")
                {
                    SceneManager.LoadScene("Level 2");
                }
                else if (SceneManager.GetActiveScene().name == "Level 2")
                {
                    SceneManager.LoadScene("Level 3");
                }
                break;


            case 1:
                Debug.Log("Back to menu");
                SceneManager.LoadScene("Menu");
                break;//BackToMenu

        }

    }
}
