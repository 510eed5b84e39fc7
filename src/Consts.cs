namespace Plugin
{
    /// <summary>
    /// These values are also sent as tags and enrichment properties on every log and error-tracker
    /// event.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// Идентификатор лиценции плагина в офисе.
        /// </summary>
        public const int PluginLicenseModuleId = 21016318;

        /// <summary>
        /// Путь до Sentry. 
        /// </summary>
        public const string SentryDsn = "https://PUBLIC_KEY@sentry.example/0";

        /// <summary>
        /// Путь до ELK для дебага
        /// </summary>
        public const string ElkUrl = "https://logs.example";

        /// <summary>
        /// Версия. 
        /// </summary>
        public const string ReleaseVersion = "1.6.20";

        /// <summary>
        /// внутренняя версия(тестовая, dev или release). 
        /// </summary>
        public const string ReleaseType = "dev";

        /// <summary>
        /// Имя проекта(токена на Sentry.io).
        /// </summary>
        public const string ProjectName = "iiko-sailplay";

        /// <summary>
        /// Название Сборки(WPF, RMS или обертка над DLL).
        /// </summary>
        public const string SourceName = "plugin";

        /// <summary>
        /// Название для чека и карточки гостя
        /// </summary>
        public const string PluginName = "SailPlayPlugin";
    }
}
