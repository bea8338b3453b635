// Stand-in for Jötunn's settings helper. It binds through BepInEx and keeps
// synced (admin-only, sent to clients by a server) and order in the
// description's tags. There is no server here, so nothing is sent.
using BepInEx.Configuration;

namespace Jotunn.Extensions;

public static class ConfigFileExtensions
{
  public static ConfigEntry<T> BindConfig<T>(this ConfigFile config, string section, string key,
    T defaultValue, string description, bool synced = true, int? order = null,
    AcceptableValueBase acceptableValues = null)
  {
    return config.Bind(section, key, defaultValue,
      new ConfigDescription(description, acceptableValues, (synced, order)));
  }
}
