namespace bravirix.Models.RestResponse
{
    public class User
    {
        public string Language { get; set; }
    }
}
