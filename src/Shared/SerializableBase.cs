/*
 * Keeps property values in a dictionary keyed by name, so data-contract serialization stores them
 * as one map and tolerates entries the current type no longer knows. Properties read through Get
 * or GetValue and write through Set, keyed by the calling member's name. A miss stores the type's
 * default and returns it. The serialization hooks copy the live map into the single serialized
 * field and back again. They also merge defaults captured by ApplyDefaultValues and move unmatched
 * or unreadable entries into a side map that GetUnknownData exposes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Plugin.SEM.Infrastructure.Shared
{
  [DataContract(IsReference = true)]
  public class SerializableBase : INotifyPropertyChanged
  {
    /// <summary>
    /// Holds data only around serialization: it carries the live map out while writing and the
    /// stored map in while reading. It is nulled afterwards.
    /// </summary>
    [DataMember]
    private Dictionary<string, object> properties;

    /// <summary>
    /// Live value store that the accessors read and write, keyed by property name.
    /// </summary>
    [NonSerialized]
    private Dictionary<string, object> serialized;

    [NonSerialized]
    private Dictionary<string, object> unknown;

    [NonSerialized]
    private Dictionary<string, object> defaultProperties;

    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    public SerializableBase()
    {
      this.serialized = new Dictionary<string, object>();
      this.unknown = new Dictionary<string, object>();
    }

    /// <summary>
    /// Applies the default values.
    /// </summary>
    protected void ApplyDefaultValues()
    {
      // Snapshots the values set so far as defaults for later deserialized data, so only values
      // set before this call count.
      this.defaultProperties = new Dictionary<string, object>(this.serialized);
    }

    /// <summary>
    /// Data-contract deserialization does not run constructors, so each map is created here before
    /// the data arrives.
    /// </summary>
    [OnDeserializing]
    private void OnDeserializing(StreamingContext context)
    {
      if (this.defaultProperties == null)
      {
        this.defaultProperties = new Dictionary<string, object>();
      }

      if (this.properties == null)
      {
        this.properties = new Dictionary<string, object>();
      }

      if (this.serialized == null)
      {
        this.serialized = new Dictionary<string, object>();
      }

      if (this.unknown == null)
      {
        this.unknown = new Dictionary<string, object>();
      }
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
      this.serialized = this.properties ?? new Dictionary<string, object>();

      // A missing key takes its default. A stored UnknownTypeHolder is moved to unknown and
      // replaced by the default. Two non-null values whose type names differ throw.
      foreach (var prop in this.defaultProperties.Keys)
      {
        if (!this.serialized.ContainsKey(prop))
        {
          this.serialized.Add(prop, this.defaultProperties[prop]);
        }
        else
        {
          object newProp = this.defaultProperties[prop];
          object oldProp = this.serialized[prop];

          if (oldProp != null && oldProp.GetType() == typeof(UnknownTypeHolder))
          {
            this.unknown.Add(prop, oldProp);
            this.serialized[prop] = newProp;
          }
          else if (oldProp != null && newProp != null && oldProp.GetType().Name != newProp.GetType().Name)
          {
            throw new InvalidDataException("Data with different types cannot be serialized to the same name.");
          }
        }
      }

      var propertyInfos = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
      // Moves to unknown each key that matches no property of that name on the runtime type, at
      // any visibility. ToList lets the loop remove entries while it runs.
      foreach (var property in this.serialized.Keys.ToList())
      {
        if (!propertyInfos.Any(x => x.Name == property))
        {
          this.unknown.Add(property, this.serialized[property]);
          this.serialized.Remove(property);
        }
      }

      this.properties = null;
    }

    [OnSerializing]
    private void OnSerializing(StreamingContext context)
    {
      this.properties = new Dictionary<string, object>(this.serialized);
    }

    [OnSerialized]
    private void OnSerialized(StreamingContext context)
    {
      this.properties = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected object Get([CallerMemberName] string name = null)
    {
      return this.Get(this.serialized, name);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private object Get(Dictionary<string, object> data, string propertyName)
    {
      if (data.TryGetValue(propertyName, out var value))
      {
        return value;
      }

      // The default's type is the caller's declared return type, so this path must be reached from
      // a property getter.
      var defaultValue = GetDefaultValue(GetDynamicCallerType());
      data[propertyName] = defaultValue;
      return defaultValue;
    }

    protected T GetValue<T>([CallerMemberName] string name = null)
    {
      return this.GetValue<T>(this.serialized, name);
    }

    private T GetValue<T>(Dictionary<string, object> data, string propertyName)
    {
      if (data.TryGetValue(propertyName, out var value))
      {
        // Throws InvalidCastException if the stored value is not a T.
        return (T)value;
      }

      var defaultValue = (T)GetDefaultValue(typeof(T));
      data[propertyName] = defaultValue;
      return defaultValue;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static Type GetDynamicCallerType()
    {
      // Skipping three frames passes this method and both Get overloads and lands on the property
      // getter. NoInlining keeps those frames in place.
      return (new StackTrace(3).GetFrame(0).GetMethod() as MethodInfo).ReturnType;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static object GetDefaultValue(Type type)
    {
      if (!type.IsValueType)
      {
        return null;
      }

      return Activator.CreateInstance(type);
    }

    /// <summary>
    /// Reading the current value may insert a default entry. A first Set(0) on an int property
    /// stores 0, compares equal and returns false without raising PropertyChanged.
    /// </summary>
    protected bool Set<T>(T newValue, [CallerMemberName] string name = null)
    {
      // Direct get of serialized object
      var currentValue = this.GetValue<T>(this.serialized, name);

      if (EqualityComparer<T>.Default.Equals(newValue, currentValue))
      {
        return false;
      }

      this.serialized[name] = newValue;
      this.OnPropertyChanged(name);

      return true;
    }

    public ReadOnlyDictionary<string, object> GetUnknownData()
    {
      // Wraps the live unknown map, so later changes to that map show through.
      return new ReadOnlyDictionary<string, object>(this.unknown);
    }

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }

  /// <summary>
  /// Holds the inner XML of an element verbatim and writes it back unchanged inside the
  /// serializer's own wrapper element.
  /// </summary>
  public class UnknownTypeHolder : IXmlSerializable
  {
    public string RawData { get; set; }

    public XmlSchema GetSchema()
    {
      return null;
    }

    public void ReadXml(XmlReader reader)
    {
      this.RawData = reader.ReadInnerXml();
    }

    public void WriteXml(XmlWriter writer)
    {
      writer.WriteRaw(this.RawData);
    }
  }
}
