/*
 * Tests line of sight by casting a ray from one transform toward another and reporting whether the
 * first thing hit is the target.
 */
using UnityEngine;

public static class PhysicsHelper
{
	static RaycastHit rayHit = new RaycastHit();
	public static bool IsInLineOfSight(Transform from, Transform target, float HeightOffset)
	{
		if (from != null && target != null)
		{
			Vector3 toTarget = target.position - from.position;
			Ray RayPath = new Ray(from.position + Vector3.up * HeightOffset , toTarget);

			bool hasHit = Physics.Raycast(RayPath, out rayHit);

			if (hasHit && rayHit.transform == target) 
			{
				return true;
			}
		}
		
		return false;
	}
}
