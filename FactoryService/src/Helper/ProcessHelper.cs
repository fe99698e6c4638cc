using System.Diagnostics;

namespace FactoryService.Helper
{
    public static class ProcessHelper
    {
        /// <summary>
        /// Shows the file selected in its folder in the Windows shell.
        /// </summary>
        public static void OpenCommandFileExecuted(string path)
        {
            Process process = new Process()
            {
                StartInfo =
                {
                    FileName = "explorer",
                    Arguments = "/select,\"" + path + "\""
                }
            };
            process.Start();
            process.Dispose();
        }
    }
}
