/*
 * Steps through an assembly sequence of the child parts of `impresora`, one step at a time,
 * animating each step's parts into place and moving the camera to a view chosen for that step.
 * `estadoActual` is the shared clock: a whole number means the model rests at that step, and a
 * fraction means a transition is running. Button presses in OnGUI call CambioEstado, which nudges
 * the value off the integer and hands Camara a framing target. FixedUpdate then waits out
 * `espera`, slides the parts of the next step between their offset and final positions over
 * `tiempoTransicion`, and snaps to the integer. ActualizaVisibilidades decides which parts render,
 * where they sit and which are isolated, and OnGUI also draws the slider and the thumbnails for
 * each step.
 */
using UnityEngine;
using System.Collections.Generic;

public class Animacion : MonoBehaviour {

	public GameObject impresora;
	/// <summary>
	/// Number of steps; the slider runs from 0 to nEstados - 1, and Start adds exactly this many
	/// camera entries, one per step.
	/// </summary>
	int nEstados = 54;
	List<GameObject> partes;
	/// <summary>
	/// Each entry is an inclusive [first, last] range of steps; while the current step is inside a
	/// range, parts whose step lies outside it are isolated. Only the first matching range in list
	/// order is used.
	/// </summary>
	List<int[]> aislados;
	/// <summary>
	/// centros, eulers and distancias are parallel lists indexed by target step: the camera looks
	/// at centros[i] with rotation eulers[i] from distancias[i] away.
	/// </summary>
	List<Vector3> centros;
	List<Vector3> eulers;
	List<float> distancias;
	public float tiempoTransicion = 0.5f;
	/// <summary>
	/// For each step, maps every distinct thumbnail texture of that step's parts to how many parts
	/// share it; the count becomes the "Nx" badge.
	/// </summary>
	private Dictionary<int,Dictionary<Texture2D,int>> texturas;
	
	void Start () {
		// Obtener partes
		partes = new List<GameObject>();
		// Only direct children carrying PropiedadesAnimacion become animated parts; grandchildren
		// and children without the component are ignored.
		for (int i = 0 ; i < impresora.transform.childCount; i++) {
			GameObject go = impresora.transform.GetChild(i).gameObject;
			PropiedadesAnimacion pa = go.GetComponent<PropiedadesAnimacion>();
			if (pa != null) {
				partes.Add(go);
			}
		}
		// Cargar aislados
		aislados = new List<int[]>();
		// Order matters because ActualizaVisibilidades stops at the first match: at rest on step
		// 40, {38, 42} wins over {38, 48}; at rest on 44 only {38, 48} applies; advancing from 44,
		// {45, 46} matches first because 44 + 1 >= 45.
		aislados.Add(new int[]{5, 8});
		aislados.Add(new int[]{13, 13});
		aislados.Add(new int[]{15, 15});
		aislados.Add(new int[]{17, 18});
		aislados.Add(new int[]{20, 21});
		aislados.Add(new int[]{22, 22});
		aislados.Add(new int[]{24, 25});
		aislados.Add(new int[]{38, 42});
		aislados.Add(new int[]{45, 46});
		aislados.Add(new int[]{38, 48});
		// Cargar valores para la cámara
		centros = new List<Vector3>();
		eulers = new List<Vector3>();
		distancias = new List<float>();
		// Entry i, counting from zero, is the view for step i; 54 entries are added, matching
		// nEstados, so CambioEstado can index them by target step.
		centros.Add(new Vector3(0.4107908f,2.193365f,2.558175f));
		eulers.Add(new Vector3(20.60001f,245.6f,0));
		distancias.Add(33.33334f);
		centros.Add(new Vector3(0.4107908f,2.193365f,2.558175f));
		eulers.Add(new Vector3(20.60001f,245.6f,0));
		distancias.Add(33.33334f);
		centros.Add(new Vector3(0.4107908f,2.193365f,2.558175f));
		eulers.Add(new Vector3(20.60001f,245.6f,0));
		distancias.Add(33.33334f);
		centros.Add(new Vector3(0.4107908f,2.193365f,2.558175f));
		eulers.Add(new Vector3(20.60001f,245.6f,0));
		distancias.Add(33.33334f);
		centros.Add(new Vector3(0.4107908f,2.193365f,2.558175f));
		eulers.Add(new Vector3(20.60001f,245.6f,0));
		distancias.Add(33.33334f);
		centros.Add(new Vector3(0.1975968f,0.9032437f,3.942795f));
		eulers.Add(new Vector3(35.6f,220.0001f,0));
		distancias.Add(23.14814f);
		centros.Add(new Vector3(0.1975968f,0.9032437f,3.942795f));
		eulers.Add(new Vector3(35.6f,220.0001f,0));
		distancias.Add(23.14814f);
		centros.Add(new Vector3(0.1975968f,0.9032437f,3.942795f));
		eulers.Add(new Vector3(35.6f,220.0001f,0));
		distancias.Add(23.14814f);
		centros.Add(new Vector3(0.1975968f,0.9032437f,3.942795f));
		eulers.Add(new Vector3(35.6f,220.0001f,0));
		distancias.Add(23.14814f);
		centros.Add(new Vector3(0.1975968f,0.9032437f,3.942795f));
		eulers.Add(new Vector3(35.6f,220.0001f,0));
		distancias.Add(23.14814f);
		centros.Add(new Vector3(0.3094994f,5.921195f,1.421011f));
		eulers.Add(new Vector3(17.39997f,308.4002f,0));
		distancias.Add(41.2042f);
		centros.Add(new Vector3(0.01470697f,1.905664f,-5.34981f));
		eulers.Add(new Vector3(24.00006f,331.4005f,0));
		distancias.Add(13.61984f);
		centros.Add(new Vector3(0.01470697f,1.905664f,-5.34981f));
		eulers.Add(new Vector3(24.00006f,331.4005f,0));
		distancias.Add(13.61984f);
		centros.Add(new Vector3(-0.7632561f,1.259682f,7.322834f));
		eulers.Add(new Vector3(23.80002f,332,0));
		distancias.Add(5.159781f);
		centros.Add(new Vector3(-0.7632561f,1.259682f,7.322834f));
		eulers.Add(new Vector3(24.00002f,332.1999f,0));
		distancias.Add(5.159781f);
		centros.Add(new Vector3(-0.176008f,1.497068f,3.192729f));
		eulers.Add(new Vector3(-19.79997f,336.4001f,0));
		distancias.Add(26.62334f);
		centros.Add(new Vector3(-0.176008f,1.497068f,3.192729f));
		eulers.Add(new Vector3(24.39963f,215.6002f,0));
		distancias.Add(15.40702f);
		centros.Add(new Vector3(-0.176008f,1.497068f,3.192729f));
		eulers.Add(new Vector3(24.39963f,215.6002f,0));
		distancias.Add(15.40702f);
		centros.Add(new Vector3(-0.176008f,1.497068f,3.192729f));
		eulers.Add(new Vector3(24.39963f,215.6002f,0));
		distancias.Add(15.40702f);
		centros.Add(new Vector3(-0.176008f,1.497068f,3.192729f));
		eulers.Add(new Vector3(24.39963f,215.6002f,0));
		distancias.Add(15.40702f);
		centros.Add(new Vector3(-0.8366508f,7.283464f,0.6622291f));
		eulers.Add(new Vector3(-8.123217f,205.2299f,0));
		distancias.Add(34.33686f);
		centros.Add(new Vector3(-0.8366508f,7.283464f,0.6622291f));
		eulers.Add(new Vector3(-8.123217f,205.2299f,0));
		distancias.Add(34.33686f);
		centros.Add(new Vector3(-7.600822f,7.45505f,1.677422f));
		eulers.Add(new Vector3(20.90548f,244.2093f,0));
		distancias.Add(6.11999f);
		centros.Add(new Vector3(-7.600822f,7.45505f,1.677422f));
		eulers.Add(new Vector3(20.90548f,244.2093f,0));
		distancias.Add(6.11999f);
		centros.Add(new Vector3(-0.8366499f,6.588909f,1.342779f));
		eulers.Add(new Vector3(20.34891f,217.3537f,0));
		distancias.Add(29.93432f);
		centros.Add(new Vector3(-0.8366499f,6.588909f,1.342779f));
		eulers.Add(new Vector3(20.34891f,217.3537f,0));
		distancias.Add(29.93432f);
		centros.Add(new Vector3(-0.7834063f,6.272312f,1.373175f));
		eulers.Add(new Vector3(8.348916f,199.5536f,0));
		distancias.Add(35.92117f);
		centros.Add(new Vector3(-0.9090365f,5.746584f,1.630888f));
		eulers.Add(new Vector3(26.3489f,178.7537f,0));
		distancias.Add(35.92117f);
		centros.Add(new Vector3(-0.9090409f,5.746584f,1.630888f));
		eulers.Add(new Vector3(26.14892f,178.7537f,0));
		distancias.Add(35.92117f);
		centros.Add(new Vector3(-0.9090409f,5.746584f,1.630888f));
		eulers.Add(new Vector3(26.14892f,178.7537f,0));
		distancias.Add(35.92117f);
		centros.Add(new Vector3(-0.9090409f,5.746584f,1.630888f));
		eulers.Add(new Vector3(26.14892f,178.9537f,0));
		distancias.Add(35.92117f);
		centros.Add(new Vector3(-0.9090409f,5.746584f,1.630888f));
		eulers.Add(new Vector3(26.14892f,178.9537f,0));
		distancias.Add(35.92117f);
		centros.Add(new Vector3(-0.03520121f,12.41783f,2.31842f));
		eulers.Add(new Vector3(3.948963f,181.9537f,0));
		distancias.Add(24.11264f);
		centros.Add(new Vector3(-0.03520121f,12.41783f,2.31842f));
		eulers.Add(new Vector3(4.348947f,181.5537f,0));
		distancias.Add(24.11264f);
		centros.Add(new Vector3(5.367174f,5.943656f,-0.3143668f));
		eulers.Add(new Vector3(19.14896f,227.9537f,0));
		distancias.Add(16.7449f);
		centros.Add(new Vector3(5.367174f,5.943656f,-0.3143668f));
		eulers.Add(new Vector3(19.14896f,227.9537f,0));
		distancias.Add(16.7449f);
		centros.Add(new Vector3(-0.7210258f,6.650313f,-0.786887f));
		eulers.Add(new Vector3(-1.05107f,138.5538f,0));
		distancias.Add(16.7449f);
		centros.Add(new Vector3(-2.4957f,6.570467f,0.3231707f));
		eulers.Add(new Vector3(3.349032f,32.15377f,0));
		distancias.Add(16.7449f);
		centros.Add(new Vector3(-2.495774f,6.570451f,0.3232163f));
		eulers.Add(new Vector3(18.34902f,215.5536f,0));
		distancias.Add(16.7449f);
		centros.Add(new Vector3(-2.162101f,8.024284f,3.21068f));
		eulers.Add(new Vector3(21.14907f,119.1537f,0));
		distancias.Add(9.690331f);
		centros.Add(new Vector3(-2.283894f,8.911832f,1.148485f));
		eulers.Add(new Vector3(-19.25093f,210.7538f,0));
		distancias.Add(16.7449f);
		centros.Add(new Vector3(-2.283894f,8.911832f,1.148485f));
		eulers.Add(new Vector3(-19.25093f,210.7538f,0));
		distancias.Add(16.7449f);
		centros.Add(new Vector3(-2.907928f,7.489568f,2.298505f));
		eulers.Add(new Vector3(17.74907f,221.1536f,0));
		distancias.Add(11.6284f);
		centros.Add(new Vector3(-2.162101f,8.024284f,3.21068f));
		eulers.Add(new Vector3(21.14907f,119.1537f,0));
		distancias.Add(9.690331f);
		centros.Add(new Vector3(-2.907928f,7.489568f,2.298505f));
		eulers.Add(new Vector3(17.94907f,220.9537f,0));
		distancias.Add(11.6284f);
		centros.Add(new Vector3(-2.162101f,8.024284f,3.21068f));
		eulers.Add(new Vector3(10.34909f,34.5537f,0));
		distancias.Add(9.690331f);
		centros.Add(new Vector3(-2.162101f,8.024284f,3.21068f));
		eulers.Add(new Vector3(10.34909f,34.5537f,0));
		distancias.Add(9.690331f);
		centros.Add(new Vector3(-2.162101f,8.024284f,3.21068f));
		eulers.Add(new Vector3(59.34909f,58.15591f,0));
		distancias.Add(9.690331f);
		centros.Add(new Vector3(-2.162101f,8.024284f,3.21068f));
		eulers.Add(new Vector3(59.34908f,58.35368f,0));
		distancias.Add(9.690331f);
		centros.Add(new Vector3(-2.162101f,8.024284f,3.21068f));
		eulers.Add(new Vector3(-2.450851f,182.9613f,0));
		distancias.Add(9.690331f);
		centros.Add(new Vector3(3.296763f,7.064661f,2.895073f));
		eulers.Add(new Vector3(-0.05082947f,227.9536f,0));
		distancias.Add(9.690331f);
		centros.Add(new Vector3(6.377543f,4.31058f,3.9606f));
		eulers.Add(new Vector3(26.74917f,220.3536f,0));
		distancias.Add(8.075281f);
		centros.Add(new Vector3(4.613103f,2.082827f,-0.6476781f));
		eulers.Add(new Vector3(6.749132f,246.7537f,0));
		distancias.Add(8.075281f);
		centros.Add(new Vector3(0,6,0));
		eulers.Add(new Vector3(17,229,0));
		distancias.Add(40f);
		
		
		
		// Cargar estado inicial
		estadoActual = 0;
		// Starting at rest on step 0 with avanzando false shows only step-0 parts and moves every
		// later part to its offset position.
		avanzando = false;
		ActualizaVisibilidades();
		
		// Cargar thumbnails y ordenar
		texturas = new Dictionary<int, Dictionary<Texture2D, int>>();
		// Every step gets an empty dictionary first so OnGUI can read texturas[anterior] and
		// texturas[posterior] even for steps without thumbnails.
		for (int i = 0 ; i < nEstados ; i++) {
			texturas[i] = new Dictionary<Texture2D, int>();
		}
		foreach (GameObject go in partes) {
			PropiedadesAnimacion pa = go.GetComponent<PropiedadesAnimacion>();
			if (pa.thumbnail != null) {
				AddTextura(pa.estado, pa.thumbnail);
			}
		}
		
		estilo = new GUIStyle();
		estilo.font = font;
	}
	
	/// <summary>
	/// Counts one more part of `estado` using `textura`; an estado outside 0..nEstados-1 has no
	/// entry and is dropped.
	/// </summary>
	private void AddTextura(int estado, Texture2D textura) {
		if (texturas.ContainsKey(estado)) {
			if (texturas[estado].ContainsKey(textura)) {
				texturas[estado][textura]++;
			} else {
				texturas[estado].Add(textura, 1);
			}
		}
	}
	
	public AnimationCurve curva;
	float tiempo = 0;
	float espera = 0;
	public AnimationCurve curvaIconos;
	public Font font;
	private GUIStyle estilo;
	public GUISkin skin;
	private GameObject mostrar = null;
	public Texture2D texSiguiente;
	public Texture2D texAnterior;
	/// <summary>
	/// Switches which part is highlighted: the previous one is unmarked, the new one marked, and
	/// null just clears it. Passing the part already shown returns early, so Marcar is not called
	/// twice.
	/// </summary>
	public void Muestra(GameObject go) {
		if (go == mostrar) return;
		if (go == null && mostrar != null) {
			mostrar.GetComponent<PropiedadesAnimacion>().DesMarcar();
		}
		if (go != null) {
			if (mostrar != null) mostrar.GetComponent<PropiedadesAnimacion>().DesMarcar();
			go.GetComponent<PropiedadesAnimacion>().Marcar();
		} 
		mostrar = go;
	}
	
	void OnGUI() {
		GUI.skin = skin;
		// Botón atrás
		if (estadoActual >= 1) {
			if (GUI.Button(new Rect(5, Screen.height - 46, 60, 40), texAnterior)) {
				// Mid-transition, the value first drops to the whole step below and its parts are
				// laid out, then the back step runs from there; pressing back at 4.3 settles on 4
				// and then animates towards 3.
				if (estadoActual == (int)estadoActual) {
					CambioEstado(false);
				} else {
					estadoActual = Mathf.Floor(estadoActual);
					ActualizaVisibilidades();
					CambioEstado(false);
				}
			}
		}
		// Botón siguiente
		if (estadoActual <= nEstados - 2) {
			if (GUI.Button(new Rect(70, Screen.height - 46, 60, 40), texSiguiente)) {
				if (estadoActual == (int)estadoActual) {
					CambioEstado(true);
				} else {
					// Mid-transition forward, the value is rounded up and every part is put at its
					// final position so an interrupted animation does not leave a part half-way;
					// 4.3 becomes 5 and then moves on towards 6.
					estadoActual = Mathf.Ceil(estadoActual);
					foreach (GameObject go in partes) {
						PropiedadesAnimacion pa = go.GetComponent<PropiedadesAnimacion>();
						go.transform.position = pa.posFin;
					}
					CambioEstado(true);
				}
			}
		}
		// Barra estados
		Rect rect = new Rect(135, Screen.height-36, Screen.width-190, 40);
		// GUI coordinates start at the top-left while Input.mousePosition starts at the
		// bottom-left, so y is flipped before testing against the slider rect.
		Vector2 mousePos = Input.mousePosition;
		mousePos.y = Screen.height - mousePos.y;
		// Dragging truncates to a whole step, so 12.7 lands on 12.
		float val = GUI.HorizontalSlider(rect, estadoActual, 0, nEstados - 1);
		if (val != estadoActual) {
			// Either way the step landed on is shown at rest: its own parts and its own isolation.
			avanzando = false;
			estadoActual = (int)val;
			ActualizaVisibilidades();
		}
		// The hit area is widened by 10 pixels above and below the slider; while the pointer is
		// inside it or the slider moved this frame, Camara is switched off so the drag does not
		// also move the view.
		rect.height += 20;
		rect.y -= 10;
		if (rect.Contains(mousePos) || val != estadoActual) {
			GetComponent<Camara>().activa = false;
		} else {
			GetComponent<Camara>().activa = true;
		}
		
		// Mostrar miniaturas
		int anterior = (int)Mathf.Floor(estadoActual);
		int posterior = (int)Mathf.Ceil(estadoActual);
		int w = 128, h = 128;
		// A fraction strictly between 0 and 0.5 cross-fades: the previous step's thumbnails slide
		// left and fade while the next step's slide in from the right. At 4.1 the outgoing set
		// uses curvaIconos(0.2) and the incoming set curvaIconos(0.8); at 4.25 both use
		// curvaIconos(0.5). At a whole step or a fraction of 0.5 or more, only the ceiling step's
		// set is drawn, which at rest is the current step.
		if ((estadoActual - (int)estadoActual > 0) && (estadoActual - (int)estadoActual < 0.5f)) {
			// Mostrar la anterior
			float alpha = (estadoActual - anterior) * 2;
			alpha = curvaIconos.Evaluate(alpha);
			float x = Screen.width-w-10, y = 10;
			foreach (KeyValuePair<Texture2D, int> par in texturas[anterior]) {
				GUI.color = new Color(1,1,1,(1-alpha));
				GUI.DrawTexture(new Rect(x-w*alpha,y,w,w), par.Key);
				// The badge appears only when two or more parts of the step share the texture, and
				// it is drawn near the thumbnail's top-right corner.
				if (par.Value > 1) {
					GUI.color = new Color(0.8980392f,0.078431375f,0,(1-alpha));
					string num = par.Value.ToString() + "x";
					Vector2 size = estilo.CalcSize(new GUIContent(num));
					GUI.Label(new Rect(x+w-size.x-12-w*alpha,y+6,size.x,20), num, estilo);
				}
				y += h+5;
			}
			alpha = 1-(estadoActual-anterior)*2;
			alpha = curvaIconos.Evaluate(alpha);
			// Both sets start at y = 10 and stack downward with a 5-pixel gap, so they overlap in
			// the same column during the cross-fade.
			x = Screen.width-w-10; y = 10;
			estilo.normal.textColor = new Color(0.39215687f,0.4627451f,0.5294118f);
			foreach (KeyValuePair<Texture2D, int> par in texturas[posterior]) {
				GUI.color = new Color(1,1,1,(1-alpha));
				GUI.DrawTexture(new Rect(x+w*alpha,y,w,w), par.Key);
				if (par.Value > 1) {
					GUI.color = new Color(0.8980392f,0.078431375f,0,(1-alpha));
					string num = par.Value.ToString() + "x";
					Vector2 size = estilo.CalcSize(new GUIContent(num));
					GUI.Label(new Rect(x+w-size.x-12+w*alpha,y+6,size.x,20), num, estilo);
				}
				y += h+5;
			}
		} else {
			// Mostrar la posterior
			float x = Screen.width-w-10, y = 10;
			foreach (KeyValuePair<Texture2D, int> par in texturas[posterior]) {
				GUI.color = Color.white;
				GUI.DrawTexture(new Rect(x,y,w,w), par.Key);
				if (par.Value > 1) {
					GUI.color = new Color(0.8980392f,0.078431375f,0,1);
					string num = par.Value.ToString() + "x";
					Vector2 size = estilo.CalcSize(new GUIContent(num));
					GUI.Label(new Rect(x+w-size.x-12,y+6,size.x,20), num, estilo);
				}
				y += h+5;
			}
		}
		GUI.color = Color.white;
		
		// Descripción
		if (mostrar != null) {
			// The highlighted part's thumbnail is drawn in the top-left corner.
			PropiedadesAnimacion pa = mostrar.GetComponent<PropiedadesAnimacion>();
			if (pa.thumbnail != null) {
				GUI.DrawTexture(new Rect(10,10,w,h),pa.thumbnail);
			}
		}
		
	}
	
	/// <summary>
	/// Pushes the value just off the integer, up by 0.01 or down by 0.0001, so FixedUpdate sees a
	/// transition, and sends the camera to the target step's view. Advancing from 5 gives 5.01 and
	/// view 6; going back gives 4.9999, whose (int) is 4, and +1 then -1 selects view 4.
	/// </summary>
	private void CambioEstado(bool avanzar) {
		Muestra(null);
		avanzando = avanzar;
		tiempo = 0;
		if (avanzando) {
			estadoActual += 0.01f;
		} else {
			estadoActual -= 0.0001f;
		}
		// Camara
		int cam = (int)estadoActual + 1;
		if (!avanzar) cam--;
		Camara c = GetComponent<Camara>();
		if (cam < centros.Count) {
			// The main camera's angles are set only long enough to read the forward vector for the
			// target rotation and are then restored, so the camera does not jump; pos is where the
			// camera will end up.
			Vector3 antes = Camera.main.transform.eulerAngles;
			Camera.main.transform.eulerAngles = eulers[cam];
			Vector3 pos = centros[cam] - Camera.main.transform.forward*distancias[cam];
			Camera.main.transform.eulerAngles = antes;
			float d = (pos - Camera.main.transform.position).magnitude;
			// The duration grows with the square root of the travel distance: 16 units gives 1
			// second and 64 gives 2. The same value becomes espera, so FixedUpdate holds the parts
			// still until the camera arrives.
			d = Mathf.Sqrt(d)  / 4;
			c.Encuadrar(centros[cam], eulers[cam], distancias[cam], d);
			espera = d;
			// With almost no camera travel, an advance shows the incoming step's parts now instead
			// of after the wait; going back leaves visibility to the refresh at the end of the
			// transition in FixedUpdate.
			if (d < 0.001f) {// No se van a lanzar el fixedupdate
				if (avanzar) {
					ActualizaVisibilidades();
				}
			}
		} else {
			// For a view past the last entry, the camera stays put and the part animation can
			// start on the next tick.
			espera = 0;
		}
	}
	
	/// <summary>
	/// First resets every part's visibility, position and isolation from estadoActual, then applies
	/// the first range in aislados that matches. When advancing, a range also matches once the step
	/// being animated in (estadoActual + 1) reaches its start, so isolation is in place before that
	/// step's parts arrive.
	/// </summary>
	private void ActualizaVisibilidades() {
		foreach(GameObject go in partes) {
			PropiedadesAnimacion pa = go.GetComponent<PropiedadesAnimacion>();
			ActualizaObjeto(go, pa);
			pa.DesAislar();
		}
		foreach (int[] valores in aislados) {
			if (avanzando) {
				if (estadoActual+1 >= valores[0] && estadoActual <= valores[1]) {// +1 por si se está animando hacia este estado
					foreach(GameObject go in partes) {
						PropiedadesAnimacion pa = go.GetComponent<PropiedadesAnimacion>();
						if (pa.estado < valores[0] || pa.estado > valores[1]) {
							// Ponlo transparente
							pa.Aislar();
						}
					}
					break;
				}
			} else {// En retroceso no importa estadoActual+1, ya que no se va a renderizar estadoActual+1
				if (estadoActual >= valores[0] && estadoActual <= valores[1]) {
					foreach(GameObject go in partes) {
						PropiedadesAnimacion pa = go.GetComponent<PropiedadesAnimacion>();
						if (pa.estado < valores[0] || pa.estado > valores[1]) {
							// Ponlo transparente
							pa.Aislar();
						}
					}
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// When advancing, parts up to one step ahead render so the incoming step is visible at its
	/// offset start; when going back, only parts up to the current value render. A part of a later
	/// step than estadoActual goes to posFin + desplazamiento, and any other part goes to posFin.
	/// At 4.01 while advancing, a step-5 part is rendered and offset, and a step-6 part is hidden.
	/// </summary>
	private void ActualizaObjeto(GameObject go, PropiedadesAnimacion pa) {
		if (avanzando) {
			if (pa.estado <= estadoActual+1) {// +1 para evitar discontinuidad hasta que alcance el estado
				go.renderer.enabled = true;
			} else {
				go.renderer.enabled = false;
			}
		} else {
			if (pa.estado <= estadoActual) {
				go.renderer.enabled = true;
			} else {
				go.renderer.enabled = false;
			}
		}
		if (pa.estado > estadoActual) {
			go.transform.position = pa.posFin+pa.desplazamiento;
		} else {
			go.transform.position = pa.posFin;
		}
	}
	
	float estadoActual;
	/// <summary>
	/// Direction of the last step change; it stays set after a transition ends and decides which
	/// parts ActualizaVisibilidades and ActualizaObjeto render.
	/// </summary>
	bool avanzando;
	
	void FixedUpdate() {
		// Nothing else runs while the camera is still moving; when the wait runs out during an
		// advance, the incoming parts appear at their offset positions just before they start
		// moving.
		if (espera > 0) {
			espera -= Time.fixedDeltaTime;
			if (espera <= 0 && avanzando) {// Activar la vista en este momento
				ActualizaVisibilidades();
			}
			return;// Esperar hasta que la cámara recupere el estado inicial (si se acaba de mandar cambiar de estado)
		}
		
		// At rest with avanzando false, the layout is refreshed on every tick, which also applies
		// a slider jump. After an advance completes nothing is redone, so the step keeps the
		// layout chosen when the camera arrived.
		bool completo = estadoActual == (int)estadoActual;
		if (completo) {
			if (!avanzando) { // Primer frame en nuevo estado
				ActualizaVisibilidades();
			}
			return;
		}
		
		int entero = (int)estadoActual;
		tiempo += Time.fixedDeltaTime;
		// Once tiempoTransicion has passed, the value snaps to the whole step; with
		// tiempoTransicion at zero or below this happens on the first tick, before the division
		// below. Going back, the layout is refreshed while the value is still fractional, so the
		// parts of the step being left end hidden and offset.
		if (tiempo > tiempoTransicion) {
			if (avanzando) {// Asumimos velocidad constante
				estadoActual = entero+1;
			} else {
				ActualizaVisibilidades();
				estadoActual = entero;
			}
			return;
		}
		
		// posEstado runs from 0 to 1 forward and from 1 to 0 backward; with tiempoTransicion 0.5
		// and tiempo 0.1 it is 0.2 forward or 0.8 back, giving 4.2 or 4.8 between steps 4 and 5.
		float posEstado = tiempo / tiempoTransicion;
		if  (!avanzando) posEstado = 1 - posEstado;
		
		foreach(GameObject go in partes) {
			PropiedadesAnimacion pa = go.GetComponent<PropiedadesAnimacion>();
			// Only the parts of step entero + 1 move, along curva from the offset position to
			// posFin; going back they travel the same path in reverse.
			if (pa.estado == (int)estadoActual+1) {
				Vector3 origen = pa.posFin+pa.desplazamiento;
				Vector3 objetivo = pa.posFin;
				go.transform.position = Vector3.Lerp(origen, objetivo, curva.Evaluate(posEstado));
			}
		}
		// Writing the value back keeps it fractional, which drives the thumbnail cross-fade in
		// OnGUI and the branch taken on the next tick.
		estadoActual = entero + posEstado;
	}
}
