/*
 * Refit client for two multipart routes, /students/list and /students/setrole, each returning the
 * raw response body.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Polly.Caching;
using Refit;

namespace bravirix.Rest.Api
{   
    [Headers("Accept: application/json")]
    public interface IStudentApi
    {
        //==========studensController==========
        [Multipart("BraviRixBoundary")]
        [Post("/students/list")]
        [Headers("Authorization: Bearer")]
        Task<string> StudentsList(string id, string individual, int admin, int paid, string limit, string offset, string search);
        /// <summary>
        /// Sends user_id, course_id and role as string form fields.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/students/setrole")]
        [Headers("Authorization: Bearer")]
        Task<string> SetRole(string user_id, string course_id, string role);
    }
}
