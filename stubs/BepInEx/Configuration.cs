// Stand-in for BepInEx's settings: a plain-text file of [Section] and
// "Key = value" lines, one per plug-in, and the entries bound to it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration;

public class ConfigFile
{
  private readonly string _path;
  private readonly Dictionary<ConfigDefinition, ConfigEntryBase> _entries = new();
  private readonly Dictionary<ConfigDefinition, string> _read = new();

  public event EventHandler<SettingChangedEventArgs> SettingChanged;

  public ConfigFile(string path)
  {
    _path = path;
    Read();
  }

  // The value in the file when it holds the key, else the default.
  public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue,
    ConfigDescription configDescription = null)
  {
    ConfigDefinition definition = new(section, key);
    if (_entries.TryGetValue(definition, out ConfigEntryBase bound)) return (ConfigEntry<T>)bound;

    ConfigEntry<T> entry = new(this, definition, defaultValue, configDescription);
    if (_read.TryGetValue(definition, out string text)) entry.BoxedValue = Parse(text, entry);
    _entries[definition] = entry;
    Save();
    return entry;
  }

  public bool TryGetEntry<T>(string section, string key, out ConfigEntry<T> entry)
  {
    _entries.TryGetValue(new ConfigDefinition(section, key), out ConfigEntryBase found);
    entry = found as ConfigEntry<T>;
    return entry != null;
  }

  public bool ContainsKey(ConfigDefinition key) => _entries.ContainsKey(key);

  public ConfigEntryBase this[ConfigDefinition key] => _entries[key];

  // Host: re-reads the file a user edited. Each changed entry raises SettingChanged.
  public void Reload()
  {
    // Raises no ConfigReloaded event afterwards in this stub, unlike BepInEx's Reload.
    Read();
    foreach (ConfigEntryBase entry in _entries.Values.ToList())
    {
      if (_read.TryGetValue(entry.Definition, out string text)) entry.BoxedValue = Parse(text, entry);
    }
  }

  internal void OnSettingChanged(ConfigEntryBase entry)
  {
    SettingChanged?.Invoke(this, new SettingChangedEventArgs(entry));
  }

  /// <summary>
  /// Text that doesn't convert throws from here, and so from Bind or Reload, in this stub; BepInEx
  /// logs a warning and leaves the entry's value as it was.
  /// </summary>
  internal static object Parse(string text, ConfigEntryBase entry)
  {
    Type type = entry.DefaultValue.GetType();
    return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
  }

  internal void Save()
  {
    StringBuilder text = new();
    foreach (IGrouping<string, ConfigEntryBase> section in _entries.Values.GroupBy(e => e.Definition.Section))
    {
      text.AppendLine($"[{section.Key}]").AppendLine();
      foreach (ConfigEntryBase entry in section)
      {
        text.AppendLine($"## {entry.Description?.Description}")
          .AppendLine($"# Default value: {Format(entry.DefaultValue)}")
          .AppendLine($"{entry.Definition.Key} = {Format(entry.BoxedValue)}").AppendLine();
      }
    }

    File.WriteAllText(_path, text.ToString());
  }

  private static string Format(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);

  private void Read()
  {
    _read.Clear();
    if (!File.Exists(_path)) return;

    string section = "";
    foreach (string raw in File.ReadAllLines(_path))
    {
      string line = raw.Trim();
      int eq = line.IndexOf('=');
      if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
      else if (!line.StartsWith("#") && eq > 0)
      {
        _read[new ConfigDefinition(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
      }
    }
  }
}

public abstract class ConfigEntryBase
{
  protected ConfigEntryBase(ConfigFile file, ConfigDefinition definition, object defaultValue,
    ConfigDescription description)
  {
    ConfigFile = file;
    Definition = definition;
    DefaultValue = defaultValue;
    Description = description;
  }

  public ConfigFile ConfigFile { get; }
  public ConfigDefinition Definition { get; }
  public object DefaultValue { get; }
  public ConfigDescription Description { get; }
  public abstract object BoxedValue { get; set; }
}

public class ConfigEntry<T> : ConfigEntryBase
{
  private T _value;

  internal ConfigEntry(ConfigFile file, ConfigDefinition definition, T defaultValue,
    ConfigDescription description) : base(file, definition, defaultValue, description)
  {
    _value = defaultValue;
  }

  // Held to the acceptable values; a change to a bound entry is saved and
  // raises SettingChanged.
  public T Value
  {
    get => _value;
    set
    {
      if (Description?.AcceptableValues != null) value = (T)Description.AcceptableValues.Clamp(value);
      if (Equals(_value, value)) return;

      _value = value;
      if (!ConfigFile.ContainsKey(Definition)) return;
      ConfigFile.Save();
      ConfigFile.OnSettingChanged(this);
    }
  }

  public override object BoxedValue
  {
    get => Value;
    set => Value = (T)value;
  }
}

public class ConfigDefinition
{
  /// <summary>
  /// Takes any section and key in this stub; BepInEx throws an ArgumentException when either holds
  /// a character that would break the file, such as '=', a bracket or a line break.
  /// </summary>
  public ConfigDefinition(string section, string key)
  {
    Section = section;
    Key = key;
  }

  public string Section { get; }
  public string Key { get; }

  public override bool Equals(object obj) => obj is ConfigDefinition other &&
    other.Section == Section && other.Key == Key;

  public override int GetHashCode() => (Section + "\n" + Key).GetHashCode();
}

public class ConfigDescription
{
  public ConfigDescription(string description, AcceptableValueBase acceptableValues = null,
    params object[] tags)
  {
    Description = description;
    AcceptableValues = acceptableValues;
    Tags = tags;
  }

  public string Description { get; }
  public AcceptableValueBase AcceptableValues { get; }
  public object[] Tags { get; }
}

public abstract class AcceptableValueBase
{
  public abstract object Clamp(object value);
}

public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
{
  private readonly T _min;
  private readonly T _max;

  /// <summary>
  /// Accepts any pair in this stub; BepInEx's range throws an ArgumentException when the minimum is
  /// not below the maximum.
  /// </summary>
  public AcceptableValueRange(T minValue, T maxValue)
  {
    _min = minValue;
    _max = maxValue;
  }

  public override object Clamp(object value)
  {
    if (_min.CompareTo(value) > 0) return _min;
    return _max.CompareTo(value) < 0 ? _max : value;
  }
}

public class SettingChangedEventArgs : EventArgs
{
  public SettingChangedEventArgs(ConfigEntryBase changedSetting)
  {
    ChangedSetting = changedSetting;
  }

  public ConfigEntryBase ChangedSetting { get; }
}
