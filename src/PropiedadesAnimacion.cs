/*
 * Holds per-part state. Start records the resting pose as posFin and eulerFin and saves the
 * renderer's materials and colors. Aislar swaps every material slot to the Aislado resource, and
 * DesAislar destroys those copies and restores the saved materials. Marcar tints toward red, and
 * DesMarcar restores either the original colors or the isolation color, depending on whether the
 * part is isolated.
 */
using UnityEngine;
using System.Collections.Generic;

public class PropiedadesAnimacion : MonoBehaviour {
	
	/// <summary>
	/// -1 is the starting value of estado.
	/// </summary>
	public int estado = -1;
	
	public Vector3 posFin;
	public Vector3 desplazamiento;
	
	public Vector3 eulerFin;
	public Vector3 rotacion;
	
	private List<Material> materialesOriginales;
	private List<Color> coloresOriginales;
	
	private Material materialAislado;
	private bool aislado;
	
	private bool marcado;
	
	public Texture2D thumbnail;
	
	void Start() {
		// POSICIÓN Y ROTACIÓN DE INICIO
		posFin = transform.position;
		eulerFin = transform.eulerAngles;
		
		// COLOR
		materialesOriginales = new List<Material>();
		coloresOriginales = new List<Color>();
		foreach(Material m in renderer.materials) {
			materialesOriginales.Add(m);
			coloresOriginales.Add(m.color);
		}
				
		materialAislado = (Material)Resources.Load("Aislado");
		
		aislado = false;
	}
	
	public void Aislar() {
		if(aislado) {
			return;	
		}
		
		aislado = true;
		
		// Copiar el material aislado y aplicarlo
		List<Material> ms = new List<Material>();
		for(int i = 0; i < materialesOriginales.Count; ++i) {
			ms.Add(materialAislado);
		}
		renderer.materials = ms.ToArray();

		aislado = true;

		// aislado is already true here, so only the isolated branches run: marked parts get the
		// isolation color halfway to red.
		for(int i = 0; i < coloresOriginales.Count; ++i) {
			Material m = renderer.materials[i];
			if(marcado) {
				if(aislado) {
					m.color = Color.Lerp(materialAislado.color, Color.red, 0.5f);
				}
				else {
					m.color = Color.Lerp(coloresOriginales[i], Color.red, 0.5f);
				}
			}
			else {
				if(aislado) {
					m.color = materialAislado.color;
				}
				else {
					m.color = coloresOriginales[i];
				}
			}
		}
	}
	
	public void DesAislar() {
		if(!aislado) {
			return;
		}
		
		aislado = false;
			
		for(int i = 0; i < renderer.materials.Length; ++i) {
			// Destroys the material instances currently on the renderer before the saved originals
			// go back on.
			Destroy(renderer.materials[i]);	
		}
			
		renderer.materials = materialesOriginales.ToArray();
		
		aislado = false;
	}
	
	public void Marcar() {
		foreach(Material m in renderer.materials) {
			// Blends each color halfway to red: white (1,1,1) becomes (1,0.5,0.5), and a second
			// call compounds the tint.
			m.color = Color.Lerp(m.color, Color.red, 0.5f);
		}
		
		marcado = true;
	}
	
	public void DesMarcar() {
		if(!aislado) {
			for(int i = 0; i < coloresOriginales.Count; ++i) {
				renderer.materials[i].color = coloresOriginales[i];
			}

		}
		else {
			for(int i = 0; i < coloresOriginales.Count; ++i) {
				renderer.materials[i].color = materialAislado.color;
			}
		}
		
		marcado = false;
	}
}
