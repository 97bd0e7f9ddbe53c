using UnityEngine;

[AddComponentMenu("")]
[RequireComponent(typeof(Camera))]
public class WeatherShaderManager : MonoBehaviour
{
	public Shader WeatherSnow = null;
	public Shader WeatherRain = null;
	public Shader WeatherFog = null;
	
	public Material w_Material;

	public WeatherCondition oldCondition;
	public WeatherCondition nextCondition;
	public WeatherCondition currentCondition;
	public float weatherLerp;
	private float fadeDuration = 1.5f;

	protected virtual void Start()
	{
		enabled = false;
		AMCore.Instance.gameLayerManager.OnChangeLayerComplete += OnLayerChangeEnd;
	}
	
	private void OnLayerChangeEnd(GameLayerType layer)
	{
		enabled = (layer == GameLayerType.airport);
		if(enabled){
			oldCondition = currentCondition = nextCondition = AMCore.Instance.gameLayerManager.currentAirportWorldObject.weatherCondition;
			weatherLerp = 1;
		}
	}

	protected Material getWeatherMaterial()
	{
		if (w_Material == null)
		{
			Shader shader = getRightWeatherShader();
			if (shader != null)
			{
				w_Material = new Material (shader);
				w_Material.hideFlags = HideFlags.DontSave;
			}
			else
			{
				return null;
			}
		}
		return w_Material;
	}

	private Shader getRightWeatherShader(){
		
		switch (currentCondition)
		{
		case WeatherCondition.snow:
			return WeatherSnow;
		case WeatherCondition.rain:
			return WeatherRain;
		case WeatherCondition.fog:
			return WeatherFog;
		default:
			return null;
		}
	}

	private void KillMaterial()
	{
			if(w_Material)
			{
				Destroy(w_Material);
			}
			
			w_Material = null;
	}

	protected virtual void OnDisable()
	{
		KillMaterial();
	}
	
	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Material material = getWeatherMaterial();
		if(material == null)
		{		
			Graphics.Blit(source, destination);
		}
		else{
			Graphics.Blit (source, destination, material);
		}
	}

	public void ClearWeatherShader(){

		oldCondition = WeatherCondition.good;
		nextCondition = WeatherCondition.good;
		currentCondition = WeatherCondition.good;
		weatherLerp = 0f;
		KillMaterial();
	}

	public void ChangeWeather(WeatherCondition nextCondition, float fadeDuration = 1.5F){

#if DebugMode
		if(currentCondition != nextCondition && DebugMaster.LOGS_LEVEL >= 3) Debug.Log("Change WeatherShader from " + currentCondition.ToString() + " to " + nextCondition.ToString());
#endif

		this.fadeDuration = fadeDuration;
		if(nextCondition == oldCondition) return;
		this.nextCondition = nextCondition;

		if(oldCondition == WeatherCondition.good)
		{
			currentCondition = nextCondition;
			weatherLerp = 0;
		}
		else
		{
			weatherLerp = 1;
		}
	}

	void Update (){

		if(oldCondition == nextCondition) return;

		float t = Time.deltaTime/fadeDuration;
		float wl = weatherLerp;
		//good transitions
		if(oldCondition == WeatherCondition.good && nextCondition != WeatherCondition.good)
		{
			weatherLerp = Mathf.Clamp01(weatherLerp + t);
			if(weatherLerp == 1)
			{
				KillMaterial();
				oldCondition = nextCondition;
				currentCondition = nextCondition;
			}
		}
		else if(oldCondition != WeatherCondition.good) //Bad transition
		{
			weatherLerp = Mathf.Clamp01(weatherLerp - t);
			if(weatherLerp == 0)
			{
				KillMaterial();
				oldCondition = WeatherCondition.good;
				currentCondition = nextCondition;
			}
		}

		if(wl != weatherLerp && w_Material != null)
		{
			w_Material.SetFloat("_Lerp", weatherLerp);
		}
	}

	[ContextMenu ("good")]
	void setToGood()
	{
		ChangeWeather(WeatherCondition.good);
	}
	
	[ContextMenu ("snow")]
	void setToSnow()
	{
		ChangeWeather(WeatherCondition.snow);
	}

	[ContextMenu ("rain")]
	void setToRain()
	{
		ChangeWeather(WeatherCondition.rain);
	}

	[ContextMenu ("Fog")]
	void setToFog()
	{
		ChangeWeather(WeatherCondition.fog);
	}
}
