/*
 * Maps enum fields to display strings: GetAlias reflects on the value's field and returns its
 * AliasAttribute text, or the enum's own name when none is attached.
 */
using System;
using System.Reflection;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
public class AliasAttribute : Attribute
{
	public string alias { get; private set; }

	public AliasAttribute(string alias)
	{
		this.alias = alias;
	}
}
public static class AliasAttributeExtention
{
	public static string GetAlias(this Enum value)
	{
		System.Reflection.FieldInfo field = value.GetType().GetField(value.ToString());
		AliasAttribute[] array = (AliasAttribute[])field.GetCustomAttributes(typeof(AliasAttribute), false);
		return (0 >= array.Length) ? value.ToString() : array[0].alias;
	}
}
