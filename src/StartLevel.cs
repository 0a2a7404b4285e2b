/*
 * Counts down before the level: Start freezes time and sets counter to five timesteps, and Update
 * shows the two, one and start sprites in turn, then restores time and hides the object.
 */
using UnityEngine;
using System.Transactions;
using UnityEngine.SceneManagement;

public class StartLevel : MonoBehaviour
{
    public float timestep = 3f;
    private bool m_init = true;
    private SpriteRenderer image;
    public Sprite two;
    public Sprite one;
    public Sprite start;
    private float counter;

    void Awake()
    {
        image = GetComponent<SpriteRenderer>();
    }


    void Start()
    {
        counter = 5F * timestep;
        Time.timeScale = 0f;
    }

    void Update()
    {
        if (!m_init)
            return;

        // Unscaled time is needed because timeScale is 0 during the countdown; with timestep 3 the
        // counter starts at 15 and the sprites change with 9, 6 and 3 seconds left.
        counter -= Time.unscaledDeltaTime;

        if (counter <= 3 * timestep && counter > 2 * timestep)
        {
            image.sprite = two;
        }
        else if (counter <= 2 * timestep && counter > timestep)
        {
            image.sprite = one;
        }
        else if (counter <= timestep && counter > 0)
        {
            image.sprite = start;
        }
        else if (counter <= 0)
        {
            Time.timeScale = 1f;
            m_init = false;

            image.gameObject.SetActive(false);
        }
    }

}
