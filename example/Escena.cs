// La parte del anfitrión: construye en código la escena que el motor cargaría de su fichero (arte en
// blanco), convierte las órdenes del usuario en fotogramas de entrada e imprime la pantalla.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Builds the scene in code, turns one text command into the input frames it stands for through
/// Orden, and reports the last frame through Pantalla; each command call runs whole frames before
/// it returns.
/// </summary>
public class Escena {
	/// <summary>
	/// Pantalla and the tests reach every part through the children of impresora, and the view
	/// through camara.
	/// </summary>
	public readonly GameObject impresora, camara;

	public Escena(bool iPad, bool retina) {
		// All engine state is static, so without this reset a second Escena would keep the first
		// one's objects and input, and Camera.main would stay the old camera, because a Camera
		// only claims main when none is set.
		Motor.Reiniciar();
		// Every flip between the top-left command coordinates and the bottom-left engine
		// coordinates uses this height of 600.
		Screen.SetResolution(960, 600, false);

		impresora = new GameObject("impresora");
		// Both screws share this one texture object.
		Texture2D tornillo = Textura("tornillo", 128, 128);
		// Nombre, paso, posición, escala, color, desplazamiento y miniatura.
		Parte("mesa", -1, new Vector3(0, -0.25f, 2), new Vector3(10, 0.5f, 10), new Color(0.4f, 0.3f, 0.2f), new Vector3(0, 0, 0), Textura("mesa", 128, 128));
		// The tests expect a part that is not yet placed to sit at position plus offset, for
		// example extrusor hidden at (0, 9, 3) on step 0.
		Parte("base", 0, new Vector3(0, 0.5f, 2), new Vector3(6, 1, 6), new Color(0.6f, 0.6f, 0.6f), new Vector3(0, 0, 0), Textura("base", 128, 128));
		Parte("tornillo A", 1, new Vector3(-2, 2, 2), new Vector3(0.5f, 2, 0.5f), new Color(0.8f, 0.8f, 0.2f), new Vector3(0, 6, 0), tornillo);
		Parte("tornillo B", 1, new Vector3(2, 2, 2), new Vector3(0.5f, 2, 0.5f), new Color(0.8f, 0.8f, 0.2f), new Vector3(0, 6, 0), tornillo);
		Parte("eje", 2, new Vector3(0, 3, 2), new Vector3(6, 0.5f, 0.5f), new Color(0.2f, 0.4f, 0.8f), new Vector3(-8, 0, 0), Textura("eje", 128, 128));
		Parte("motor", 4, new Vector3(3, 1.5f, 4), new Vector3(1.5f, 1.5f, 1.5f), new Color(0.1f, 0.1f, 0.1f), new Vector3(0, 0, 6), Textura("motor", 128, 128));
		Parte("carro", 5, new Vector3(0, 3, 3), new Vector3(2, 1, 1.5f), new Color(0.9f, 0.5f, 0.1f), new Vector3(0, 5, 0), Textura("carro", 128, 128));
		Parte("extrusor", 6, new Vector3(0, 4, 3), new Vector3(1, 1, 1), new Color(0.2f, 0.7f, 0.3f), new Vector3(0, 5, 0), Textura("extrusor", 128, 128));

		// La curva de los pasos llega a 1 a los 0,9 del tiempo y se queda: Animacion toma su última
		// muestra a los 0,96 y no a 1.
		AnimationCurve curva = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.9f, 1));
		GUISkin skin = new GUISkin();
		camara = new GameObject("Main Camera");
		camara.AddComponent<Camera>();
		// Camera is added first, so Camera.main is this object. Motor calls behaviours in the
		// order they were added: Camara, Animacion, Info, then Seguridad.
		Camara c = camara.AddComponent<Camara>();
		c.iPad = iPad;
		c.retina = retina;
		c.play = Textura("play", 64, 64);
		c.play2x = Textura("play2x", 128, 128);
		c.curva = curva;
		c.skin = skin;
		Animacion a = camara.AddComponent<Animacion>();
		a.impresora = impresora;
		a.curva = curva;
		a.curvaIconos = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		a.font = new Font("Arial");
		a.skin = skin;
		a.texSiguiente = Textura("siguiente", 60, 40);
		a.texAnterior = Textura("anterior", 60, 40);
		// Motor runs neither Start nor any update on a disabled behaviour, so Animacion and Info
		// stay idle until something sets enabled.
		a.enabled = false;
		Info i = camara.AddComponent<Info>();
		i.logoInfo = Textura("info", 32, 32);
		i.about = Textura("about", 256, 160);
		i.enabled = false;
		camara.AddComponent<Seguridad>();
	}

	static Texture2D Textura(string nombre, int ancho, int alto) {
		// The GUI records image.name, so the name is what Pantalla prints for a texture.
		return new Texture2D(ancho, alto) { name = nombre };
	}

	void Parte(string nombre, int estado, Vector3 posicion, Vector3 escala, Color color, Vector3 desplazamiento, Texture2D thumbnail) {
		GameObject go = new GameObject(nombre);
		// Parenting under impresora sets the child order that Pantalla lists.
		go.transform.parent = impresora.transform;
		go.transform.position = posicion;
		go.transform.localScale = escala;
		// The setter keeps a copy of the array; reading materials later gives this renderer its
		// own copies.
		go.AddComponent<Renderer>().materials = new Material[] { new Material { name = nombre, color = color } };
		PropiedadesAnimacion pa = go.AddComponent<PropiedadesAnimacion>();
		pa.estado = estado;
		pa.desplazamiento = desplazamiento;
		pa.thumbnail = thumbnail;
	}

	// Una orden por línea, en coordenadas de pantalla (origen arriba a la izquierda); falso si no lo es.
	public bool Orden(string linea) {
		// For "drag left 400 300 500 300" the mode is "left" and n is {400, 300, 500, 300}; "key
		// space" gives an empty n. Any word that fails to parse as an invariant-culture number
		// rejects the whole line.
		string[] p = linea.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (p.Length == 0) return false;
		// When a mode is taken, p has at least two words, so the array length below is never
		// negative.
		string modo = (p[0] == "drag" || p[0] == "key") && p.Length > 1 ? p[1] : null;
		int desde = modo == null ? 1 : 2;
		float[] n = new float[p.Length - desde];
		for (int i = 0; i < n.Length; i++) {
			if (!float.TryParse(p[desde + i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i])) return false;
		}
		switch (p[0]) {
			case "click" when n.Length == 2:
				Clic(n[0], n[1]);
				return true;
			// Two full clicks of 8 frames each, with the same timing as a person clicking twice.
			case "doubleclick" when n.Length == 2:
				Clic(n[0], n[1]);
				Clic(n[0], n[1]);
				return true;
			// This takes 13 frames: a move, a frame with the press, ten moves of a tenth of the
			// way, and a frame with the release. A 100 px drag adds 1 to Mouse X in each of the
			// ten frames.
			case "drag" when n.Length == 4 && (modo == "left" || modo == "right"):
				int boton = modo == "left" ? 0 : 1;
				Mover(n[0], n[1]);
				Input.PulsarBoton(boton);
				Motor.Fotograma();
				for (int i = 1; i <= 10; i++) {
					Mover(n[0] + (n[2] - n[0]) * i / 10, n[1] + (n[3] - n[1]) * i / 10);
				}
				Input.SoltarBoton(boton);
				Motor.Fotograma();
				return true;
			case "scroll" when n.Length == 1:
				// One notch per frame. "scroll 1.5" runs 2 frames, and "scroll 0" runs none but
				// still returns true.
				for (int i = 0; i < Math.Abs(n[0]); i++) {
					Input.GirarRueda(Math.Sign(n[0]));
					Motor.Fotograma();
				}
				return true;
			case "key" when modo == "space" && n.Length == 0:
				Input.PulsarTecla(KeyCode.Space);
				Motor.Fotograma();
				return true;
			case "touch" when n.Length == 4 || n.Length == 8:
				Touch[] dedos = new Touch[n.Length / 4];
				for (int i = 0; i < dedos.Length; i++) {
					// Both y values are negated into the bottom-left origin; a zero delta makes a
					// Stationary touch. Touches are cleared at the end of the frame, so each
					// command lasts one frame.
					Vector2 d = new Vector2(n[4 * i + 2], -n[4 * i + 3]);
					dedos[i] = new Touch { position = new Vector2(n[4 * i], Screen.height - n[4 * i + 1]), deltaPosition = d, phase = d.magnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary };
				}
				Input.Tocar(dedos);
				Motor.Fotograma();
				return true;
			case "wait" when n.Length == 1:
				// Each second is 60 frames, so "wait 0.1" runs 6 and "wait 0.5" runs 30.
				for (int i = 0; i < Math.Round(n[0] * 60); i++) {
					Motor.Fotograma();
				}
				return true;
		}
		return false;
	}

	static void Mover(float x, float y) {
		// The move gets a frame to itself, so its pointer delta shows in that frame's axes.
		Input.MoverRaton(x, Screen.height - y);
		Motor.Fotograma();
	}

	// La pulsación dura 0,1 s, como la de una mano.
	static void Clic(float x, float y) {
		Mover(x, y);
		Input.PulsarBoton(0);
		// A mouse-down is seen only in the first of these frames. The release frame after them is
		// when GUI.Button reports a press inside its rectangle.
		for (int i = 0; i < 6; i++) {
			Motor.Fotograma();
		}
		Input.SoltarBoton(0);
		Motor.Fotograma();
	}

	// Lo que la GUI dibujó en el último fotograma, la cámara y cada parte.
	public string Pantalla() {
		StringBuilder s = new StringBuilder("time " + N(Time.time) + " s\n");
		// The list is cleared at the start of every frame, so it holds only the last OnGUI.
		foreach (Dibujo d in GUI.dibujos) {
			s.Append("  " + d.tipo + " " + d.contenido + " at (" + N(d.rect.x) + ", " + N(d.rect.y) + ", " + N(d.rect.width) + ", " + N(d.rect.height) + ") colour " + C(d.color) + "\n");
		}
		s.Append("camera at " + V(camara.transform.position) + ", angles " + V(camara.transform.eulerAngles) + "\n");
		for (int i = 0; i < impresora.transform.childCount; i++) {
			GameObject go = impresora.transform.GetChild(i).gameObject;
			// z is the depth along the camera's forward axis, and only a positive z is in front. y
			// is flipped back so that printed points can be fed straight to Orden.
			Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
			s.Append("  " + go.name + " (step " + go.GetComponent<PropiedadesAnimacion>().estado + ") " + (go.renderer.enabled ? "shown" : "hidden") + " at " + V(go.transform.position) + " colour " + C(go.renderer.materials[0].color));
			s.Append(p.z > 0 ? " on screen (" + N(p.x) + ", " + N(Screen.height - p.y) + ")\n" : " behind the camera\n");
		}
		return s.ToString();
	}

	/// <summary>
	/// Prints at most two decimals with a dot: 1/60 gives "0.02" and 2 gives "2".
	/// </summary>
	static string N(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
	static string V(Vector3 v) { return "(" + N(v.x) + ", " + N(v.y) + ", " + N(v.z) + ")"; }
	static string C(Color c) { return "(" + N(c.r) + ", " + N(c.g) + ", " + N(c.b) + ", " + N(c.a) + ")"; }
}
