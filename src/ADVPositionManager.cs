using UnityEngine;

/// <summary>
/// The ADV stage's standing slots and layers: slot 1 is left, 2 the centre, 3 right (any other
/// id is the centre). The layer of the last object shown is the current (front) one; a layer
/// whose object has faded out is set back as a temporary one.
/// </summary>
public class ADVPositionManager : MonoBehaviour
{
  public const float SlotSpacing = 320f;

  private static ADVPositionManager instance;

  public static ADVPositionManager Instance
  {
    get { return instance; }
  }

  /// <summary>
  /// The layer that holds the object shown last, null when none is shown.
  /// </summary>
  public RectTransform CurrentParent { get; private set; }

  private void Awake()
  {
    instance = this;
  }

  private void OnDestroy()
  {
    if (instance == this)
      instance = null;
  }

  public Vector3 GetADVPosition(int positionID)
  {
    switch (positionID)
    {
      case 1:
        return new Vector3(-SlotSpacing, 0f, 0f);
      case 3:
        return new Vector3(SlotSpacing, 0f, 0f);
      default:
        return Vector3.zero;
    }
  }

  /// <summary>
  /// Makes the layer the current one and brings it to the front.
  /// </summary>
  public void SetParentCurrent(RectTransform parent)
  {
    if (parent == null)
      return;
    CurrentParent = parent;
    parent.SetAsLastSibling();
  }

  /// <summary>
  /// The layer is no longer the current one; toBack sends it behind the others.
  /// </summary>
  public void SetParentTemp(RectTransform parent, bool toBack)
  {
    if (parent == null)
      return;
    if (CurrentParent == parent)
      CurrentParent = null;
    if (toBack)
      parent.SetAsFirstSibling();
  }
}
