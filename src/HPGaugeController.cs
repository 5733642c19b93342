using UnityEngine;

/// <summary>
/// The HP gauge of one character, kept over it on screen.
/// </summary>
public class HPGaugeController : MonoBehaviour
{
	public UIGauge Gauge;
	public Vector3 WorldOffset = new Vector3(0f, 2f, 0f);

	private EntityController entityController;

	public void Initialize(EntityController entity)
	{
		entityController = entity;
		RefreshValue();
	}

	void Update()
	{
		RefreshValue();
	}

	private void RefreshValue()
	{
		if (Gauge != null && entityController != null && entityController.CharacteristicsController != null)
		{
			var maxHP = entityController.CharacteristicsController.MaxHP;
			Gauge.SetValue(maxHP > 0 ? (float)entityController.CharacteristicsController.CurrHP / maxHP : 0f);
		}
	}

	/// <summary>
	/// Puts the gauge (on a world-space canvas) over that position
	/// </summary>
	public void RefreshPosition(Vector3 worldPosition)
	{
		transform.position = worldPosition + WorldOffset;
	}
}
