// Does the till's part in loading the plugin: it creates the plugin only when its licence grants
// the plugin's module, and disposes it on unload.
using System;
using System.Reflection;
using Plugin;
using Resto.Front.Api.Attributes;
using Resto.Front.Licensing;

var moduleId = typeof(EntryPoint).GetCustomAttribute<PluginLicenseModuleIdAttribute>().ModuleId;
Console.WriteLine($"Plugin {typeof(EntryPoint).FullName} needs licence module {moduleId}.");
if (!LicenseServer.Grants(moduleId))
{
    Console.WriteLine("The licence does not grant this module: the plugin is not loaded.");
    return;
}

using (new EntryPoint())
{
    Console.WriteLine("Plugin loaded.");
}
