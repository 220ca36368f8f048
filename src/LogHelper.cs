using System;

namespace BookingPlatformService
{
    /// <summary>
    /// 日志，写到控制台
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// 信息日志
        /// </summary>
        /// <param name="message"></param>
        public static void Info(string message)
        {
            Console.WriteLine(string.Format("INFO {0}", message));
        }

        /// <summary>
        /// 错误日志
        /// </summary>
        /// <param name="message"></param>
        public static void Error(string message)
        {
            Console.WriteLine(string.Format("ERROR {0}", message));
        }
    }
}
