/*
 * In a web player, flags the build when the loaded file name or the page address (compared
 * case-insensitively) differs from fixed values. Update then disables Camara and Animacion every
 * frame, and OnGUI shows the address.
 */
using UnityEngine;

public class Seguridad : MonoBehaviour {

	private bool isPirated;

	void Start () {
		if(Application.isWebPlayer) {
			if(Application.srcValue != "prusa.unity3d") {
				isPirated = true;
			}
			 
			 if(string.Compare(Application.absoluteURL, "http://www.viewer-host.example/Prusa3/prusa.unity3d", true) != 0) {
				isPirated = true;
			}
			
			if(isPirated) {
				print("Pirated web player");
			}
		}
	}
	
	void Update () {
		if(isPirated) {
			GetComponent<Camara>().enabled = false;
			GetComponent<Animacion>().enabled = false;
		}
	}
	
	void OnGUI() {
		GUI.color = Color.black;
		if(isPirated) {
			GUI.Label(new Rect(0, 0, 500, 300), Application.absoluteURL);	
		}
	}
}
