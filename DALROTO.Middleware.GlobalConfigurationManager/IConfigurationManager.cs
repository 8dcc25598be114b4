/*
 * Contract for loading, decoding, saving and format-checking the encrypted global configuration
 * string.
 */
namespace DALROTO.Middleware.GlobalConfigurationManager
{
    public interface IConfigurationManager
    {
        T GetConfiguration<T>();

        T GetConfiguration<T>(string globalConfiguration);

        void SaveConfiguration(string globalConfiguration);

        bool IsValidConfigurationString(string globalConfiguration);
    }
}
