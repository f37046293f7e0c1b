namespace Miteren
{
    /// <summary>
    /// Miteren 平台 API 指令
    /// </summary>
    public static class Actions
    {
        public static string GetIP = "0008";
        public static string CheckParts = "1111";
        public static string EventReport = "1114";
    }
}
