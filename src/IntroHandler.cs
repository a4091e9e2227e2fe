/*
 * Plays a timed intro sequence. The team logo fades in at start. After logoDelay seconds it fades
 * out with a sound. After a second delay the game logo replaces it, and after a third delay a new
 * scene loads.
 */
using UnityEngine;

public class IntroHandler : MonoBehaviour {

    public GameObject teamLogo;
    public GameObject gameLogo;
    public float logoDelay;
    private float logoInterval = 0.0f;

    private bool startFading = false;
    private bool okToStart = false;
    private bool finalCountdown = false;

    public AudioClip ding;
    public AudioClip chorus;

	void Start () {
        teamLogo.GetComponent<Animator>().SetTrigger("fade_in");
	}
	
	// Update is called once per frame
	void Update () {
        logoInterval += Time.deltaTime;
        if (logoInterval > logoDelay && !startFading && !finalCountdown) {
            logoInterval = 0.0f;
            startFading = true;
            teamLogo.GetComponent<Animator>().SetTrigger("fade_out");
            this.gameObject.GetComponent<AudioSource>().PlayOneShot(ding);
        }
        // This cannot run in the same frame as the block above, because that block has just reset
        // logoInterval to zero.
        if (logoInterval > logoDelay && startFading && !finalCountdown) {
            logoInterval = 0.0f;
            teamLogo.SetActive(false);
            gameLogo.SetActive(true);
            finalCountdown = true;
        }


        if (gameLogo.activeSelf && logoInterval > logoDelay && finalCountdown) {
            Application.LoadLevel("asdf");
        }
    }
}
