/*
 * A custom attribute that pairs a Type with a free-text description, both set in the constructor
 * and exposed as public fields.
 */
using System;

internal class TypeDescriptionAttribute : Attribute
{
    public Type AnnotatedType;
    public string Description;

    public TypeDescriptionAttribute(Type type, string description)
    {
        AnnotatedType = type;
        Description = description;
    }
}
