// Stand-in for the Unity engine, which is not here: the immediate-mode GUI. Each call notes what it
// drew in the frame's list, which the host prints and the tests read.
using System.Collections.Generic;

namespace UnityEngine {
	// Lo dibujado: tipo, rectángulo, textura, texto o valor, y color.
	public class Dibujo {
		public string tipo, contenido;
		public Rect rect;
		public Color color;
	}

	public static class GUI {
		public static readonly List<Dibujo> dibujos = new List<Dibujo>();

		public static GUISkin skin { get; set; }
		public static Color color { get; set; } = Color.white;

		public static bool Button(Rect position, Texture image) { return Button(position, image, null); }

		// Cierto en el fotograma en que se suelta el botón izquierdo con el puntero dentro.
		public static bool Button(Rect position, Texture image, GUIStyle style) {
			Anotar("button", position, image.name);
			return Input.GetMouseButtonUp(0) && position.Contains(Puntero());
		}

		// Mientras se pulsa dentro, el valor bajo el puntero.
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) {
			Vector2 p = Puntero();
			if (Input.GetMouseButton(0) && position.Contains(p)) {
				value = leftValue + (p.x - position.x) / position.width * (rightValue - leftValue);
			}
			Anotar("slider", position, value.ToString("0.###"));
			return value;
		}

		public static void DrawTexture(Rect position, Texture image) { Anotar("texture", position, image.name); }
		public static void Label(Rect position, string text) { Anotar("label", position, text); }
		public static void Label(Rect position, string text, GUIStyle style) { Anotar("label", position, text); }

		static void Anotar(string tipo, Rect rect, string contenido) {
			dibujos.Add(new Dibujo { tipo = tipo, rect = rect, contenido = contenido, color = color });
		}

		// En la GUI el origen está arriba a la izquierda.
		static Vector2 Puntero() { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); }
	}

	public class GUIStyle {
		public Font font;
		public GUIStyleState normal = new GUIStyleState();

		// Estimación llana: 8 px por carácter, una línea de 16 px.
		public Vector2 CalcSize(GUIContent content) { return new Vector2(content.text.Length * 8, 16); }
	}

	public class GUIStyleState {
		public Color textColor;
	}

	public class GUIContent {
		public string text;

		public GUIContent(string text) { this.text = text; }
	}

	public class GUISkin : Object { }

	public class Font : Object {
		public Font(string name) { this.name = name; }
	}
}
