using System;
using System.Reflection;
using System.Linq.Expressions;

/// <summary>
/// Weakly held handle to one field or property of an object, read and written through reflection.
/// </summary>
public class DebugPointer{

	// Reference the instance
	private WeakReference _parentInstance;

	// either name by property or field
	private PropertyInfo _propInfo;
	private FieldInfo _fieldInfo;

	// check if pointer is still alive
	public bool IsAlive {
		// False once the owner has been collected; Value then reads null and ignores writes.
		get { if (_parentInstance == null || !_parentInstance.IsAlive){return false;} return true; }
	}

	// Value's name
	public String ValueName { get; private set; }
	// Value's type
	public Type ValueType { get; private set; }

	public void InitValue<TParent, TType> (object parentInstance, Expression<Func<TParent, TType>> propertyExpression) where TType : struct {

		// init pointer
		_parentInstance = new WeakReference(parentInstance);
		// retrieve the attribute information
		_propInfo = (((MemberExpression)propertyExpression.Body).Member) as PropertyInfo;
		_fieldInfo = (((MemberExpression)propertyExpression.Body).Member) as FieldInfo;

		// init varname and vartype :
		ValueName = (((MemberExpression)propertyExpression.Body).Member).Name;
		ValueType = typeof(TType);
	}

	// Setting a value using reflection
	public object Value { get { 
			if(!IsAlive){
				return null;
			}

			if(_fieldInfo != null){
				return _fieldInfo.GetValue(_parentInstance.Target);
			}
			return _propInfo.GetValue(_parentInstance.Target, null);
		} set {
			if(!IsAlive){
				return;
			}

			// Writes go through reflection with no conversion, so the assigned value must already
			// box to the member's own type.
			if(_fieldInfo != null){
				_fieldInfo.SetValue(_parentInstance.Target, value);
			} else {
				_propInfo.SetValue(_parentInstance.Target, value, null);
			}
		}	}

}
