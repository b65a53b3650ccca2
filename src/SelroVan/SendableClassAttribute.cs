using System;

namespace SelroVan
{
    /// <summary>
    /// Marks a class whose [Data] fields may travel nested inside another object's data
    /// (see SelroVan.Utils.Serializer). Subclasses inherit the mark.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class SendableClassAttribute : Attribute
    {
    }
}
