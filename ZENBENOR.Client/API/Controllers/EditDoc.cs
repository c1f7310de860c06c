/*
 * Client for the api/editabledoc/ endpoints: it loads a document, asks the server to save one by
 * ID and looks up a document's file ID. When the reply is missing, it returns an empty document,
 * false or null.
 */
using Microsoft.JSInterop;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using ZENBENOR.Shared.Models;
using Microsoft.AspNetCore.Components;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared.API.EditableDocs;
using ZENBENOR.Shared.Functions;

namespace ZENBENOR.Client.API.Controllers;

public class EditDoc : CBase
{
    public EditDoc(HttpClient client, string authToken, AuthStateProvider auth, NavigationManager nav) : base(client, authToken, "api/editabledoc/", auth, nav)
    {

    }


    public async Task<EditableDoc> GetDocAsync(int id)
    {
        var results = new EditableDoc();
        try
        {
            var bodyData = new APIReqGetDoc { ID = id };
            var response = await PostAsync<APIRespGetDoc>(bodyData, "GetDoc");
            // A null reply throws here and the catch supplies a fresh EditableDoc; a reply whose
            // Doc is null passes null through.
            results = response.Doc;
        }
        catch (Exception ex)
        {
            LogError(ex);
            results = new EditableDoc();
        }
        return results;
    }

    public async Task<bool> SaveEditableDocAsync(int docID)
    {
        var results = false;
        try
        {
            var bodyData = new APIReqSaveEditableDoc() { DocID = docID };
            await PostAsync(bodyData, "SaveEditableDoc");
            // The non-generic PostAsync returns nothing, so success is read from the Outcome it
            // stored.
            results = Outcome == Enums.APIResponse.Ok;
        }
        catch (Exception ex)
        {
            LogError(ex);
            results = false;
        }
        return results;
    }

    public async Task<int?> GetEditableDocFileIDAsync(int docID)
    {
        int? results = null;
        try
        {
            var bodyData = new APIReqGetEditableDocFileID() { DocID = docID };
            var response = await PostAsync<APIRespGetEditableDocFileID>(bodyData, "GetEditableDocFileID");
            // Null when the reply is missing, since the access throws and the catch resets
            // results.
            results = response.FileID;
        }
        catch (Exception ex)
        {
            LogError(ex);
            results = null;
        }
        return results;
    }
}
