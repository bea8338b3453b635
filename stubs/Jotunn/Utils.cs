// Stand-in for Jötunn's network attributes. The handshake between peers that
// reads them is not rebuilt.
using System;

namespace Jotunn.Utils;

public enum CompatibilityLevel
{
  EveryoneMustHaveMod
}

public enum VersionStrictness
{
  Minor
}

public enum AdminOnlyStrictness
{
  Always
}

[AttributeUsage(AttributeTargets.Class)]
public class NetworkCompatibilityAttribute : Attribute
{
  public NetworkCompatibilityAttribute(CompatibilityLevel level, VersionStrictness versionStrictness)
  {
  }
}

[AttributeUsage(AttributeTargets.Class)]
public class SynchronizationModeAttribute : Attribute
{
  public SynchronizationModeAttribute(AdminOnlyStrictness strictness)
  {
  }
}
