using UnityEngine;

/// <summary>
/// A light, on the Light prefab beside a Light component.
/// </summary>
public class TLight : MonoBehaviour
{
	public void initialize(string name) { }
	public void Point(Color color, Vector3 pos, float constant, float linear, float quadratic, float intensity, float range) { }
	public void Flat(Color color, Vector3 pos, Vector3 dir, float intensity) { }
	public void Spot(Color color, Vector3 pos, Vector3 dir, float constant, float linear, float quadratic, float intensity, float spotangle) { }
	public void Ambient(Color color) { }
	public void Switch(bool on) { }
}
