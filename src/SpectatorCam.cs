/*
 * Points a Kart_Camera at one of the objects tagged Spectated and circles it. The tag search
 * repeats each frame until at least one object is found. The Submit input moves to the next
 * object, with currentSpec wrapping to 0 past the end, unless locked is set. RandomSort moves
 * along the same index on a timer.
 */
using UnityEngine;

[System.Serializable]
public class SpectatorCam : MonoBehaviour {

    public GameObject[] specObjects;
    public int currentSpec;

    private Vector3 velocity;
    CurrentGameData gd;
    InputManager im;

    [HideInInspector]
    public bool locked;

    virtual public void Start() {
        gd = (CurrentGameData )GameObject.Find("GameData").GetComponent(typeof(CurrentGameData));
        im = (InputManager )GameObject.Find("GameData").GetComponent(typeof(InputManager));

    }
    virtual public System.Collections.IEnumerator RandomSort() {
        while (true) {
            // The integer Random.Range waits a whole number of seconds from 5 to 19.
            yield return new WaitForSeconds(Random.Range(5, 20));
            currentSpec++;
            if (currentSpec >= specObjects.Length)
                currentSpec = 0;
        }
    }

    virtual public void Update() {
        if (specObjects == null || specObjects.Length==0)
        {
		    // The camera stays off until the search finds something.
		    specObjects = GameObject.FindGameObjectsWithTag("Spectated");
            ((Kart_Camera )transform.GetComponent(typeof(Kart_Camera))).enabled = false;
        }
        else {
            ((Kart_Camera )transform.GetComponent(typeof(Kart_Camera))).enabled = true;

            ((Kart_Camera )transform.GetComponent(typeof(Kart_Camera))).Target = specObjects[currentSpec].transform;

            if (!locked) {
                // This advances once per frame for as long as the input is nonzero.
                if (im.c[0].GetInput("Submit")!=0) {
                    currentSpec++;
                    if (currentSpec >= specObjects.Length)
                        currentSpec = 0;
                }
            }
            ((Kart_Camera )transform.GetComponent(typeof(Kart_Camera))).Angle = ((Kart_Camera )transform.GetComponent(typeof(Kart_Camera))).Angle + Time.deltaTime*20;
            // The orbit angle grows by 20 degrees per second and resets to 0 after passing 360.
            if (((Kart_Camera )transform.GetComponent(typeof(Kart_Camera))).Angle > 360)
                ((Kart_Camera )transform.GetComponent(typeof(Kart_Camera))).Angle = 0;
        }
    }
}
