/*
 * These are identity constants read by Plugin's BepInPlugin attribute, its Harmony instance and
 * its load message.
 */
namespace RoundManagerObjectReferenceFix;

public static class PluginInfo
{
    public const string PLUGIN_GUID = "RoundManagerObjectReferenceFix";
    public const string PLUGIN_NAME = "RoundManagerObjectReferenceFix";
    public const string PLUGIN_VERSION = "1.0.1";
}
