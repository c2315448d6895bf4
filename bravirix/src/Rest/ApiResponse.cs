namespace bravirix.Rest
{
    /// <summary>
    /// The server's answer envelope: IsSuccess, the Result on success, the Error text otherwise.
    /// </summary>
    public class ApiResponse<TData>
    {
        public bool IsSuccess { get; set; }

        public TData Result { get; set; }

        public string Error { get; set; }
    }
}
