/*
 * Refit client for the messenger routes: sending a message, reading one dialog or the list of
 * dialogs, and deleting a message or a dialog. Each is a multipart POST that returns the raw
 * response body. In SendMessage, every attachment part is named attachments[], so each stream in
 * the sequence becomes its own part under that name, and an empty sequence adds none.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Refit;

namespace bravirix.Rest.Api
{
    [Headers("Accept: application/json")]
    public interface IMessengerApi
    {
        //==========messangerController==========

        [Multipart("BraviRixBoundary")]
        [Post("/messenger/newSend")]
        [Headers("Authorization: Bearer")]
        Task<string> SendMessage(string course_id, string user_id, string text, [AliasAs("attachments[]")] IEnumerable<StreamPart> attachments);

        /// <summary>
        /// offset, limit and search are strings, so callers format paging numbers themselves.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/messenger/newDialog")]
        [Headers("Authorization: Bearer")]
        Task<string> Dialog(string course_id, string user_id, string offset, string limit, string search);

        [Multipart("BraviRixBoundary")]
        [Post("/messenger/newDialogs")]
        [Headers("Authorization: Bearer")]
        Task<string> ListOfDialogues(string course_id, string offset, string limit, string search);

        [Multipart("BraviRixBoundary")]
        [Post("/messenger/newDelete")]
        [Headers("Authorization: Bearer")]
        Task<string> DeleteMessage(string id, string for_all);

        [Multipart("BraviRixBoundary")]
        [Post("/messenger/newDeleteDialog")]
        [Headers("Authorization: Bearer")]
        Task<string> DeleteDialog(string id, string user_id);        
    }
}
