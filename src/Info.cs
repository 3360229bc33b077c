/*
 * Draws an info logo in the bottom-right corner, faint unless hovered. Clicking it shows the about
 * image above it, and any other click hides the image.
 */
using UnityEngine;

public class Info : MonoBehaviour {
	
	public Texture2D logoInfo;
	public Texture2D about;
	
	private bool mostrando = false;
	
	void OnGUI() {
		Rect posLogo = new Rect(Screen.width - logoInfo.width - 7, Screen.height - logoInfo.height - 7, logoInfo.width, logoInfo.height);
		
		Color colorPlano = new Color(1, 1, 1, 0.2f);
		Color colorSobre = Color.white;
		
		Vector2 m = Input.mousePosition;
		// Mouse y counts from the bottom but GUI rects count from the top, so flip y.
		m.y = Screen.height - m.y;
		
		if(posLogo.Contains(m)) {
			GUI.color = colorSobre;
		}
		else {
			GUI.color = colorPlano;
		}
		
		GUI.DrawTexture(posLogo, logoInfo);
		
		// Closing comes before opening, so a click on the logo while the image is shown keeps it
		// shown.
		if(Input.GetMouseButtonDown(0) && mostrando) {
			mostrando = false;	
		}
		if(Input.GetMouseButtonDown(0) && posLogo.Contains(m)) {
			mostrando = true;
		}
		
		GUI.color = Color.white;
		
		if(mostrando) {
			Rect posAbout = new Rect(Screen.width - about.width - 7, Screen.height - logoInfo.height - about.height - 7, about.width, about.height);
			GUI.DrawTexture(posAbout, about);
		}
	}
}
