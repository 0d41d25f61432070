/*
 * Exposes HTTP routes that read and write configuration through ConfigModule and
 * SettingsParameterModule, using the config held on the shared session. The specific-config routes
 * work on one named parameter and, after a save, reload the whole config into the shared session
 * before returning the stored value.
 */
using PrisaLor.Model;
using LorsaLio.Module;
using IxnoNo.SpecialNeedsConfig;
using Nancy;
using Nancy.ModelBinding;

namespace PrisaLor.Module
{
    public sealed class SpecialNeedSettingsModule : NancyModule
    {
        public SpecialNeedSettingsModule()
        {
            Get("/GetExpressRetailSettings", async parameter => Response.AsJson(await ConfigModule.GetHandicappedSettings(SessionDispatcher.SharedSession.CurrentConfig)));

            Post("/SaveExpressRetailSettings", async parameter =>
            {
                var newSettings = this.Bind<SpecialNeedsPosSettings>();
                var response = await ConfigModule.SaveHandicappedSettings(SessionDispatcher.SharedSession.CurrentConfig, newSettings);
                return Response.AsJson(response);
            });

            Get("/GetSpecificConfig", async parameter =>
            {
                // Quotes and slashes are stripped from the query value, so a name sent JSON-quoted
                // arrives bare.
                var settingName = ((string)Request.Query.settingName.Value).Replace("\"", "").Replace("/", "");
                return Response.AsJson(await SettingsParameterModule.GetSettingsParameterByName(settingName));
            });

            Post("/SaveSpecificConfig", async parameter =>
            {
                var settingsParameter = this.Bind<IxnoNo.SettingsParameter>();
                // Names containing demo or software, in any letter case, are not saved; the
                // currently stored parameter is returned unchanged.
                if (settingsParameter.Name.ToLower().Contains("demo") || settingsParameter.Name.ToLower().Contains("software"))
                    return Response.AsJson(await SettingsParameterModule.GetSettingsParameterByName(settingsParameter.Name));

                await SettingsParameterModule.SaveSettingsParameter(settingsParameter);
                // Reloading keeps the shared config, which the other routes read, in step with the
                // parameter just saved.
                SessionDispatcher.SharedSession.CurrentConfig = await ConfigModule.GetConfig();
                return Response.AsJson(await SettingsParameterModule.GetSettingsParameterByName(settingsParameter.Name));
            });
        }
    }
}
