/*
 * Turns microphone loudness into player and wave height: every 25 ms a UniRx stream stores
 * PitchTracker's dbValue plus 20 in db, and FixedUpdate eases the player's Rigidbody2D and the
 * wave toward heights taken from db, sinking them when db is at or below 0. While movePlayerLeft
 * is set, both also drift left. The static instance field keeps one PitchLine and destroys any
 * later one.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UniRx;
using UnityEngine.UI;

public class PitchLine : MonoBehaviour
{
    public static PitchLine instance = null;
    public PitchTracker pitchtracker;
    LineRenderer linerenderer;
    public List<Vector3> positions;
    public GameObject player;
    public GameObject wave;

    void Awake()
    {

        //Check if instance already exists
        if (instance == null)

            //if not, set instance to this
            instance = this;

        //If instance already exists:
        else

            //Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a PitchLine.
            Destroy(this.gameObject);

    }

    void Start()
    {

        linerenderer = GetComponent<LineRenderer>();

        positions = new List<Vector3>();

        Debug.Log("start called");


        // Sample emits at most once per 25 ms interval from the per-frame stream, and AddTo
        // disposes the subscription when this object is destroyed.
        Observable.EveryUpdate()
                .Sample(TimeSpan.FromMilliseconds(25))
                .Do(x => Debug.Log("log"))
                .Subscribe(a => updatePlayer(pitchtracker.dbValue))
                .AddTo(this.gameObject);

    }

    public int iMaxPositions = 100;
    public float db = 0f;
    public float fallSpeed = 0.3f;
    public float fallbackSpeed = 2f;
    public bool movePlayerLeft = false;

    void FixedUpdate()
    {

        float x = player.transform.position.x;
        float y;
        float wy;

        if (db <= 0)
        {
            y = Mathf.Lerp(
            player.transform.position.y,
            -4,
            fallSpeed * Time.deltaTime
        );
            wy = Mathf.Lerp(wave.transform.position.y, -10, fallSpeed * Time.deltaTime);

        }
        else
        { //Limits
            // db is clamped to 10, so the target height reaches at most -4 + 0.08 * 100 = 4 for
            // the player and -2 for the wave; db 5 gives targets 0 and -6.
            if (db >= 10f) db = 10f;
            y = Mathf.Lerp(
                player.transform.position.y,
                -4 + 0.08f * (db * 10f),
                0.08f
            );
            wy = Mathf.Lerp(wave.transform.position.y, -10 + 0.08f * (db * 10f), 0.08f);

        }

        if (movePlayerLeft)
        {
            x = player.transform.position.x - World.instance.movement * Time.deltaTime * fallbackSpeed;
        }

        player.GetComponent<Rigidbody2D>().MovePosition(new Vector2(x, y));
        wave.transform.position = new Vector3(x, wy, wave.transform.position.z);

    }


    void updatePlayer(float dbValue)
    {
        // With the +20 offset, any reading above -20 dB counts as sound in FixedUpdate.
        db = dbValue + 20;
    }

    void AddNewPoint(float pitch)
    {
        if (positions.Count >= iMaxPositions)
        {
            positions.Clear();
        }

        positions.Add(new Vector3(positions.Count * 10, pitch / 10));

        linerenderer.numPositions = positions.Count;


        linerenderer.SetPositions(positions.ToArray());

    }

}
