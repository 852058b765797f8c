/*
 * Countdown timer: wait(time) raises a status flag that Update clears after about time seconds of
 * frame time, unless clearStatus clears it first.
 */
using UnityEngine;

public class TDirect : MonoBehaviour {

	float t;
	float until;
	bool status;
	
	void Awake()
	{
		initialize();
	}
	
	public void initialize () {
		until = 0.0f;
		status = false;
	}
	
	void Update () {
		if (t > until) {
			status = false;
		}
		
		if (!status)
		{
			return;	
		}
		
		until -= Time.deltaTime;
		
		if (until <= 0.0f)
		{
			status = false;
		}
	}
	
	public void wait(float time)
	{
		until = time;	
		t = 0.0f;
		status = true;
	}
	
	public bool GetStatusWait()
	{
		return status;
	}
	
	public void clearStatus()
	{
		status = false;	
	}
	
}
