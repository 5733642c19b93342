/*
 * Concrete, empty subclass so the abstract container can be attached as a component.
 */
using UnityEngine;

public class EntityContainer : AEntityContainer
{

}
