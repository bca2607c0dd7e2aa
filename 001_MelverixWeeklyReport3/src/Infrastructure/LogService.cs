/*
 * Writes info and error messages through a log4net logger named after this class.
 */
using log4net;
using log4net.Repository;

namespace Melverix.WeeklyReport3.Infrastructure
{
    /// <summary>
    /// 日志服务，写入 Startup 注册的 log4net 仓库
    /// </summary>
    public class LogService
    {
        private readonly ILog _log;

        public LogService(ILoggerRepository repository)
        {
            // The logger is looked up by repository name, so messages go to the appenders that
            // repository was configured with.
            _log = LogManager.GetLogger(repository.Name, typeof(LogService));
        }

        public void Info(string message)
        {
            _log.Info(message);
        }

        public void Error(string message)
        {
            _log.Error(message);
        }
    }
}
