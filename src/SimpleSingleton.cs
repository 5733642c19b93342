using UnityEngine;

public abstract class SimpleSingleton<T> : ASingleton<T> where T : MonoBehaviour
{
	/// <summary>
	/// Protected constructor to prevent instanciation
	/// </summary>
	protected SimpleSingleton() {}
	
	/// <summary>
	/// Get the "SimpleSingleton" by calling the TryFindInstance method of base class "ASingleton"
	/// If there's no instance found, returns null
	/// </summary>
	public static T GetInstance 
	{
		get 
		{
			// Each read repeats TryFindInstance and overwrites instance with the result, null
			// included.
			instance = ASingleton<T>.TryFindInstance();
			
			return instance;
		}
	}
	
	/// <summary>
	/// Returns the type of the singleton instance
	/// </summary>
	public override string TypeName 
	{
		get { return "SimpleSingleton"; }
	}
}
