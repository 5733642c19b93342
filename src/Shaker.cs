/*
 * Gives a random x/y shake offset with each axis in [-1,1], at full strength until ratio 0.75 and
 * then fading linearly to zero at 1.
 */
using UnityEngine;

public class Shaker
{
	public static Vector3 GetShakeValue (float ratio)
	{
		Vector3 gestureShakeOffset = Vector3.zero;
		ratio = Mathf.Clamp01 (ratio);
		// Example: ratio 0.875 gives 4*0.875-3 = 0.5, so the amplitude is 0.5.
		float l_trend_x = 1f - Mathf.Clamp (4f * ratio -3f, 0f, 1f);

		float random_x = (Random.value * 2 - 1);
		float random_y = (Random.value * 2 - 1);

		random_x *= l_trend_x;
		random_y *= l_trend_x;
		
		gestureShakeOffset.x = random_x;
		gestureShakeOffset.y = random_y;
		
		return gestureShakeOffset;
	}
}
