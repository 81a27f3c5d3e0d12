namespace Dalrono.Properties
{
    internal sealed partial class Settings
    {
        /// <summary>
        /// Mono's settings provider saves a value that was never set as empty, so that it comes
        /// back empty on the next start; every value is set once before it is saved.
        /// </summary>
        public override void Save()
        {
            foreach (System.Configuration.SettingsProperty eigenschaft in Properties)
            {
                this[eigenschaft.Name] = this[eigenschaft.Name];
            }
            base.Save();
        }
    }
}
