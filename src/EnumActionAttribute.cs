/*
 * Method-only attribute that keeps the Type passed to its constructor in the public field
 * enumType.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Method)]
public class EnumActionAttribute : PropertyAttribute {

	public Type enumType;
	
	public EnumActionAttribute(Type enumType) {
		this.enumType = enumType;
	}
}
