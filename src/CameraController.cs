/*
 * A camera that slides right one 300-unit step per Organize phase and to x = 1200 on game over,
 * sets a random game-over caption, and offers P/O time-scale keys.
 */
using UnityEngine;
using InControl;
using System;


public class CameraController : GameBehaviour {
    public Transform target;

    private Vector3 vel;
    public TextMesh gameOverText;

    private int completedStages;

    void Start() {
        var things = new string[] {
            "your mama",
            "united nations",
            "vaping",
            "monsanto",
            "free trade",
            "life",
            "anime",
            "cheap lager",
            "gangsta rap",
        };
        gameOverText.text = things[UnityEngine.Random.Range(0, things.Length)] + " is\nthe ultimate cult";
    }

    void LateUpdate() {
        if (Input.GetKeyDown(KeyCode.P)) {
            // Each P press adds 1 to the time scale, and O resets it to normal speed; LateUpdate
            // runs in every game state.
            Time.timeScale += 1f;
        }
        if (Input.GetKeyDown(KeyCode.O)) {
            Time.timeScale = 1f;
        }
    }

    public override void StartCoreOrganize() {
        // Counts Organize starts, not stages cleared: the first Organize already targets x = 300,
        // and a Flee that keeps the same stage still moves the camera on.
        completedStages++;
    }

    protected override void UpdateCoreOrganize() {
        transform.position = Vector3.MoveTowards(transform.position, new Vector3(completedStages * 300f, transform.position.y, transform.position.z), Time.deltaTime * 64f);
    }

    protected override void UpdateGameOver() {
        transform.position = Vector3.MoveTowards(transform.position, new Vector3(1200f, transform.position.y, transform.position.z), Time.deltaTime * 64f);
    }
}
