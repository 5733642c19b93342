using UnityEngine;

/// <summary>
/// Makes the HP gauges shown over non-hero characters.
/// </summary>
public class HPGaugeManager : MonoBehaviour
{
	public HPGaugeController HPGaugePrefab;
	public Transform Holder;

	/// <summary>
	/// A new gauge under the holder following that character; the caller destroys it
	/// </summary>
	public HPGaugeController CreateHPGauge(EntityController entityController)
	{
		var obj = Instantiate(HPGaugePrefab.gameObject);
		obj.transform.SetParent(Holder != null ? Holder : transform, false);
		var gauge = obj.GetComponent<HPGaugeController>();
		gauge.Initialize(entityController);
		return gauge;
	}
}
