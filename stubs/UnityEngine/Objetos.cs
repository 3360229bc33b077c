// Stand-in for the Unity engine, which is not here: objects, components, transforms, renderers, the
// camera, raycasts, resources and the player's identity, written from what the scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine {
	public class Object {
		public string name { get; set; }

		// El motor libera aquí lo nativo; en el sustituto no hay nada nativo, y el recolector se lleva el objeto.
		public static void Destroy(Object obj) { }
	}

	public class GameObject : Object {
		readonly List<Component> componentes = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Motor.objetos.Add(this);
		}

		public Transform transform { get; }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			componentes.Add(c);
			if (c is MonoBehaviour b) Motor.comportamientos.Add(b);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in componentes) {
				if (c is T t) return t;
			}
			return default(T);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		public static void print(object message) { Console.WriteLine(message); }
	}

	// Posición en el mundo; el padre solo da la jerarquía.
	public class Transform : Component {
		readonly List<Transform> hijos = new List<Transform>();
		Transform padre;
		Vector3 angulos;

		public Vector3 position { get; set; }
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

		public Vector3 eulerAngles {
			get { return new Vector3(Envolver(angulos.x), Envolver(angulos.y), Envolver(angulos.z)); }
			set { angulos = value; }
		}

		public Transform parent {
			get { return padre; }
			set {
				padre?.hijos.Remove(this);
				padre = value;
				padre?.hijos.Add(this);
			}
		}

		public int childCount { get { return hijos.Count; } }
		public Transform GetChild(int index) { return hijos[index]; }

		public Vector3 forward { get { return Rotar(Vector3.forward); } }
		public Vector3 up { get { return Rotar(Vector3.up); } }
		public Vector3 right { get { return Rotar(Vector3.right); } }

		// Mano izquierda, +Z adelante, +Y arriba: primero el alabeo (Z), luego el cabeceo (X, positivo
		// mira abajo), luego la guiñada (Y).
		Vector3 Rotar(Vector3 v) {
			float rad = (float)Math.PI / 180;
			float cz = (float)Math.Cos(angulos.z * rad), sz = (float)Math.Sin(angulos.z * rad);
			float cx = (float)Math.Cos(angulos.x * rad), sx = (float)Math.Sin(angulos.x * rad);
			float cy = (float)Math.Cos(angulos.y * rad), sy = (float)Math.Sin(angulos.y * rad);
			float x = v.x * cz - v.y * sz, y = v.x * sz + v.y * cz;
			float y2 = y * cx - v.z * sx, z2 = y * sx + v.z * cx;
			return new Vector3(x * cy + z2 * sy, y2, -x * sy + z2 * cy);
		}

		static float Envolver(float a) {
			a %= 360;
			if (a < 0) a += 360;
			return a >= 360 ? 0 : a;
		}
	}

	public struct Bounds {
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
	}

	// La malla de relleno es un cubo unidad: los límites son la escala centrada en la posición.
	public class Renderer : Component {
		public bool enabled = true;
		Material[] materiales = new Material[0];
		readonly HashSet<Material> propios = new HashSet<Material>();

		public Bounds bounds { get { return new Bounds(transform.position, transform.localScale); } }

		// Leerlos da a este renderer su propia copia de cada material que aún no es suyo.
		public Material[] materials {
			get {
				for (int i = 0; i < materiales.Length; i++) {
					if (!propios.Contains(materiales[i])) {
						materiales[i] = new Material(materiales[i]);
						propios.Add(materiales[i]);
					}
				}
				return (Material[])materiales.Clone();
			}
			set { materiales = (Material[])value.Clone(); }
		}
	}

	public class Material : Object {
		public Color color { get; set; }

		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; }
	}

	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public struct Ray {
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction / direction.magnitude; }
	}

	public struct RaycastHit {
		public float distance { get; internal set; }
		public Transform transform { get; internal set; }
	}

	// Perspectiva de 60 grados en vertical; pantalla con origen abajo a la izquierda.
	public class Camera : Behaviour {
		static readonly float tangente = (float)Math.Tan(Math.PI / 6);

		public Camera() { main ??= this; }

		public static Camera main { get; internal set; }
		public static Camera mainCamera { get { return main; } }

		public Ray ScreenPointToRay(Vector3 position) {
			float nx = (position.x / Screen.width * 2 - 1) * tangente * Screen.width / Screen.height;
			float ny = (position.y / Screen.height * 2 - 1) * tangente;
			return new Ray(transform.position, transform.forward + transform.right * nx + transform.up * ny);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 d = position - transform.position;
			float z = Vector3.Dot(d, transform.forward);
			float nx = Vector3.Dot(d, transform.right) / (z * tangente * Screen.width / Screen.height);
			float ny = Vector3.Dot(d, transform.up) / (z * tangente);
			return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, z);
		}
	}

	// Cada objeto con Renderer, visible u oculto, choca como una caja de sus límites.
	public static class Physics {
		public static RaycastHit[] RaycastAll(Ray ray) {
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (GameObject go in Motor.objetos) {
				if (go.renderer == null) continue;
				Bounds b = go.renderer.bounds;
				float cerca = float.NegativeInfinity, lejos = float.PositiveInfinity;
				for (int i = 0; i < 3; i++) {
					float min = b.center[i] - b.size[i] / 2, max = b.center[i] + b.size[i] / 2;
					// Paralelo a este par de caras: o pasa entre ellas o no toca la caja.
					if (ray.direction[i] == 0) {
						if (ray.origin[i] < min || ray.origin[i] > max) lejos = -1;
						continue;
					}
					float t1 = (min - ray.origin[i]) / ray.direction[i], t2 = (max - ray.origin[i]) / ray.direction[i];
					cerca = Math.Max(cerca, Math.Min(t1, t2));
					lejos = Math.Min(lejos, Math.Max(t1, t2));
				}
				if (cerca <= lejos && lejos >= 0) {
					hits.Add(new RaycastHit { distance = Math.Max(cerca, 0), transform = go.transform });
				}
			}
			return hits.ToArray();
		}
	}

	// Resources/<nombre>.mat junto al programa, en el texto del motor: se lee su línea _Color.
	public static class Resources {
		public static Object Load(string path) {
			string fichero = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".mat");
			if (!File.Exists(fichero)) return null;
			Match m = Regex.Match(File.ReadAllText(fichero), @"_Color: \{r: ([^,]+), g: ([^,]+), b: ([^,]+), a: ([^}]+)\}");
			if (!m.Success) return null;
			float[] c = new float[4];
			for (int i = 0; i < 4; i++) c[i] = float.Parse(m.Groups[i + 1].Value, CultureInfo.InvariantCulture);
			return new Material { name = path, color = new Color(c[0], c[1], c[2], c[3]) };
		}
	}

	// Un reproductor independiente salvo que una prueba lo haga web player.
	public static class Application {
		public static bool isWebPlayer { get; private set; }
		public static string srcValue { get; private set; }
		public static string absoluteURL { get; private set; }

		public static void HacerWebPlayer(string srcValue, string absoluteURL) {
			isWebPlayer = true;
			Application.srcValue = srcValue;
			Application.absoluteURL = absoluteURL;
		}

		internal static void Reiniciar() {
			isWebPlayer = false;
			srcValue = "";
			absoluteURL = "";
		}
	}
}
