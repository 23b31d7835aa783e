/*
 * An empty marker for a parameter, usable at most once and not inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Parameter, AllowMultiple=false, Inherited=false)]
public sealed class ParameterTagAttribute : Attribute
{
    public ParameterTagAttribute() {}
}
