/*
 * TriggerEventDispatcher variant that requires an EntityController on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(EntityController))]
public class EntityTriggerDispatcher : TriggerEventDispatcher
{

}
