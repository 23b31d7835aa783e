/*
 * An empty marker attribute that can be placed on assemblies, classes or methods.
 */
using System;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
public sealed class CodeMarkerAttribute : Attribute
{
    public CodeMarkerAttribute() {}
}
