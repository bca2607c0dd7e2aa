/*
 * Result envelope for API calls: the parameterless constructor means success, a message alone
 * means failure, and an explicit code decides either way. NormalResult<T> adds a payload and
 * passes the same constructors through.
 */
namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 结果代码
    /// </summary>
    public enum ResultCode
    {
        Success,
        Fail
    }

    /// <summary>
    /// 通用结果：未指定消息或失败代码时为成功
    /// </summary>
    public class NormalResult
    {
        public NormalResult()
        {
        }

        /// <summary>
        /// 带消息的失败结果
        /// </summary>
        public NormalResult(string message) : this(ResultCode.Fail, message)
        {
        }

        public NormalResult(ResultCode code, string message = null)
        {
            // Overrides the default of true, so ResultCode.Fail with a null message is still a
            // failure.
            Successful = code == ResultCode.Success;
            Message = message;
        }

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool Successful { get; set; } = true;

        /// <summary>
        /// 消息
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// 带数据的通用结果
    /// </summary>
    public class NormalResult<T> : NormalResult
    {
        public NormalResult()
        {
        }

        public NormalResult(string message) : base(message)
        {
        }

        public NormalResult(ResultCode code, string message = null) : base(code, message)
        {
        }

        /// <summary>
        /// 数据
        /// </summary>
        public T Data { get; set; }
    }
}
