using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public GameObject panel;

    // Use this for initialization
    void Start ()
    {

	}

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Plays the default clip of the Animation component, which the panel must have.
    /// </summary>
    public void StartPanelAnimation()
    {
        Animation anim = panel.GetComponent<Animation>();
        anim.Play();
    }
}
