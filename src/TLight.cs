using UnityEngine;

/// <summary>
/// A light, on the Light prefab beside a Light component.
/// </summary>
public class TLight : MonoBehaviour
{
	bool ambient = false;
	Color ambientColor;

	public void initialize(string name)
	{
		gameObject.name = name;
	}

	public void Point(Color color, Vector3 pos, float constant, float linear, float quadratic, float intensity, float range)
	{
		Light l = Place(LightType.Point, color, pos, intensity, constant);
		l.range = Reach(constant, linear, quadratic, range);
	}

	public void Flat(Color color, Vector3 pos, Vector3 dir, float intensity)
	{
		Place(LightType.Directional, color, pos, intensity, 1.0f);
		Aim(dir);
	}

	public void Spot(Color color, Vector3 pos, Vector3 dir, float constant, float linear, float quadratic, float intensity, float spotangle)
	{
		Light l = Place(LightType.Spot, color, pos, intensity, constant);
		l.range = Reach(constant, linear, quadratic, l.range);
		l.spotAngle = spotangle;
		Aim(dir);
	}

	/// <summary>
	/// The scene's ambient light; the Light component of this object is off.
	/// </summary>
	public void Ambient(Color color)
	{
		ambient = true;
		ambientColor = color;
		RenderSettings.ambientLight = color;
		GetComponent<Light>().enabled = false;
	}

	public void Switch(bool on)
	{
		if (ambient) {
			RenderSettings.ambientLight = on ? ambientColor : new Color(0, 0, 0, 1);
		} else {
			GetComponent<Light>().enabled = on;
		}
	}

	Light Place(LightType type, Color color, Vector3 pos, float intensity, float constant)
	{
		ambient = false;
		Light l = GetComponent<Light>();
		l.enabled = true;
		l.type = type;
		l.color = color;
		l.intensity = constant > 0 ? intensity / constant : intensity;
		transform.position = pos;
		return l;
	}

	/// <summary>
	/// Unity has no attenuation terms: the light's strength falls as 1/(constant + linear*d +
	/// quadratic*d*d), so constant (when above 0) divides the intensity, and the range ends where the linear and
	/// quadratic terms have cut it to a hundredth (never beyond the range given).
	/// </summary>
	static float Reach(float constant, float linear, float quadratic, float range)
	{
		float k = 99.0f * (constant > 0 ? constant : 1.0f);
		float d = range;
		if (quadratic > 0) {
			d = (-linear + Mathf.Sqrt(linear * linear + 4.0f * quadratic * k)) / (2.0f * quadratic);
		} else if (linear > 0) {
			d = k / linear;
		}
		return d < range ? d : range;
	}

	void Aim(Vector3 dir)
	{
		if (dir.magnitude > 0) {
			dir = dir.normalized;
			transform.eulerAngles = new Vector3(-(float)System.Math.Asin(dir.y) / TMath.DEGTORAD, (float)System.Math.Atan2(dir.x, dir.z) / TMath.DEGTORAD, 0);
		}
	}
}
