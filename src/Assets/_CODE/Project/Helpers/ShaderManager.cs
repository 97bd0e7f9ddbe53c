/*
 * Runs a full-screen post effect on the attached camera, blitting each frame through a material
 * whose shader is chosen by the current era and the current airport's city type. The component
 * starts disabled and turns itself on only when a layer change finishes on the airport layer. The
 * material is built lazily on the first rendered frame and destroyed in OnDisable, so each
 * re-enable picks a shader for the era and city at that moment.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("")]
[RequireComponent(typeof(Camera))]
public class ShaderManager : MonoBehaviour
{
	public Shader pioneerAgeNormal = null;
	public Shader pioneerAgeCultural = null;
	public Shader pioneerAgeSport = null;
	public Shader pioneerAgeTropical = null;
	public Shader pioneerAgeBusniss = null;

	public Shader globalAgeNormal = null;
	public Shader globalAgeCultural = null;
	public Shader globalAgeSport = null;
	public Shader globalAgeTropical = null;
	public Shader globalAgeBusniss = null;

	public Shader jetAgeNormal = null;
	public Shader jetAgeCultural = null;
	public Shader jetAgeSport = null;
	public Shader jetAgeTropical = null;
	public Shader jetAgeBusniss = null;

	public Shader modernAgeNormal = null;
	public Shader modernAgeCultural = null;
	public Shader modernAgeSport = null;
	public Shader modernAgeTropical = null;
	public Shader modernAgeBusniss = null;

	/// <summary>
	/// Each list holds five shaders in the order Normal, Cultural, Sport, Tropical, Busniss, and
	/// the list position is read as the integer value of CityType, so that order must follow the
	/// enum's numbering.
	/// </summary>
	private List<Shader> pioneerAgeShaders = new List<Shader>();
	private List<Shader> globalAgeShaders = new List<Shader>();
	private List<Shader> jetAgeShaders = new List<Shader>();
	private List<Shader> modernAgeShaders = new List<Shader>();
	
	private Material m_Material;
	
	protected virtual void Start()
	{
		AMCore.Instance.gameLayerManager.OnChangeLayerComplete += OnLayerChangeEnd;
		// Disabling here stops OnRenderImage from running until OnLayerChangeEnd reports the
		// airport layer.
		enabled = false;
		// Unassigned inspector slots go into the lists as null entries.
		addingAllShadersToList();
	}
	
	private void OnLayerChangeEnd(GameLayerType layer)
	{
		enabled = (layer == GameLayerType.airport);
	}
	
	private void OnDestroy()
	{
		// The core's layer manager can already be gone at teardown, so unsubscribing is skipped
		// then.
		if(AMCore.Instance.gameLayerManager != null)
		{
			AMCore.Instance.gameLayerManager.OnChangeLayerComplete -= OnLayerChangeEnd;
		}
	}
	
	protected Material getMaterial()
	{
		// Once built, the cached material is kept even if the era or city changes, until OnDisable
		// destroys it.
		if (m_Material == null)
		{
			Shader shader = getRightShader();
			if (shader != null)
			{
				m_Material = new Material (shader);
				// HideAndDontSave keeps this runtime material out of the scene and out of saving,
				// so OnDisable has to destroy it explicitly.
				m_Material.hideFlags = HideFlags.HideAndDontSave;
			}
		}
		return m_Material;
	}
	
	private Shader getRightShader(){

		// An era not matched by the switch falls back to the pioneer list.
		List<Shader> list = pioneerAgeShaders;
		switch (AMCore.Instance.gameLayerManager.currentEra)
		{
		case Era.Pioneers:
			list =  pioneerAgeShaders;
			break;
		case Era.Global:
			list =  globalAgeShaders;
			break;
		case Era.Jet:
			list =  jetAgeShaders;
			break;
		case Era.Modern:
			list =  modernAgeShaders;
			break;
		default:
			break;
		}

		// For example, in the Jet era a CityType with value 2 selects the third entry,
		// jetAgeSport.
		int index = (int)AMCore.Instance.gameLayerManager.currentAirportWorldObject.CityType;

		return list[index]; 
	}
	
	protected virtual void OnDisable()
	{
		if (m_Material)
		{
			DestroyImmediate(m_Material);
		}
	}
	
	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Material material = getMaterial();
		// An empty shader slot gives no material, and the effect switches itself off instead of
		// blitting.
		if(material == null)
		{
			enabled = false;
			return;
		}
		Graphics.Blit (source, destination, material); 
	}

	private void addingAllShadersToList()
	{
			pioneerAgeShaders.Add(pioneerAgeNormal);
			pioneerAgeShaders.Add(pioneerAgeCultural);
			pioneerAgeShaders.Add(pioneerAgeSport);
			pioneerAgeShaders.Add(pioneerAgeTropical);
			pioneerAgeShaders.Add(pioneerAgeBusniss);
			
			globalAgeShaders.Add(globalAgeNormal);
			globalAgeShaders.Add(globalAgeCultural);
			globalAgeShaders.Add(globalAgeSport);
			globalAgeShaders.Add(globalAgeTropical);
			globalAgeShaders.Add(globalAgeBusniss);
			
			jetAgeShaders.Add(jetAgeNormal);
			jetAgeShaders.Add(jetAgeCultural);
			jetAgeShaders.Add(jetAgeSport);
			jetAgeShaders.Add(jetAgeTropical);
			jetAgeShaders.Add(jetAgeBusniss);
			
			modernAgeShaders.Add(modernAgeNormal);
			modernAgeShaders.Add(modernAgeCultural);
			modernAgeShaders.Add(modernAgeSport);
			modernAgeShaders.Add(modernAgeTropical);
			modernAgeShaders.Add(modernAgeBusniss);
	}
}
