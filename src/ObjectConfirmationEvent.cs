/*
 * Unity event type that passes an AEntityData_Leveled value to its listeners.
 */
using Models;
using UnityEngine.Events;

[System.Serializable]
public class ObjectConfirmationEvent : UnityEvent<AEntityData_Leveled> { }
