/*
 * Static math utilities: angle conversions, clamping a vector's length, zero tests, rotating
 * vectors about world or arbitrary axes, and positions on linear, quadratic and cubic Bezier
 * curves and on a Catmull-Rom spline. The methods are independent of each other; the Bezier
 * functions reuse the cube and square helpers.
 */
using UnityEngine;
using System;

public static class MathHelper
{
	public const float PI = 3.14159265f;
	public const float PIBy2 = PI / 2.0f;
	public const float PIBy4 = PI / 4.0f;
	public const float PIBy8 = PIBy4 / 2.0f;

	public static double DegToRad(double DegreeValue)
	{
		return DegreeValue * (Math.PI / 180);
	}

	public static double RadToDeg(double RadianValue)
	{
		return RadianValue * (180 / Math.PI);
	}
	
	/// <summary>
	/// Only the length changes and the direction is kept; for example (3,4,0) with maxValue 2
	/// becomes (1.2,1.6,0). A zero vector stays zero because its normalized form is zero.
	/// </summary>
	public static void VecClamp(ref Vector3 vector, float minValue, float maxValue)
	{
		float magnitude = vector.magnitude;

		if (magnitude < minValue) 
		{
			vector = vector.normalized * minValue;
		}
		else if (magnitude > maxValue) 
		{
			vector = vector.normalized * maxValue;
		}
	}

	public static bool VecIsNull(Vector3 vec)
	{
		// float.Epsilon is the smallest positive float, so each test passes only for a component
		// equal to zero.
		if ((Mathf.Abs(vec.x) < float.Epsilon) && (Mathf.Abs(vec.y) < float.Epsilon) && (Mathf.Abs(vec.z) < float.Epsilon))
		{
			return true;
		}

		return false;
	}

	public static double VecAngle(Vector3 vec1, Vector3 vec2)
	{
		// The result is an angle in radians only for unit-length inputs; for other inputs the dot
		// product can leave [-1, 1], and Acos then returns NaN.
		return Math.Acos(Vector3.Dot(vec1, vec2));
	}

	public static Vector3 VecRotateAroundWorldXAxis(Vector3 vec, float degAngle)
	{
		Vector3 newVec = Vector3.zero;

		newVec = Quaternion.Euler(degAngle, 0, 0) * vec;

		return newVec;
	}

	public static Vector3 VecRotateAroundWorldYAxis(Vector3 vec, float degAngle)
	{
		Vector3 newVec = Vector3.zero;

		newVec = Quaternion.Euler(0, degAngle, 0) * vec;

		return newVec;
	}

	public static Vector3 VecRotateAroundWorldZAxis(Vector3 vec, float degAngle)
	{
		Vector3 newVec = Vector3.zero;

		newVec = Quaternion.Euler(0, 0, degAngle) * vec;

		return newVec;
	}

	public static Vector3 VecRotateAroundAxis(Vector3 vec, float degAngle, Vector3 axis)
	{
		Vector3 newVec = Vector3.zero;
		
		newVec = Quaternion.AngleAxis(degAngle, axis) * vec;
		
		return newVec;
	}


	public static float MTH_Cube(float value)
	{
		return Mathf.Pow(value, 3);
	}

	public static float MTH_Square(float value)
	{
		return Mathf.Pow(value, 2);
	}

	/// <summary>
	/// At f_T 0 this gives v_P0 and at 1 it gives v_P3, while v_P1 and v_P2 pull the curve without
	/// being reached; values outside 0..1 extrapolate.
	/// </summary>
	public static Vector3 MTH_CubicBezierCurve_PosGet(Vector3 v_P0, Vector3 v_P1, Vector3 v_P2, Vector3 v_P3, float f_T)
	{
		Vector3 v_result = (v_P0 * MathHelper.MTH_Cube(1-f_T)) +
						   (3 * v_P1 * f_T * MathHelper.MTH_Square(1 - f_T)) +
						   (3 * v_P2 * MathHelper.MTH_Square(f_T) * (1 - f_T)) +
							(v_P3 * MathHelper.MTH_Cube(f_T));

		return v_result;
	}

	public static Vector3 MTH_QuadracticBezierCurve_PosGet(Vector3 v_P0, Vector3 v_P1, Vector3 v_P2, float f_T)
	{
		Vector3 v_result = (v_P0 * MathHelper.MTH_Square(1 - f_T)) +
						   (2 * f_T * (1 - f_T) * v_P1) +
						   (MathHelper.MTH_Square(f_T) * v_P2);
		
		return v_result;
	}

	public static Vector3 MTH_LinearBezierCurve_PosGet(Vector3 v_P0, Vector3 v_P1, float f_T)
	{
		Vector3 v_result = ((v_P0 * (1 - f_T)) + (v_P1 * f_T));
		
		return v_result;
	}

	/// <summary>
	/// pts needs at least four points, and t runs from 0 to 1 over the whole spline, which passes
	/// through pts[1] to pts[Length-2]. With six points there are three sections: t 0.5 gives
	/// currPt 1 and u 0.5, and t 1 is clamped to the last section with u 1, which returns pts[4].
	/// </summary>
	static Vector3 MTH_CatMullCurve_PosGet( Vector3[] pts, float t ) { 
		int numSections = pts.Length - 3; 

		int currPt = Mathf.Min( Mathf.FloorToInt( t * (float) numSections ), numSections -1 ); 
		float u = t * (float) numSections - (float) currPt; 
	 
		Vector3 a = pts[currPt]; 
		Vector3 b = pts[currPt + 1]; 
		Vector3 c = pts[currPt + 2]; 
		Vector3 d = pts[currPt + 3]; 
	 
		return .5f * ( 
						(-a + 3f * b - 3f * c + d) * (u * u * u) 
			+			(2f * a - 5f * b + 4f * c - d) * (u * u) 
			+			(-a + c) * u 
			+			2f * b 
		); 
	} 
}
