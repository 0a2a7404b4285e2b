/*
 * Main menu: Start adds a click listener to each of seven buttons, which load a level scene, open
 * the how-to or credits panel, or quit the application.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour
{
    public Button b_start;
    public Button b_howto;
    public Button b_credits;
    public Button b_quit;
    public Button b_lvl1;
    public Button b_lvl2;
    public Button b_lvl3;
    public GameObject panelHow;
    public GameObject panelCredits;
    // Start is called before the first frame update
    void Start()
    {
        // Each listener calls a public handler, so the same handlers can also be called directly.
        b_start.onClick.AddListener(() =>
        {
            onPlayButtonPressed();
        });
        b_howto.onClick.AddListener(() =>
        {
            onHowToButtonPressed();
        });
        b_credits.onClick.AddListener(() =>
        {
            onCreditsButtonPressed();
        });
        b_quit.onClick.AddListener(() =>
        {
            onQuitButtonPressed();
        });
        b_lvl1.onClick.AddListener(() =>
        {
            onLevelButtonPressed(1);
        });
        b_lvl2.onClick.AddListener(() =>
        {
            onLevelButtonPressed(2);
        });
        b_lvl3.onClick.AddListener(() =>
        {
            onLevelButtonPressed(3);
        });
    }

    public void onPlayButtonPressed()
    {
        SceneManager.LoadScene("Level 1");
    }

    /// <summary>
    /// Panels are only ever shown here; nothing in this class hides them again.
    /// </summary>
    public void onCreditsButtonPressed()
    {
        panelCredits.gameObject.SetActive(true);
    }

    public void onHowToButtonPressed()
    {
        panelHow.gameObject.SetActive(true);
    }

    /// <summary>
    /// Levels other than 1, 2 or 3 fall through the switch and load nothing; each scene name must
    /// match a scene in the build settings exactly.
    /// </summary>
    public void onLevelButtonPressed(int level)
    {
        switch (level)
        {
            case 1:
                SceneManager.LoadScene("Level 1");
                break;
            case 2:
                SceneManager.LoadScene("Level 2");
                break;
            case 3:
                SceneManager.LoadScene("Level 3");
                break;


        }
    }

    public void onQuitButtonPressed()
    {
        // Application.Quit has no effect while running in the editor.
        Application.Quit();
    }

    /// <summary>
    /// Hides the three level buttons; Start does not register this handler on any button.
    /// </summary>
    public void onBackButtonPressed()
    {
        b_lvl1.gameObject.SetActive(false);
        b_lvl2.gameObject.SetActive(false);
        b_lvl3.gameObject.SetActive(false);
    }


}
