// Stand-in for the Unity engine, which is not here: the scene's registry and the player loop, which
// the host calls once a frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Motor {
		internal const float duracionFotograma = 1f / 60;
		internal static readonly List<GameObject> objetos = new List<GameObject>();
		internal static readonly List<MonoBehaviour> comportamientos = new List<MonoBehaviour>();
		static readonly HashSet<MonoBehaviour> iniciados = new HashSet<MonoBehaviour>();
		static int fotogramas, pasosFijos;

		// Escena vacía y tiempo a cero, como al cargar otra escena.
		public static void Reiniciar() {
			objetos.Clear();
			comportamientos.Clear();
			iniciados.Clear();
			fotogramas = pasosFijos = 0;
			Time.time = 0;
			Camera.main = null;
			Input.Reiniciar();
			Application.Reiniciar();
		}

		// Un fotograma de 1/60 s: Start de los activos aún sin empezar, un FixedUpdate por cada paso de
		// 0,02 s que cabe en el tiempo pasado, Update y OnGUI; solo en los activos y empezados.
		public static void Fotograma() {
			fotogramas++;
			Time.time = fotogramas * duracionFotograma;
			GUI.dibujos.Clear();
			for (int i = 0; i < comportamientos.Count; i++) {
				if (comportamientos[i].enabled && iniciados.Add(comportamientos[i])) {
					Llamar(comportamientos[i], "Start");
				}
			}
			// 5 pasos de 0,02 s cada 6 fotogramas de 1/60 s.
			for (; pasosFijos < fotogramas * 5 / 6; pasosFijos++) {
				Todos("FixedUpdate");
			}
			Todos("Update");
			Todos("OnGUI");
			Input.FinFotograma();
		}

		static void Todos(string metodo) {
			foreach (MonoBehaviour b in comportamientos.ToArray()) {
				if (b.enabled && iniciados.Contains(b)) {
					// Cada OnGUI empieza con el color de la GUI en blanco.
					if (metodo == "OnGUI") GUI.color = Color.white;
					Llamar(b, metodo);
				}
			}
		}

		// El método se busca por su nombre, sea cual sea su acceso.
		static void Llamar(MonoBehaviour b, string metodo) {
			MethodInfo m = b.GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			if (m != null) {
				((Action)m.CreateDelegate(typeof(Action), b))();
			}
		}
	}
}
