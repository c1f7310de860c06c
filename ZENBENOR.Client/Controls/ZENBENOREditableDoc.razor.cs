using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.Controls;

/// <summary>
/// Opens a booking's generated document (api/editabledoc/GetDoc) in the document editor, framed in
/// a modal. Saving stores the edited document as a file of the booking (SaveEditableDoc) and
/// raises DocEditingCompletedEvent with that file's id (GetEditableDocFileID).
/// </summary>
[Authorize]
public class ZENBENOREditableDoc : ComponentBase
{
    /// <summary>Where the document editor shows a document by its id; the server answers it.</summary>
    private const string EditorURL = "standins/doceditor/";

    [Inject]
    private ZENBENOR.Client.Functions.ZENBENOR ZENBENOR { get; set; }

    [Parameter]
    public EventCallback<int> DocEditingCompletedEvent { get; set; }

    private EditableDoc Doc { get; set; }
    private bool ShowEditor { get; set; }

    protected override async Task OnInitializedAsync() => await ZENBENOR.Base.Init();

    public async Task LoadDoc(int editableDocID)
    {
        Doc = await ZENBENOR.API.EditableDoc.GetDocAsync(editableDocID);
        if (Doc == null || Doc.Id == 0)
        {
            ZENBENOR.Base.ShowErrorMessage();
            return;
        }
        ShowEditor = true;
        StateHasChanged();
    }

    private async Task Save()
    {
        ZENBENOR.Base.DisplayLoadingSpinner();
        try
        {
            int? fileID = await ZENBENOR.API.EditableDoc.SaveEditableDocAsync(Doc.Id) ? await ZENBENOR.API.EditableDoc.GetEditableDocFileIDAsync(Doc.Id) : null;
            if (fileID == null)
            {
                ZENBENOR.Base.ShowErrorMessage();
                return;
            }
            ShowEditor = false;
            await DocEditingCompletedEvent.InvokeAsync(fileID.Value);
        }
        finally
        {
            ZENBENOR.Base.CloseLoadingSpinner();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ZENBENORModal>(0);
        builder.AddAttribute(1, "HeaderText", Doc?.DocType?.DisplayValue);
        builder.AddAttribute(2, "ShowCloseButton", true);
        builder.AddAttribute(3, "ShowModal", ShowEditor);
        builder.AddAttribute(4, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowEditor = value));
        builder.AddAttribute(5, "ModalContent", (RenderFragment)(content =>
        {
            // The modal keeps its content while hidden; the editor's page is framed only while it shows.
            if (!ShowEditor) return;
            content.OpenElement(6, "iframe");
            content.AddAttribute(7, "src", EditorURL + Doc?.Id);
            content.AddAttribute(8, "title", "Document editor");
            content.AddAttribute(9, "style", "width: 100%; height: 70vh; border: 1px solid #ddd;");
            content.CloseElement();
        }));
        builder.AddAttribute(10, "FooterContent", (RenderFragment)(footer =>
        {
            footer.OpenElement(11, "button");
            footer.AddAttribute(12, "class", "btn btn-success");
            footer.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            footer.AddContent(14, "Save");
            footer.CloseElement();
        }));
        builder.CloseComponent();
    }
}
