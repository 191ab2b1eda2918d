/*
 * Field attribute that can be applied several times to one field; it keeps a function name, a
 * display name and optional arguments as read-only properties.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
public sealed class ButtonAttribute : PropertyAttribute
{
    public ButtonAttribute(string function, string name, params object[] parameters)
    {
        Function = function;
        Name = name;
        Parameters = parameters;
    }

    public string Function { get; private set; }
    public string Name { get; private set; }
    public object[] Parameters { get; private set; }
}
