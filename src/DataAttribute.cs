using System;

/// <summary>
/// Specifies a field to be Photon serialized.
/// </summary>
[AttributeUsageAttribute(AttributeTargets.Field)]
public class DataAttribute : Attribute
{
    /// <summary>
    /// Config field code.
    /// </summary>
    public byte code { get; set; }

    /// <summary>
    /// When true this property or field should not be serialized directly
    /// but a new property or field with a name consisting of the orginal name
    /// ending with "Optional" and of type Dictionary&lt;byte, object&gt; should be
    /// defined and used instead.
    /// This permits backwards compatible extension of the config serialization
    /// in order to be consumable by old versions.
    /// </summary>
    public bool isOptional { get; set; }

    public string name { get; set; }

    /// <summary>
    /// Usage is limited to fields, so marking a property fails to compile. Values are set as named
    /// arguments, e.g. [Data(code = 3, isOptional = true)].
    /// </summary>
    public DataAttribute()
    {
    }
}
