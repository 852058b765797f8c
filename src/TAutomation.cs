using UnityEngine;

/// <summary>
/// Automatic camera work; the engine only resets it.
/// </summary>
public class TAutomation : MonoBehaviour
{
	public void ResetAuto()
	{
	}
}
