/*
 * Handles this object's 2D contacts: an "Ende" contact ends the level with time frozen, a
 * "Tentakel" contact shows the lose screen, and triggers switch the leftward push that PitchLine
 * applies.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Collision : MonoBehaviour
{
    public Text text;
    public Button next;
    public Image img;
    public Image lose;
    public GameObject ui;
    public GameObject winscreen;

    private void OnCollisionEnter2D(UnityEngine.Collision2D col)
    {
        if (col.gameObject.tag == "Ende")
        {
            Debug.Log("Finished");
            next.gameObject.SetActive(true);
            img.gameObject.SetActive(true);
            // With timeScale at 0, physics steps and scaled movement stop until another script
            // sets it back above 0.
            Time.timeScale = 0f;
            if (SceneManager.GetActiveScene().name == "Level 3")
            {
                winscreen.SetActive(true);
            }
            else
            {
                ui.SetActive(true);
            }

        }
        else if (col.gameObject.tag == "Tentakel")
        {
            lose.gameObject.SetActive(true);
            text.text = "Sorry, you dead! buhu.. :(";
            next.gameObject.SetActive(false);
            Time.timeScale = 0f;
            ui.SetActive(true);
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        // Set on every stay frame, not once on enter; any trigger collider counts, and PitchLine
        // moves the player left while the flag holds.
        PitchLine.instance.movePlayerLeft = true;
    }

    void OnTriggerExit2D(Collider2D other)
    {
        PitchLine.instance.movePlayerLeft = false;
    }

}
