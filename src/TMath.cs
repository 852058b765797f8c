/*
 * Static math helpers for Unity's Matrix4x4, Euler-angle rotation matrices and motion easing; the
 * rotation and translation helpers build a fresh matrix and post-multiply it into the caller's
 * matrix.
 */
using UnityEngine;
using System.Xml.Serialization;


public class TMath : MonoBehaviour {
	/// <summary>
	/// Degrees to radians, pi over 180.
	/// </summary>
	public static float DEGTORAD = 0.017453292f;
	 public static float Rand()
	{
		return UnityEngine.Random.value;
	}
	
	  public static void transformVect(Matrix4x4 mtx,ref Vector3 vect)
	{
		// A temporary is needed because vect.x is overwritten before y and z are computed from the
		// old x.
		float[] v=new float[3];


		// Applies the upper three rows, the 3x3 part plus the translation in column 3, with no
		// bottom row or perspective divide.
		v[0] = vect.x*mtx[0,0] + vect.y*mtx[0,1] + vect.z*mtx[0,2] + mtx[0,3];	
		v[1] = vect.x*mtx[1,0] + vect.y*mtx[1,1] + vect.z*mtx[1,2] + mtx[1,3];	
		v[2] = vect.x*mtx[2,0] + vect.y*mtx[2,1] + vect.z*mtx[2,2] + mtx[2,3];	
		vect.x = v[0];
		vect.y = v[1];
		vect.z = v[2];

	}
	public static void setRotationMatrixX (ref Matrix4x4 m,float rot) 
	{
		Matrix4x4 R=Matrix4x4.identity;
		setRotationDegrees(ref R, new Vector3(rot,0,0));
		// Post-multiplying means that, applied to a point, R acts before the transform already in
		// m.
		m*=R;
	}

	public static void setRotationMatrixY (ref Matrix4x4 m,float rot) 
	{
		Matrix4x4 R=Matrix4x4.identity;
		setRotationDegrees(ref R, new Vector3(0,rot,0));
		m*=R;
	}

	public static void setTranslationMatrix (ref Matrix4x4 m,float X,float Y,float Z) 
	{
		Matrix4x4 T=Matrix4x4.identity;
		setTranslation(ref T,new Vector3(X,Y,Z));
		m*=T;
	}

	public static void setTranslation(ref Matrix4x4 M, Vector3 translation)
	{	
		M[0,3]=translation.x;
		M[1,3]=translation.y;
		M[2,3]=translation.z;
	}
	
  public static void setRotationDegrees( ref Matrix4x4 m,Vector3 rotation)
	{
		setRotationRadians(ref m,rotation *  DEGTORAD);
	}

  public static void setRotationRadians( ref Matrix4x4 M, Vector3 rotation)
	{

			float cr = Mathf.Cos(rotation.x); 
			float sr = Mathf.Sin(rotation.x); 
			float cp = Mathf.Cos(rotation.y);  
			float sp = Mathf.Sin(rotation.y);  
			float cy = Mathf.Cos(rotation.z);  
			float sy = Mathf.Sin(rotation.z);
			
			float srsp = sr*sp;
			float crsp = cr*sp;
			
			// Only the 3x3 part is written, leaving translation and the bottom row as they were;
			// the result is Rz·Ry·Rx. Example: x = 90 degrees gives M[2,1] = 1 and M[1,2] = -1, so
			// +Y turns into +Z.
			M[0,0]=cp*cy;
			M[1,0]=cp*sy;
			M[2,0]=-sp;
			
			M[0,1]=srsp*cy-cr*sy;
			M[1,1]=srsp*sy+cr*cy;
			M[2,1]=sr*cp;
			
			M[0,2]=crsp*cy+sr*sy;
			M[1,2]=crsp*sy-sr*cy;
			M[2,2]=cr*cp;
	}


	/// <summary>
	/// A motion's progress t (0..1) eased by its type: "uniform" linear, "humanlike" in and out,
	/// anything else ("servo") out.
	/// </summary>
	public static float Ease(string type, float t)
	{
		t = Mathf.Clamp01(t);
		if (type == "uniform") {
			return t;
		}
		if (type == "humanlike") {
			// Smoothstep: t = 0.25 gives 0.15625 and t = 0.5 gives 0.5.
			return t * t * (3.0f - 2.0f * t);
		}
		// Quadratic ease-out: t = 0.5 gives 0.75.
		return 1.0f - (1.0f - t) * (1.0f - t);
	}

	/// <summary>
	/// A motion's duration: its standard duration over speed; a speed <= 0 means the default, 1.
	/// </summary>
	public static float Duration(float standard, float speed)
	{
		// Example: standard 2 and speed 4 give 0.5; speed 0 gives 2.
		return standard / (speed > 0 ? speed : 1.0f);
	}

	public static float Ease(E_CAMERA_TYPE type, float t)
	{
		// ECT_UNIFORM and ECT_HUMANLIKE map to their own curves; every other camera type uses the
		// servo curve.
		return Ease(type == E_CAMERA_TYPE.ECT_UNIFORM ? "uniform" : type == E_CAMERA_TYPE.ECT_HUMANLIKE ? "humanlike" : "servo", t);
	}
}
