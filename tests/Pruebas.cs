// Cada prueba construye la escena del arranque y la maneja como un usuario: órdenes, y luego lo que
// muestra la pantalla.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit makes a new instance for each test, so every test starts from a freshly reset scene;
/// because engine state is static, the assembly attribute keeps tests from running at the same
/// time.
/// </summary>
public class Pruebas {
	Escena escena = new Escena(false, false);

	void Ordenes(params string[] lineas) {
		// The line is passed as the message, so a rejected command names itself.
		foreach (string l in lineas) Assert.True(escena.Orden(l), l);
	}

	GameObject Parte(string nombre) {
		for (int i = 0; i < escena.impresora.transform.childCount; i++) {
			GameObject go = escena.impresora.transform.GetChild(i).gameObject;
			if (go.name == nombre) return go;
		}
		// An unknown part name fails the test here instead of returning null.
		throw new ArgumentException(nombre);
	}

	// Pulsa donde se ve la parte ahora, como haría quien lee la pantalla.
	void Sobre(string orden, string nombre) {
		// The part's centre is projected, rounded and flipped to the top-left coordinates that
		// Orden takes.
		Vector3 p = Camera.main.WorldToScreenPoint(Parte(nombre).transform.position);
		Ordenes(orden + " " + Math.Round(p.x) + " " + Math.Round(Screen.height - p.y));
	}

	static Dibujo[] Dibujado(string tipo) { return GUI.dibujos.Where(d => d.tipo == tipo).ToArray(); }
	static string[] Nombres(string tipo) { return Dibujado(tipo).Select(d => d.contenido).ToArray(); }
	/// <summary>
	/// Single fails unless exactly one slider was drawn in the last frame.
	/// </summary>
	static string Barra() { return Dibujado("slider").Single().contenido; }
	Vector3 Posicion(string nombre) { return Parte(nombre).transform.position; }
	bool Visible(string nombre) { return Parte(nombre).renderer.enabled; }
	Color ColorDe(string nombre) { return Parte(nombre).renderer.materials[0].color; }
	static Transform Camara() { return Camera.main.transform; }

	static void Igual(Vector3 esperado, Vector3 real) {
		Assert.Equal(esperado.x, real.x, 0.01);
		Assert.Equal(esperado.y, real.y, 0.01);
		Assert.Equal(esperado.z, real.z, 0.01);
	}

	static void Igual(Color esperado, Color real) {
		Igual(new Vector3(esperado.r, esperado.g, esperado.b), new Vector3(real.r, real.g, real.b));
		Assert.Equal(esperado.a, real.a, 0.01);
	}

	/// <summary>
	/// The colour the tests expect on parts that are isolated while another step is shown.
	/// </summary>
	static readonly Color aislado = new Color(0.5f, 0.5f, 0.5f, 0.2f);
	/// <summary>
	/// Screen points on the 960×600 window, with y measured from the top. The buttons only answer
	/// on the frame of release inside them.
	/// </summary>
	const string play = "click 37 37", siguiente = "click 100 574", atras = "click 35 574";

	// Orden que pulsa la barra sobre un paso.
	static string Paso(int paso) { return "click " + (135 + (paso + 0.5f) * 770 / 53) + " 584"; }

	[Fact]
	public void PlayArrancaElPaso0() {
		// After play and 6 frames, only the forward button is drawn. Unplaced parts wait hidden at
		// position plus offset, for example tornillo A at (-2, 2, 2) + (0, 6, 0).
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

	[Fact]
	public void SiguienteMueveLaCamaraYLuegoEntranLasPiezas() {
		// Half a second after siguiente the camera has turned but the screws are still hidden;
		// half a second later they are visible and between their start and end heights.
		Ordenes(play, "wait 0.1", siguiente, "wait 0.5");
		Assert.False(Visible("tornillo A"));
		Assert.NotEqual(17, Camara().eulerAngles.x, 0.1);
		Ordenes("wait 0.5");
		Assert.True(Visible("tornillo A"));
		Assert.InRange(Posicion("tornillo A").y, 2.1f, 7.9f);
		Assert.InRange(float.Parse(Barra()), 0.1f, 0.9f);
		Ordenes("wait 1");
		Assert.Equal("1", Barra());
		Igual(new Vector3(-2, 2, 2), Posicion("tornillo A"));
		Igual(new Vector3(20.6f, 245.6f, 0), Camara().eulerAngles);
		Igual(new Vector3(0.4107908f, 2.193365f, 2.558175f), Camara().position + Camara().forward * 33.33334f);
	}

	[Fact]
	public void AtrasSacaLasPiezasYVuelveALaCamaraAnterior() {
		// Paso(6) clicks x = 135 + 6.5 × 770 / 53 ≈ 229.4. Going back, the extruder is first seen
		// rising out again, and is hidden at its offset once the bar reads 5.
		Ordenes(play, "wait 0.1", Paso(6), atras, "wait 1.2");
		Assert.True(Visible("extrusor"));
		Assert.InRange(Posicion("extrusor").y, 4.1f, 8.9f);
		Ordenes("wait 2");
		Assert.Equal("5", Barra());
		Assert.False(Visible("extrusor"));
		Igual(new Vector3(0, 9, 3), Posicion("extrusor"));
		Assert.True(Visible("carro"));
		Igual(new Vector3(35.6f, 220.0001f, 0), Camara().eulerAngles);
	}

	[Fact]
	public void LaBarraSaltaSinAnimarYLaCamaraNoGira() {
		// A bar click places parts at once, and dragging along the bar leaves the camera at its
		// starting angles of (17, 229, 0).
		Ordenes(play, "wait 0.1", Paso(2));
		Assert.Equal("2", Barra());
		Assert.True(Visible("eje"));
		Igual(new Vector3(0, 3, 2), Posicion("eje"));
		Assert.False(Visible("motor"));
		Igual(new Vector3(3, 1.5f, 10), Posicion("motor"));
		Ordenes("drag left 300 584 500 584", "wait 1");
		Igual(new Vector3(17, 229, 0), Camara().eulerAngles);
		// Hacia atrás, de 7,9 a 3,9: el paso 4 no queda a la vista en su salida.
		Ordenes("drag left 250 584 192 584");
		Assert.Equal("3", Barra());
		Assert.False(Visible("motor"));
	}

	[Fact]
	public void MiniaturasDelPaso() {
		// The two screws share one thumbnail, drawn once and labelled "2x".
		Ordenes(play, "wait 0.1");
		Assert.Equal(new[] { "base" }, Nombres("texture").Where(n => n != "info"));
		Ordenes(Paso(1));
		Assert.Equal(new[] { "tornillo" }, Nombres("texture").Where(n => n != "info"));
		Assert.Equal(new[] { "2x" }, Nombres("label"));
		Ordenes(siguiente);
		Dibujo[] t = Dibujado("texture");
		Assert.True(t.Single(d => d.contenido == "tornillo").rect.x < 822);
		Assert.True(t.Single(d => d.contenido == "eje").rect.x > 822);
	}

	[Fact]
	public void AislarDentroDelRango() {
		// On step 5 earlier parts turn the isolated grey while carro keeps its own colour; at step
		// 9 everything has its own colour again.
		Ordenes(play, "wait 0.1", Paso(5), "wait 0.1");
		Igual(aislado, ColorDe("base"));
		Igual(aislado, ColorDe("motor"));
		Igual(new Color(0.9f, 0.5f, 0.1f), ColorDe("carro"));
		Ordenes(Paso(9), "wait 0.1");
		Igual(new Color(0.6f, 0.6f, 0.6f), ColorDe("base"));
		Igual(new Color(0.1f, 0.1f, 0.1f), ColorDe("motor"));
	}

	[Fact]
	public void SiguienteAMitadColocaTodasLasPiezas() {
		// A second siguiente during the animation finishes it, and motor lands exactly in place.
		Ordenes(play, "wait 0.1", Paso(3), siguiente, "wait 0.9");
		Assert.InRange(Posicion("motor").z, 4.1f, 9.9f);
		Ordenes(siguiente);
		Igual(new Vector3(3, 1.5f, 4), Posicion("motor"));
	}

	[Fact]
	public void AtrasAMitadBajaAlPasoAnteriorYRetrocede() {
		// atras during the animation sends eje straight back to its offset of (-8, 3, 2), then
		// steps down to 0.
		Ordenes(play, "wait 0.1", Paso(1), siguiente, "wait 0.9");
		Assert.InRange(Posicion("eje").x, -7.9f, -0.1f);
		Ordenes(atras);
		Igual(new Vector3(-8, 3, 2), Posicion("eje"));
		Ordenes("wait 3");
		Assert.Equal("0", Barra());
		Assert.False(Visible("tornillo A"));
	}

	[Fact]
	public void AvanzandoElPasoSiguienteYaSeVeYSeAisla() {
		// During the advance from 4, carro shows up before the bar reaches 5.
		Ordenes(play, "wait 0.1", Paso(4), siguiente);
		Assert.False(Visible("carro"));
		Ordenes("wait 1.2");
		Assert.True(float.Parse(Barra()) < 5);
		Assert.True(Visible("carro"));
		Igual(aislado, ColorDe("base"));
	}

	// La orden mueve la cámara en su propio plano.
	void Desplaza(string orden) {
		Vector3 antes = Camara().position;
		Ordenes(orden, "wait 1");
		Vector3 paso = Camara().position - antes;
		Assert.True(paso.magnitude > 0.1);
		// A pan must not move the camera along its own forward axis.
		Assert.Equal(0, Vector3.Dot(paso, Camara().forward), 0.01);
	}

	/// <summary>
	/// Distance to (0, 6, 0), the framing centre that the space key prints.
	/// </summary>
	static float Distancia() { return (Camara().position - new Vector3(0, 6, 0)).magnitude; }

	[Fact]
	public void ElRatonGiraDesplazaYAcercaDentroDeLaVentana() {
		// A 100 px drag turns the yaw by 40 degrees. One scroll notch divides the distance of 40
		// by 1.2, and a drag that starts outside the window is ignored.
		Ordenes("drag left 400 300 500 300", "wait 1");
		Igual(new Vector3(17, 269, 0), Camara().eulerAngles);
		Ordenes("scroll 1", "wait 1");
		Assert.Equal(40 / 1.2f, Distancia(), 0.01);
		Ordenes("drag left -10 300 -10 100", "wait 1");
		Igual(new Vector3(17, 269, 0), Camara().eulerAngles);
		Desplaza("drag right 400 300 500 300");
	}

	[Fact]
	public void DistanciaYCabeceoSeLimitanTrasEnvolverLosAngulos() {
		// Distance clamps to 1..50. Pitch stops at 90 looking down and at 270 looking up, read
		// after wrapping.
		Ordenes("scroll -30", "wait 1");
		Assert.Equal(50, Distancia(), 0.01);
		Ordenes("scroll 40", "wait 1");
		Assert.Equal(1, Distancia(), 0.01);
		Ordenes("drag left 400 100 400 500", "wait 1");
		Assert.Equal(90, Camara().eulerAngles.x, 0.01);
		Ordenes("drag left 400 500 400 100", "drag left 400 500 400 100", "wait 1");
		Assert.Equal(270, Camara().eulerAngles.x, 0.01);
	}

	[Fact]
	public void ElTactilGiraDesplazaYPellizca() {
		// A new Escena resets the engine, so the scene built for this instance is dropped.
		escena = new Escena(true, false);
		Ordenes("touch 400 300 5 0", "wait 1");
		Igual(new Vector3(17, 229, 0), Camara().eulerAngles);
		Ordenes("touch 400 300 20 0", "wait 1");
		Igual(new Vector3(17, 234, 0), Camara().eulerAngles);
		// Eighteen stationary single-touch frames between the two swipes.
		for (int i = 0; i < 18; i++) Ordenes("touch 400 300 0 0");
		Ordenes("touch 400 300 4 0", "wait 1");
		Igual(new Vector3(17, 235, 0), Camara().eulerAngles);
		// Two fingers moving 20 px apart bring the distance from 40 to 39.
		Ordenes("touch 400 300 -10 0 500 300 10 0", "wait 1");
		Assert.Equal(39, Distancia(), 0.01);
		Desplaza("touch 400 300 10 0 500 300 10 0");
	}

	[Fact]
	public void DobleClicMarcaEncuadraYMuestraLaParte() {
		Ordenes(play, "wait 1", Paso(1), "wait 1");
		Sobre("doubleclick", "base");
		// A marked part is its colour halfway to red: base (0.6, 0.6, 0.6) becomes (0.8, 0.3,
		// 0.3).
		Igual(new Color(0.8f, 0.3f, 0.3f), ColorDe("base"));
		Assert.Contains(Dibujado("texture"), d => d.contenido == "base" && d.rect.x == 10);
		Ordenes("wait 3");
		// Framing ends at twice the length of the part's scale from its centre.
		Igual(new Vector3(0, 0.5f, 2), Camara().position + Camara().forward * 2 * new Vector3(6, 1, 6).magnitude);
		Sobre("doubleclick", "tornillo A");
		Igual(new Color(0.6f, 0.6f, 0.6f), ColorDe("base"));
		Igual(new Color(0.9f, 0.4f, 0.1f), ColorDe("tornillo A"));
	}

	[Fact]
	public void DobleClicEnElVacioEnUnaParteOcultaOLentoNoMarca() {
		Ordenes(play, "wait 1");
		Sobre("doubleclick", "base");
		// A double click on empty space unmarks. A hidden part cannot be marked, and two clicks
		// half a second apart do not count as a double click.
		Ordenes("wait 3", "doubleclick 100 200");
		Igual(new Color(0.6f, 0.6f, 0.6f), ColorDe("base"));
		Sobre("doubleclick", "base");
		Ordenes("wait 3");
		Sobre("doubleclick", "extrusor");
		Igual(new Color(0.6f, 0.6f, 0.6f), ColorDe("base"));
		Igual(new Color(0.2f, 0.7f, 0.3f), ColorDe("extrusor"));
		Ordenes("wait 1");
		Sobre("click", "base");
		Ordenes("wait 0.5");
		Sobre("click", "base");
		Igual(new Color(0.6f, 0.6f, 0.6f), ColorDe("base"));
	}

	[Fact]
	public void DesmarcarDevuelveElColorAisladoOElPropio() {
		Ordenes(play, "wait 0.1", Paso(5), "wait 1");
		Sobre("doubleclick", "motor");
		// The halfway-to-red mark starts from the isolated colour when the part is isolated, and
		// unmarking returns to that colour.
		Igual(Color.Lerp(aislado, Color.red, 0.5f), ColorDe("motor"));
		Ordenes("wait 3");
		Sobre("doubleclick", "carro");
		Igual(aislado, ColorDe("motor"));
		Igual(new Color(0.95f, 0.25f, 0.05f), ColorDe("carro"));
		Ordenes("wait 3", "doubleclick 100 200");
		Igual(new Color(0.9f, 0.5f, 0.1f), ColorDe("carro"));
	}

	[Fact]
	public void ElEncuadreIgnoraLaEntradaYLuegoSeQueda() {
		Ordenes("wait 0.1");
		Sobre("doubleclick", "base");
		// Drag and scroll made during the framing flight do not change where it ends.
		Ordenes("drag left 400 300 500 300", "scroll 5", "wait 3");
		Vector3 encuadre = Camara().position;
		Igual(new Vector3(17, 229, 0), Camara().eulerAngles);
		Ordenes("wait 1");
		Igual(encuadre, Camara().position);
	}

	[Fact]
	public void EspacioImprimeElEncuadre() {
		StringWriter salida = new StringWriter();
		TextWriter antes = Console.Out;
		// Console output is captured and always restored, so other tests keep printing normally.
		Console.SetOut(salida);
		try {
			Ordenes("key space");
		} finally {
			Console.SetOut(antes);
		}
		Assert.Equal("centros.Add(new Vector3(0f,6f,0f)); eulers.Add(new Vector3(17f,229f,0f)); distancias.Add(40f);", salida.ToString().Trim());
	}

	[Fact]
	public void InfoMuestraYOcultaLaImagenAcercaDe() {
		Ordenes("wait 0.1");
		// The info icon is drawn at alpha 0.2 until it is clicked; the about image then shows
		// until a click elsewhere.
		Assert.Equal(0.2f, Dibujado("texture").Single(d => d.contenido == "info").color.a);
		Ordenes("click 937 577");
		Assert.Equal(1, Dibujado("texture").Single(d => d.contenido == "info").color.a);
		Assert.Contains("about", Nombres("texture"));
		Ordenes("click 300 300");
		Assert.DoesNotContain("about", Nombres("texture"));
	}

	[Fact]
	public void SeguridadApagaLaCamaraYElReproductorFueraDeSuDireccion() {
		// The engine reset puts Application back to a standalone player before every test.
		Application.HacerWebPlayer("copia.unity3d", "http://localhost:8080/copia.unity3d");
		Ordenes("wait 0.1", play, "drag left 400 300 500 300", "wait 1");
		// Only the page address is drawn, with no buttons; Camara and Animacion are disabled, and
		// the drag does not turn the view.
		Assert.Equal(new[] { "http://localhost:8080/copia.unity3d" }, Nombres("label"));
		Assert.Empty(Dibujado("button"));
		Assert.False(escena.camara.GetComponent<Camara>().enabled);
		Assert.False(escena.camara.GetComponent<Animacion>().enabled);
		Igual(new Vector3(17, 229, 0), Camara().eulerAngles);
	}
}
