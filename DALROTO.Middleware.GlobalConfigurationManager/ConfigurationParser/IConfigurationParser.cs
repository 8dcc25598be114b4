namespace DALROTO.Middleware.GlobalConfigurationManager.ConfigurationParser
{
    public interface IConfigurationParser
    {
        /// <summary>
        /// 読み込み
        /// </summary>
        string Read(string key);

        /// <summary>
        /// 読み込みを試行する
        /// </summary>
        bool TryRead(string key, out string value);

        /// <summary>
        /// 書き込み
        /// </summary>
        void Write(string key, string value);
    }
}
