/*
 * Refit client with one multipart POST to /documents/view; leaving out language sends the default
 * "ru" in that field.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Refit;

namespace bravirix.Rest.Api
{   
    [Headers("Accept: application/json")]
    public interface IDocumentsApi
    {
        [Multipart("BraviRixBoundary")]
        [Post("/documents/view")]
        [Headers("Authorization: Bearer")]
        Task<string> ViewDocument(string id,string language="ru");
    }
}
