/*
 * Marker attribute for fields, at most one per field and inherited, holding no data.
 */
using UnityEngine;
using System;

[AttributeUsageAttribute(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class SkinIDAttribute : PropertyAttribute {
    public SkinIDAttribute() { }
}
