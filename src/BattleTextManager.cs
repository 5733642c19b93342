using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floats damage and heal numbers over characters, one text style per kind.
/// </summary>
public class BattleTextManager : MonoBehaviour
{
	public enum TextTypes
	{
		EnemyDamage,
		CriticalEnemyDamage,
		PlayerDamage,
		GuardDamage,
		Heal,
		SPDamage,
		SPHeal,
	}

	public Text TextPrefab;
	public Color[] TypeColors = new Color[0];
	public float Lifetime = 1f;

	/// <summary>
	/// A text (on a world-space canvas) at the target, removed after Lifetime
	/// </summary>
	public void SpawnText(TextTypes textType, string text, Transform target)
	{
		if (TextPrefab == null)
		{
			return;
		}

		var obj = Instantiate(TextPrefab.gameObject);
		obj.transform.SetParent(transform, false);
		var label = obj.GetComponent<Text>();
		label.text = text;
		if ((int)textType < TypeColors.Length)
		{
			label.color = TypeColors[(int)textType];
		}

		if (target != null)
		{
			obj.transform.position = target.position;
		}
		Destroy(obj, Lifetime);
	}
}
