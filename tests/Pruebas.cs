// Cada prueba construye la escena del arranque y la maneja como un usuario: órdenes, y luego lo que
// muestra la pantalla.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Pruebas {
	Escena escena = new Escena(false, false);

	void Ordenes(params string[] lineas) {
		foreach (string l in lineas) Assert.True(escena.Orden(l), l);
	}

	GameObject Parte(string nombre) {
		for (int i = 0; i < escena.impresora.transform.childCount; i++) {
			GameObject go = escena.impresora.transform.GetChild(i).gameObject;
			if (go.name == nombre) return go;
		}
		throw new ArgumentException(nombre);
	}

	// Donde se ve la parte, en las coordenadas que se teclean.
	string Sobre(string nombre) {
		Vector3 p = Camera.main.WorldToScreenPoint(Parte(nombre).transform.position);
		return Math.Round(p.x) + " " + Math.Round(Screen.height - p.y);
	}

	static Dibujo[] Dibujado(string tipo) { return GUI.dibujos.Where(d => d.tipo == tipo).ToArray(); }
	static string[] Nombres(string tipo) { return Dibujado(tipo).Select(d => d.contenido).ToArray(); }
	static string Barra() { return Dibujado("slider").Single().contenido; }
	Vector3 Posicion(string nombre) { return Parte(nombre).transform.position; }
	bool Visible(string nombre) { return Parte(nombre).renderer.enabled; }
	Color ColorDe(string nombre) { return Parte(nombre).renderer.materials[0].color; }
	static Transform Camara() { return Camera.main.transform; }

	static void Igual(Vector3 esperado, Vector3 real, double tolerancia = 0.01) {
		Assert.Equal(esperado.x, real.x, tolerancia);
		Assert.Equal(esperado.y, real.y, tolerancia);
		Assert.Equal(esperado.z, real.z, tolerancia);
	}

	static void Igual(Color esperado, Color real) {
		Igual(new Vector3(esperado.r, esperado.g, esperado.b), new Vector3(real.r, real.g, real.b));
		Assert.Equal(esperado.a, real.a, 0.01);
	}

	static readonly Color aislado = new Color(0.5f, 0.5f, 0.5f, 0.2f);
	const string play = "click 37 37", siguiente = "click 100 574", atras = "click 35 574";

	// Orden que pulsa la barra sobre un paso.
	static string Paso(int paso) { return "click " + (135 + (paso + 0.5f) * 770 / 53) + " 584"; }

	[Fact]
	public void PlayArrancaElPaso0() {
		Ordenes(play, "wait 0.1");
		Assert.Equal(new[] { "siguiente" }, Nombres("button"));
		Assert.Equal("0", Barra());
		Assert.True(Visible("base"));
		Igual(new Vector3(0, 0.5f, 2), Posicion("base"));
		Assert.False(Visible("tornillo A"));
		Igual(new Vector3(-2, 8, 2), Posicion("tornillo A"));
		Assert.False(Visible("extrusor"));
		Igual(new Vector3(0, 9, 3), Posicion("extrusor"));
	}
}
