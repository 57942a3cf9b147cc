// Stand-in for the inspector [Dropdown("...")] attribute of an editor-attributes package: it only names the member
// that lists the choices in the Unity inspector; there is no inspector here, so it is a plain attribute.
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class DropdownAttribute : Attribute
{
    public string ValuesName { get; }

    public DropdownAttribute(string valuesName)
    {
        ValuesName = valuesName;
    }
}
