using System;
using System.Linq;
using System.Linq.Expressions;
using Plugin.SEM.Interfaces;
using Plugin.SEM.Interfaces.DataStructures;


namespace Plugin.SEM.Infrastructure
{
    /// <summary>
    /// This attribute should be used on objects properties containing flat elements rather than sub-objects.
    /// This is required for the the CQ data to stay flat, and not include sub-objects. The latest is undesired
    /// since the key/values (Metadata dictionary) is serailized independently from the rest of the object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class FlatAttribute : Attribute
    {
    }

    /// <summary>
    /// This Attribute should be used on a collection of sub-gdes that have a key/value dictionary for metadata, 
    /// and where the entire Collection (e.g. List&lt;CqElement&gt; ) should be stored flat in the same dictionary 
    /// (rather than having each element with its own prefix)
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class FlatChildrenAttribute : Attribute
    {
    }
}
