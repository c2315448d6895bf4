/*
 * Holds only a test's Type string, as the API returns it.
 */
namespace bravirix.Models.RestResponse
{
    public class TypeTest
    {
        public string Type { get; set; }
    }
}
