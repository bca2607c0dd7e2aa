/*
 * Turns an exception into text, either as the messages of its inner-exception chain or as its full
 * ToString output.
 */
using System;

namespace Melverix.WeeklyReport3.Common
{
    /// <summary>
    /// 异常帮助类
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// 异常及其内部异常的消息
        /// </summary>
        public static string GetMessage(Exception exception)
        {
            // Recurses down InnerException and joins the messages with single spaces; a chain of
            // three exceptions gives "outer middle inner".
            return exception.InnerException == null
                ? exception.Message
                : exception.Message + " " + GetMessage(exception.InnerException);
        }

        /// <summary>
        /// 异常消息及堆栈
        /// </summary>
        public static string GetMessageAndStackTrace(Exception exception)
        {
            return exception.ToString();
        }
    }
}
