using UnityEngine;

/// <summary>
/// The in-app store's object, kept across game resets.
/// </summary>
public class UIAPStore : MonoBehaviour
{
}
