/*
 * Fades an object's enabled renderers out with a dissolve shader and then reacts once. Begin swaps
 * in a material per renderer and remembers each renderer's first shared material in originals.
 * Update then advances amount by dissolveSpeed per second and writes it to _Amount until it
 * reaches 1, when it calls OnDissolved. Restore puts the remembered materials back. An amount
 * below zero means idle.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dissolve : MonoBehaviour
{
	public Shader dissolveShader;
	public Texture dissolvePattern;
	public Color dissolveEmissionColor = Color.white;
	public float dissolveSpeed = 1.0f;
	public float dissolveThickness = 0.1f;

	/// <summary>
	/// Only the first material seen for each renderer is kept, so repeated Begin calls still
	/// restore the material from before any dissolve.
	/// </summary>
	protected Dictionary<Renderer, Material> originals = new Dictionary<Renderer, Material>();
	protected List<Material> materials = new List<Material>();
	protected float amount = -1.0f;

	public void DissolveIt()
	{
		Begin(transform);
	}

	protected void Begin(Transform root)
	{
		materials.Clear();
		foreach (Renderer r in root.GetComponentsInChildren<Renderer>())
		{
			if (!r.enabled)
				continue;

			if (!originals.ContainsKey(r))
				originals.Add(r, r.sharedMaterial);

			// Without a dissolve shader, the renderer's own instanced material is edited in place.
			Material m = dissolveShader != null ? new Material(dissolveShader) : r.material;
			if (r.sharedMaterial != null && m != r.sharedMaterial)
				m.mainTexture = r.sharedMaterial.mainTexture;
			m.SetTexture("_DissolveSrc", dissolvePattern);
			m.SetColor("_DissolveColor", dissolveEmissionColor);
			m.SetFloat("_Thickness", dissolveThickness);
			m.SetFloat("_Amount", 0.0f);
			r.material = m;
			materials.Add(m);
		}
		amount = 0.0f;
	}

	protected virtual void Update()
	{
		if (amount < 0.0f)
			return;

		amount += dissolveSpeed * Time.deltaTime;
		foreach (Material m in materials)
			m.SetFloat("_Amount", Mathf.Clamp01(amount));

		if (amount >= 1.0f)
		{
			// Amount is reset before OnDissolved so the callback runs only once. At speed 1 this
			// comes about one second after Begin.
			amount = -1.0f;
			OnDissolved();
		}
	}

	protected virtual void OnDissolved()
	{
		gameObject.SetActive(false);
	}

	protected void Restore()
	{
		amount = -1.0f;
		foreach (KeyValuePair<Renderer, Material> pair in originals)
		{
			if (pair.Key != null)
				pair.Key.sharedMaterial = pair.Value;
		}
		originals.Clear();
		materials.Clear();
	}
}
