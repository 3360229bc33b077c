// El arranque: construye la escena y lee una orden por línea; tras cada una imprime la pantalla.
using System;
using UnityEngine;

class Programa {
	const string uso = "commands: click X Y | doubleclick X Y | drag left|right X1 Y1 X2 Y2 | scroll N | key space | touch X Y DX DY [X2 Y2 DX2 DY2] | wait S";

	static void Main(string[] args) {
		Escena escena = new Escena(Array.IndexOf(args, "--ipad") >= 0, Array.IndexOf(args, "--retina") >= 0);
		Motor.Fotograma();
		Console.WriteLine(uso);
		Console.Write(escena.Pantalla());
		string linea;
		while ((linea = Console.ReadLine()) != null) {
			if (!escena.Orden(linea)) {
				Console.WriteLine(uso);
				continue;
			}
			Console.WriteLine("> " + linea.Trim());
			Console.Write(escena.Pantalla());
		}
	}
}
