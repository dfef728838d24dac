/*
 * Carries an optional type tag and three public handler slots that take one, two or three untyped
 * object arguments.
 */
using UnityEngine;

public class SelsaNiaMessagePassing {
	public object type;
	public delegate void GenericMessageDelegateType1(object obj);
	/// <summary>
	/// Each delegate field stays null until a handler is assigned, so calling it unassigned throws.
	/// </summary>
	public GenericMessageDelegateType1 GenericMessageDelegate1;

	public delegate void GenericMessageDelegateType2(object obj1, object obj2);
	public GenericMessageDelegateType2 GenericMessageDelegate2;
	public delegate void GenericMessageDelegateType3(object obj1, object obj2, object obj3);
	public GenericMessageDelegateType3 GenericMessageDelegate3;

	public SelsaNiaMessagePassing(object t = null) {
		type= t;
	}
}
