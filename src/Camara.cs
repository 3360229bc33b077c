/*
 * Orbits the main camera around a center point using a distance and Euler angles. Input handlers
 * only write the targets destCentro, destDistancia and destEuler. Update clamps those targets,
 * eases the current values toward them, and places the camera at centro minus forward times
 * distancia. A double-click on a visible part calls Animacion.Muestra and starts a timed
 * transition that FixedUpdate drives along curva. While that transition runs, Update skips input
 * and easing, and Encuadrar starts the same transition from outside.
 */
using UnityEngine;
using System.Collections.Generic;

public class Camara : MonoBehaviour {
	
	public float velocidad = 4;
	public float suavidad = 0.9f;

	private Camera camara;

	public bool iPad;
	public bool retina;
	
	public Texture2D play;
	public Texture2D play2x;

	
	public Vector3 centro;
	public Vector3 destCentro;
	
	private float distancia;
	public float destDistancia;
	
	private Vector3 euler;
	public Vector3 destEuler;
	
	private bool rotando = false; // Para evitar que la cámara salte al cambiar de Click a rotar en iPad
	private float tiempoTouch = 0;
	
	// Encuadrar suavizado al seleccionar objeto
	private bool transitando = false;
	private Vector3 centroDestino; 
	private float distanciaDestino; 
	private Vector3 eulerDestino;

	private Vector3 centroInicio; 
	private float distanciaInicio; 
	private Vector3 eulerInicio;

	private float tiempo;
	private float tiempoTotal;
	
	public AnimationCurve curva;
	
	// Click/Copia y muestra
	private bool click, dobleClick;
	private Vector3 posInicio;
	private float tiempoDobleClick, tiempoClick;
	private GameObject sobre;
	
	public GUISkin skin;
	public bool activa;
	
	void Start () {
		camara = Camera.mainCamera;
		
		// On iPad the speed is halved. suavidad is the fraction of the remaining gap closed each
		// frame: 60% on iPad and 15% with a mouse.
		velocidad = iPad ? velocidad / 2f : velocidad;
		suavidad = iPad ? 0.6f : 0.15f;
		
		centro = new Vector3(0, 6, 0);
		destCentro = centro;
		
		distancia = 40;
		destDistancia = distancia;
		
		euler = new Vector3(17, 229, 0);
		destEuler = euler;

		// Starting far in the past means the first click can never fall within 0.5 s of an earlier
		// one.
		tiempoDobleClick = -100;
		tiempoClick = -100;

		activa = true;
		
		GetComponent<Info>().enabled = true;
	}

	/// <summary>
	/// Starts a curve-driven move from the current framing to the given center, angles and
	/// distance, taking tiempoTransicion seconds, which FixedUpdate counts out.
	/// </summary>
	public void Encuadrar(Vector3 c, Vector3 eu, float d, float tiempoTransicion) {
		transitando = true;
		
		centroDestino = c;
		distanciaDestino = d;
		eulerDestino = eu;
		
		centroInicio = centro;
		distanciaInicio = distancia;
		eulerInicio = euler;
		
		tiempoTotal = tiempoTransicion;
		tiempo = 0;
	}
	
	void Update () {
		
		if(Input.GetKeyDown(KeyCode.Space)) {
			// Space logs the current framing as C# statements for lists named centros, eulers and
			// distancias.
			print("centros.Add(new Vector3(" + centro.x + "f," + centro.y + "f," + centro.z + "f)); eulers.Add(new Vector3(" + euler.x + "f," + euler.y + "f," + euler.z + "f)); distancias.Add(" + distancia + "f);");
		}

		// FixedUpdate owns the camera during a transition, so returning here keeps input and
		// easing from fighting it.
		if(transitando) {
			return;	
		}
		
		bool modelo = DobleClick();
		
		if(modelo) {
			// Muestra is called on every double-click, even when no part was hit and sobre is
			// null.
			GetComponent<Animacion>().Muestra(sobre);
		}
		
		if(modelo && sobre != null) {
			transitando = true;
			
			centroDestino = sobre.renderer.bounds.center;
			// The view distance is twice the bounds diagonal: a part of size (3,4,0) has magnitude
			// 5, giving 10. The orientation is kept.
			distanciaDestino = sobre.renderer.bounds.size.magnitude * 2;
			eulerDestino = euler;
			
			centroInicio = centro;
			distanciaInicio = distancia;
			eulerInicio = euler;
			
			// Duration grows with the square root of camera travel: 60 units gives sqrt(60/15) =
			// 2, plus 0.5, so 2.5 s. Zero travel still takes 0.5 s.
			tiempoTotal = ((centroDestino - camara.transform.forward * distanciaDestino) - camara.transform.position).magnitude;
			tiempoTotal = Mathf.Sqrt(tiempoTotal / 15);
			tiempoTotal += 0.5f;
			tiempo = 0;
		}
		
		if(activa) {
			// Input is read only while the pointer is inside the screen.
			if(Input.mousePosition.x >= 0 && Input.mousePosition.x < Screen.width) {
				if(Input.mousePosition.y >= 0 && Input.mousePosition.y < Screen.height) {
					if(iPad) {
						EntradaTactil();
					}
					else {
						EntradaRaton();
					}
				}
			}
		}
				
		if(destDistancia < 1) {
			destDistancia = 1;
		}
		
		if(destDistancia > 50) {
			destDistancia = 50;
		}

		// Wrap both angles into [0,360) so the pitch limits below can test plain ranges.
		while(destEuler.y < 0) {
			destEuler.y += 360;
		}
		
		while(destEuler.y >= 360) {
			destEuler.y -= 360;
		}
		
		while(destEuler.x < 0) {
			destEuler.x += 360;
		}
		
		while(destEuler.x >= 360) {
			destEuler.x -= 360;
		}
		
		// Pitch between 90 and 180 snaps to 90, and between 180 and 270 snaps to 270 (that is,
		// -90), so the camera never flips over the poles.
		if(destEuler.x > 90 && destEuler.x < 180) {
			destEuler.x = 90;
		}
		
		if(destEuler.x < 270 && destEuler.x > 180) {
			destEuler.x = 270;
		}
		
		// Exponential easing: with distancia 40, a target of 20 and suavidad 0.15, the next frame
		// gives 37. LerpAngle takes the short way, so 350 to 10 passes through 0.
		distancia = Mathf.Lerp(distancia, destDistancia, suavidad);
		centro = Vector3.Lerp(centro, destCentro, suavidad);
		
		euler.x = Mathf.LerpAngle(euler.x, destEuler.x, suavidad);
		euler.y = Mathf.LerpAngle(euler.y, destEuler.y, suavidad);
		euler.z = 0;
		
		camara.transform.eulerAngles = euler;
		// The position is set after the rotation because forward depends on the new angles.
		camara.transform.position = centro - camara.transform.forward * distancia;
	}
	
	void FixedUpdate() {
		if(transitando) {
			// Progress tiempo/tiempoTotal runs from 0 to 1 and is shaped by curva before
			// interpolating from the saved start values.
			centro = Vector3.Lerp(centroInicio, centroDestino, curva.Evaluate(tiempo / tiempoTotal));
			distancia = Mathf.Lerp(distanciaInicio, distanciaDestino, curva.Evaluate(tiempo / tiempoTotal));
			euler.x = Mathf.LerpAngle(eulerInicio.x, eulerDestino.x, curva.Evaluate(tiempo / tiempoTotal));
			euler.y = Mathf.LerpAngle(eulerInicio.y, eulerDestino.y, curva.Evaluate(tiempo / tiempoTotal));
			euler.z = 0;

			tiempo += Time.fixedDeltaTime;
			
			// On the last step the values are set exactly, and the targets are synced to them so
			// Update's easing does not pull the camera back.
			if(tiempo >= tiempoTotal) {
				centro = centroDestino;
				distancia = distanciaDestino;
				destCentro = centro;
				destDistancia = distancia;
				euler = eulerDestino;
				destEuler = euler;

				transitando = false;
			}
			
			camara.transform.eulerAngles = euler;
			camara.transform.position = centro - camara.transform.forward * distancia;
		}	
	}
	
	void OnGUI() {
		GUI.skin = skin;

		// The play button shows only while Animacion is disabled; clicking it enables Animacion,
		// which hides the button. Retina iPad uses the double-size texture.
		if(GetComponent<Animacion>().enabled) {
			return;	
		}
		
		if(iPad && retina) {
			if(GUI.Button(new Rect(10, 10, 128, 128), play2x, new GUIStyle())) {
				GetComponent<Animacion>().enabled = true;
			}
		}
		else {
			if(GUI.Button(new Rect(5, 5, 64, 64), play, new GUIStyle())) {
				GetComponent<Animacion>().enabled = true;
			}
		}
	}
	
	/// <summary>
	/// A click counts when the button is released within 0.5 s of being pressed and the pointer
	/// moved less than 10 pixels. A second such click within 0.5 s of the first sets dobleClick.
	/// Any other frame clears both flags, so the result is true only on that release frame.
	/// </summary>
	bool DobleClick() {
		if(Input.GetMouseButtonDown(0)) {
			posInicio = Input.mousePosition;
			tiempoClick = Time.time;
		}
		
		if(Input.GetMouseButtonUp(0) && (posInicio - Input.mousePosition).magnitude < 10 && Time.time - tiempoClick < 0.5f) {
			if(Time.time - tiempoDobleClick < 0.5f) {
				dobleClick = true;
			}
			else {
				click = true;
				tiempoDobleClick = Time.time;
			}
		}
		else {
			click = false;
			dobleClick = false;
		}
	
		// sobre is cleared every call, so it is non-null only on a double-click frame that hits a
		// part.
		sobre = null;
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		
		if(dobleClick) {
			RaycastHit[] hits = Physics.RaycastAll(ray);
			if(hits.Length > 0) {
				List<RaycastHit> hs = new List<RaycastHit>();
				
				// Nos quedamos con los que no están ocultos y son visibles
				foreach(RaycastHit hit in hits) {
		            // Keep only hits on child objects whose renderer is enabled, skipping hidden
		            // parts.
		            if(hit.transform.parent != null && hit.transform.gameObject.renderer.enabled) {
						hs.Add(hit);
					}
				}
				
				// Nos quedamos con el más cercano
				if(hs.Count > 0) {
					// RaycastAll does not order its hits, so scan for the smallest distance.
					float d = 100000000000;
					sobre = null;
					foreach (RaycastHit hit in hs) {
						if(hit.distance < d) {
							sobre = hit.transform.gameObject;
							d = hit.distance;
						}
					}
				}
			}
		}
		
		if(dobleClick) {
			return true;	
		}

		return false;
	}
	
	/// <summary>
	/// The scroll wheel divides or multiplies the target distance by 1.2 (40 becomes 33.3 or 48). A
	/// left drag yaws with X and pitches with inverted Y. A right drag pans the center in the
	/// camera plane at 1/15 speed.
	/// </summary>
	void EntradaRaton() {
		rotando = false;
		if(Input.GetAxis("Mouse ScrollWheel") > 0) {
			destDistancia /= 1.2f;
		}
		if(Input.GetAxis("Mouse ScrollWheel") < 0) {
			destDistancia *= 1.2f;
		}
		if(Input.GetMouseButton(0)) {
			destEuler += Vector3.up * Input.GetAxis("Mouse X") * velocidad - Vector3.right * Input.GetAxis("Mouse Y") * velocidad;
			rotando = true;
		}
		if(Input.GetMouseButton(1)) {
			destCentro += camara.transform.up * -Input.GetAxis("Mouse Y") * velocidad / 15 - camara.transform.right * Input.GetAxis("Mouse X") * velocidad / 15;
		}
	}
	
	void EntradaTactil() {
		if(Input.touchCount == 1) {
			// A single finger starts rotating after being held 0.3 s, or after moving more than 10
			// px in one frame. Setting tiempoTouch to 1 latches rotation until the finger count
			// changes.
			if(!rotando && tiempoTouch < 0.3f) {
				tiempoTouch += Time.deltaTime;
			}
			
			if(tiempoTouch >= 0.3f || Input.touches[0].deltaPosition.magnitude > 10) {
				tiempoTouch = 1;
				
				destEuler += Vector3.up * Input.GetTouch(0).deltaPosition.x * velocidad / 8 - Vector3.right * Input.GetTouch(0).deltaPosition.y * velocidad / 8;
				rotando = true;
			}
		}
		else {
			rotando = false;
			tiempoTouch = 0;
		}
		
		if(Input.touchCount == 2) {
			Touch touchZero = Input.touches[0];
			Touch touchOne = Input.touches[1];
			
			// Two fingers pan by their averaged movement.
			Vector2 d = (touchZero.deltaPosition + touchOne.deltaPosition) / 2;
			destCentro += camara.transform.up * -d.y * velocidad / 100 - camara.transform.right * d.x * velocidad / 100;
			
			if(touchZero.phase == TouchPhase.Moved || touchOne.phase == TouchPhase.Moved) {
				// Despite the names, sepPrev is the current separation and sepDest the previous
				// one. Spreading the fingers by 40 px brings the target 2 units closer.
				float sepPrev = Vector2.Distance(touchZero.position, touchOne.position);
				float sepDest = Vector2.Distance(touchZero.position - touchZero.deltaPosition, touchOne.position - touchOne.deltaPosition);

				float distanceDelta = sepPrev - sepDest;
				destDistancia -= distanceDelta / 20;
			}
		}
	}
}
