/*
 * Shows a dimmed overlay and its children when the screen orientation does not match the landscape
 * setting, and destroys the object once it does. Start checks once, destroying the object at once
 * if the orientation already matches; otherwise Update keeps checking each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartupRotator : MonoBehaviour {

  
    public bool landscape = false;

    bool needsFlip = false;

    void Start () {

        needsFlip = !testOrientation();

        if (needsFlip) {
            // The overlay is black at 75 percent opacity.
            GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.75f);
            for (int i=0; i<transform.childCount; i++) {
                transform.GetChild(i).gameObject.SetActive(true);
            }
        }
        else {
            Destroy(this.gameObject);
        }
	}

    bool testOrientation() {
        if (landscape) {
            // Landscape is accepted alongside LandscapeLeft and LandscapeRight.
            if (Screen.orientation == ScreenOrientation.LandscapeLeft ||
                Screen.orientation == ScreenOrientation.LandscapeRight ||
                Screen.orientation == ScreenOrientation.Landscape) {
                return true;

            }
            else {
                return false;
            }
        }
        else {
            // Any orientation other than the two portrait values fails the portrait check.
            if (Screen.orientation == ScreenOrientation.Portrait ||
                Screen.orientation == ScreenOrientation.PortraitUpsideDown) {
                return true;
            }
            else {
                return false;
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
		if (needsFlip && testOrientation()) {
            needsFlip = false;
            // needsFlip is cleared first so the destroy is requested only once.
            Destroy(this.gameObject);			
		}
	}
}
