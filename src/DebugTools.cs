/*! \file
 * \brief DebugTools class, defines a set of methods to allow english speaking programmers to add some debugging values to monitor.
*/
using System;
using System.Linq.Expressions;


// Debug tools class
public static class DebugTools {

	/*! \brief Add a value to be watched and modified (using + / - buttons) by reflection
	 * 
	 * \param parentInstance The instance in which your variable is contained (pass your class here, even if passing it with the watching method parameter you are calling)
	 * \param propertyExpression A lambda expression of your attribute or property's name.
	 * \param step Defines the amount that the add and remove display button will add or remove to the variable value
	*/
	public static void AddDebugValue<TParent, TType>(object parentInstance, Expression<Func<TParent, TType>> propertyExpression, float step) 
		where TType : struct 
	{
		// Forwards to the shared static list in DebugValuesWatcher; TType must be a value type, so
		// values are numbers, bools or similar structs.
		DebugValuesWatcher.AddDebugValue(parentInstance, propertyExpression, step);
	}

	/*! \brief Add a value to be watched and modified (using + / - buttons) by reflection.  
	 * @see AddDebugValue()
	 * 
	 * \note this method uses a step of 1
	 * 
	 * \param parentInstance The instance in which your variable is contained (pass your class here, even if passing it with the watching method parameter you are calling)
	 * \param propertyExpression A lambda expression of your attribute or property's name.
	 */
	public static void AddDebugValue<TParent, TType>(object parentInstance, Expression<Func<TParent, TType>> propertyExpression) 
		where TType : struct 
	{
		// Default step of 1; the int 1 widens to the float overload.
		AddDebugValue(parentInstance, propertyExpression, 1);
	}
}
