// Stand-in for the Unity engine, which is not here: the input that the scripts read, fed by the host
// one frame at a time. Presses, releases, keys, axes and touches last one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode { Space = 32 }

	public enum TouchPhase { Moved = 1, Stationary = 2 }

	public struct Touch {
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	// Píxeles con origen abajo a la izquierda.
	public static class Input {
		static readonly bool[] sostenidos = new bool[3], pulsados = new bool[3], soltados = new bool[3];
		static readonly HashSet<KeyCode> teclas = new HashSet<KeyCode>();
		static float ratonX, ratonY, rueda;

		public static Vector3 mousePosition { get; private set; }
		public static Touch[] touches { get; private set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetMouseButton(int button) { return sostenidos[button]; }
		public static bool GetMouseButtonDown(int button) { return pulsados[button]; }
		public static bool GetMouseButtonUp(int button) { return soltados[button]; }
		public static bool GetKeyDown(KeyCode key) { return teclas.Contains(key); }

		// El movimiento del puntero en el fotograma, en píxeles por 0,1; la rueda, en muescas por 0,1.
		public static float GetAxis(string axisName) {
			switch (axisName) {
				case "Mouse X": return ratonX;
				case "Mouse Y": return ratonY;
				case "Mouse ScrollWheel": return rueda;
			}
			throw new ArgumentException("Input Axis " + axisName + " is not setup");
		}

		// Lo que el anfitrión da para el fotograma siguiente.
		public static void MoverRaton(float x, float y) {
			ratonX += (x - mousePosition.x) * 0.1f;
			ratonY += (y - mousePosition.y) * 0.1f;
			mousePosition = new Vector3(x, y, 0);
		}

		public static void PulsarBoton(int button) { pulsados[button] = sostenidos[button] = true; }
		public static void SoltarBoton(int button) { soltados[button] = true; sostenidos[button] = false; }
		public static void GirarRueda(float muescas) { rueda += muescas * 0.1f; }
		public static void PulsarTecla(KeyCode key) { teclas.Add(key); }

		// Como en el motor, el puntero sigue al primer dedo.
		public static void Tocar(params Touch[] dedos) {
			touches = dedos;
			mousePosition = new Vector3(dedos[0].position.x, dedos[0].position.y, 0);
		}

		internal static void FinFotograma() {
			Array.Clear(pulsados);
			Array.Clear(soltados);
			teclas.Clear();
			ratonX = ratonY = rueda = 0;
			touches = new Touch[0];
		}

		internal static void Reiniciar() {
			FinFotograma();
			Array.Clear(sostenidos);
			mousePosition = new Vector3(0, 0, 0);
		}
	}
}
