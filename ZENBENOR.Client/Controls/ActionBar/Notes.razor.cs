/*
 * Lets a user write a rich-text note for the cascaded BookingID, attach uploaded files and save
 * both in one request. The editor is a Quill instance driven through JS interop: it is initialised
 * whenever ShowNotes changes, read by SaveNotes and cleared by Reset, and it attaches to the
 * element with id NotesEditor drawn in RenderNotesContent. Files reported by the uploader collect
 * in Uploads, whose IDs go with the note. The footer's Cancel and Save buttons lead to CloseNotes
 * and SaveNotes, and both close the modal through the ShowNotes setter.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZENBENOR.Client.Functions;

namespace ZENBENOR.Client.Controls.ActionBar
{
    [Authorize]
    public class Notes : ComponentBase
    {
        [Inject]
        private ZENBENOR.Client.Functions.ZENBENOR ZENBENOR { get; set; }

        [CascadingParameter]
        public int BookingID { get; set; }

        [Parameter]
        public bool ShowNotes
        {
            get { return this._showNotes; }
            set
            {
                // Runs only when the value changes, on opening and on closing alike; the JS call
                // and the callback are started but not awaited because a setter cannot await, and
                // the parent hears of the change through ShowNotesChanged.
                if (this._showNotes != value)
                {
                    this._showNotes = value;

                    // init the quill
                    this.ZENBENOR.JS.InvokeVoidAsync("initNotesQuill", "NotesEditor");

                    this.ShowNotesChanged.InvokeAsync(value);
                }
            }
        }
        private bool _showNotes;

        [Parameter]
        public EventCallback<bool> ShowNotesChanged { get; set; }

        /// <summary>
        /// Files the uploader has reported since the last reset; only their UploadID values are
        /// sent on save.
        /// </summary>
        private List<ZENBENORUploader.ModelZENBENORUpload> Uploads { get; set; } = new();

        /// <summary>
        /// Filled from the editor at save time; Reset empties it together with the editor and the
        /// uploads.
        /// </summary>
        private string Note { get; set; }

        /// <summary>
        /// Triggers when the component is loaded
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await this.ZENBENOR.Base.Init();
        }

        /// <summary>
        /// Resets the component attributes
        /// </summary>
        private async Task Reset()
        {
            this.Note = "";
            await this.ZENBENOR.JS.InvokeVoidAsync("clearNotesQuill");
            this.Uploads = new();
        }

        private async Task CloseNotes()
        {
            // Only an explicit no keeps the modal open: false returns early, while true or a null
            // result resets and closes.
            var result = await this.ZENBENOR.Base.ShowYesNoModal("Are you sure you want to cancel?");

            if (result.HasValue && !result.Value) return;

            await this.Reset();

            this.ShowNotes = false;
        }

        private void FileAdded(ZENBENORUploader.ModelZENBENORUpload model)
        {
            // Appends each finished upload; the re-render after the callback updates the
            // attached-files text.
            this.Uploads.Add(model);
        }

        private async Task SaveNotes()
        {
            // The modal is closed before the save starts, and the content is then read from the
            // editor through JS.
            this.ShowNotes = false;
            this.ZENBENOR.Base.DisplayLoadingSpinner();

            // Starts false so every exception path ends in the error message. Reset runs only on
            // success, so after a failure the note and the uploads are kept.
            var success = false;
            try
            {
                // get the content from JS
                this.Note = await this.ZENBENOR.JS.InvokeAsync<string>("getNotesQuillContent");

                // save
                success = await this.ZENBENOR.API.ActionBar.AddNotesAsync(this.BookingID, this.Note, this.Uploads.Select(x => x.UploadID).ToList());
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                success = false;
            }
            finally
            {
                // close the loading spinner
                this.ZENBENOR.Base.CloseLoadingSpinner();

                // show success/failure
                if (success)
                {
                    await this.Reset();

                    await this.ZENBENOR.Base.DisplaySaved();
                }
                else
                {
                    this.ZENBENOR.Base.ShowErrorMessage();
                }
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ZENBENORModal>(0);
            // The modal's own close button is off; the footer buttons close it through CloseNotes
            // or SaveNotes.
            builder.AddAttribute(1, "ShowCloseButton", false);
            builder.AddAttribute(2, "HeaderText", "Notes");
            builder.AddAttribute(3, "ShowModal", this.ShowNotes);
            builder.AddAttribute(4, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => this.ShowNotes = value));
            builder.AddAttribute(5, "ModalContent", (RenderFragment)this.RenderNotesContent);
            builder.AddAttribute(6, "FooterContent", (RenderFragment)this.RenderFooterContent);
            builder.CloseComponent();
        }

        private void RenderNotesContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid notesWrapper");

            // quill editor host
            builder.AddMarkupContent(2, "<div class=\"NotesQuillEditor\" id=\"NotesEditor\"></div>");

            // uploader
            builder.OpenComponent<ZENBENORUploader>(3);
            builder.AddAttribute(4, "UploadComplete", EventCallback.Factory.Create<ZENBENORUploader.ModelZENBENORUpload>(this, this.FileAdded));
            // The uploader receives the booking and can write a new ID back into this component's
            // BookingID.
            builder.AddAttribute(5, "BookingID", this.BookingID);
            builder.AddAttribute(6, "BookingIDChanged", EventCallback.Factory.Create<int>(this, value => this.BookingID = value));
            builder.CloseComponent();

            if (this.Uploads.Any())
            {
                builder.OpenElement(7, "span");
                // The tooltip lists the file names separated by commas; one file gets fixed text,
                // while more show the count, for example three uploads give "3 files attached".
                builder.AddAttribute(8, "title", string.Join(",", this.Uploads.Select(x => x.FileName)));
                if (this.Uploads.Count == 1)
                {
                    builder.AddMarkupContent(9, "1 file attached");
                }
                else
                {
                    builder.AddContent(10, $"{this.Uploads.Count} files attached");
                }
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        private void RenderFooterContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "footerButtons");

            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "class", "btn btn-outline-secondary");
            builder.AddAttribute(4, "type", "button");
            builder.AddAttribute(5, "aria-label", "Select to cancel notes");
            builder.AddAttribute(6, "role", "button");
            // Cancel goes through the confirmation in CloseNotes rather than closing directly.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.CloseNotes));
            builder.AddContent(8, "Cancel");
            builder.CloseElement();

            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "class", "btn btn-success");
            builder.AddAttribute(11, "type", "button");
            builder.AddAttribute(12, "aria-label", "Select to save notes");
            builder.AddAttribute(13, "role", "button");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.SaveNotes));
            builder.AddContent(15, "Save");
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
