/*
 * Shows a booking's history in a modal: LoadHistory fetches the entries for the cascaded BookingID
 * plus the history type options, and RenderHistoryContent draws them as a table with a type
 * filter, per-row note rendering and icons that open attached files or an email. Picking a type
 * runs FilterHistory, which stores a filtered copy and a flag that GetHistories reads to choose
 * which list the table shows. An email icon hands the row's Email to ViewEmail, which fills a
 * second modal whose recipients are grouped by copy type and whose body sits in a sandboxed frame.
 * The file viewer is a child component captured by reference, so LoadHistory and LoadFile need
 * that content to have rendered first.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Client.Controls.ActionBar
{
    [Authorize]
    public class History : ComponentBase
    {
        /// <summary>
        /// Shared client service; this component uses its Base part for init, spinner and error
        /// messages and its API part for the history and option-value requests.
        /// </summary>
        [Inject]
        private ZENBENOR.Client.Functions.ZENBENOR ZENBENOR { get; set; }

        /// <summary>
        /// Supplied by an ancestor's cascading value; LoadHistory sends it to the history request.
        /// </summary>
        [CascadingParameter]
        public int BookingID { get; set; }

        /// <summary>
        /// Two-way bound visibility of the history modal. The setter raises ShowHistoryChanged only
        /// when the value really changes, so a parent that writes the same value back does not
        /// start another round; the callback is started but not awaited because a property setter
        /// cannot await.
        /// </summary>
        [Parameter]
        public bool ShowHistory
        {
            get { return this._showHistory; }
            set
            {
                if (this._showHistory != value)
                {
                    this._showHistory = value;

                    this.ShowHistoryChanged.InvokeAsync(value);
                }
            }
        }
        private bool _showHistory;

        [Parameter]
        public EventCallback<bool> ShowHistoryChanged { get; set; }

        /// <summary>
        /// Set by the reference capture in RenderHistoryContent; LoadHistory and LoadFile call into
        /// it, so they depend on that content having rendered at least once.
        /// </summary>
        private ZENBENORFileViewer _fileViewer;

        /// <summary>
        /// Full list from the last successful load; it starts empty, so the table shows the
        /// no-history text until a load returns entries.
        /// </summary>
        private List<ModelHistory> Histories { get; set; } = new();

        /// <summary>
        /// Snapshot that FilterHistory builds from Histories; it is rebuilt only when FilterHistory
        /// runs, not when LoadHistory reloads.
        /// </summary>
        private List<ModelHistory> HistoryFiltered { get; set; } = new();

        /// <summary>
        /// Email shown in the email modal; it starts as an empty instance so the modal header can
        /// read its subject before any email is chosen.
        /// </summary>
        private Email Email { get; set; } = new();

        private List<OptionValue> HistoryTypes { get; set; } = new();

        private bool ShowEmailModal { get; set; }

        /// <summary>
        /// Bound two-way to the type dropdown; null means no type is selected and the full list is
        /// shown.
        /// </summary>
        private int? SelectedHistoryTypeId { get; set; } = null;

        /// <summary>
        /// Read by GetHistories to choose between the full and the filtered list.
        /// </summary>
        private bool ShowFilteredList { get; set; }

        /// <summary>
        /// Triggers when the component is loaded
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await this.ZENBENOR.Base.Init();
        }

        /// <summary>
        /// Loads booking history
        /// </summary>
        public async Task LoadHistory()
        {
            // The spinner is shown before the try and closed in finally, so it closes whether the
            // requests succeed or throw.
            this.ZENBENOR.Base.DisplayLoadingSpinner();

            // The requests run in order; if the history fetch succeeds and the type fetch throws,
            // Histories keeps the new entries, HistoryTypes keeps its previous list and the error
            // message is shown.
            try
            {
                // reset the file viewer
                this._fileViewer.Reset();

                // fetch
                this.Histories = await this.ZENBENOR.API.ActionBar.GetHistoryAsync(this.BookingID);

                // fetch history types option values
                this.HistoryTypes = await this.ZENBENOR.API.OptionValues.GetOptionValueAsync("HistoryType");
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                
                // show error messages
                this.ZENBENOR.Base.ShowErrorMessage();
            }
            finally
            {
                // close the loading spinner
                this.ZENBENOR.Base.CloseLoadingSpinner();
            }
        }

        /// <summary>
        /// Loads the file
        /// Uses the its services to fetch all the data
        /// </summary>
        private async Task LoadFile(int fileID)
        {
            // Hands the ID to the captured viewer, which loads and shows that file; the file icons
            // in each row call this.
            await this._fileViewer.LoadFile(fileID);
        }

        /// <summary>
        /// Stores the row's email and opens the second modal; the new subject, recipients and body
        /// appear on the re-render that follows the click handler.
        /// </summary>
        private async Task ViewEmail(Email email)
        {
            this.ZENBENOR.Base.DisplayLoadingSpinner();

            try
            {
                this.Email = email;
                this.ShowEmailModal = true;
            }
            catch (Exception ex)
            {
                Ext.Log(ex);

                // show error messages
                this.ZENBENOR.Base.ShowErrorMessage();
            }
            finally
            {
                // close the loading spinner
                this.ZENBENOR.Base.CloseLoadingSpinner();
            }
        }

        /// <summary>
        /// Runs on the dropdown's SelectionChanged and reads SelectedHistoryTypeId, which the
        /// dropdown's ValueChanged stores. Example: entries of types 26, 26 and 1163 with 26
        /// selected give HistoryFiltered two rows and turn the flag on; a null selection turns the
        /// flag off and the full list returns. On an exception the flag is turned off so the full
        /// list is shown.
        /// </summary>
        private void FilterHistory()
        {
            try
            {
                if (this.SelectedHistoryTypeId is null)
                {
                    this.ShowFilteredList = false;
                    return;
                }

                if (this.SelectedHistoryTypeId.HasValue)
                {
                    this.HistoryFiltered = this.Histories.Where(x => x.HistoryTypeID == this.SelectedHistoryTypeId).ToList();
                    this.ShowFilteredList = true;
                }
                else
                {
                    this.ShowFilteredList = false;
                }
            }
            catch (Exception ex)
            {
                Ext.Log(ex);

                this.ShowFilteredList = false;
            }
        }

        /// <summary>
        /// Chooses the list the table iterates; the table is drawn only when Histories has entries,
        /// so a filter that matches nothing shows just the header row.
        /// </summary>
        private List<ModelHistory> GetHistories()
        { 
            if (!this.ShowFilteredList)
            {
                return this.Histories;
            }

            return this.HistoryFiltered;
        }

        /// <summary>
        /// Both modals are always in the tree and their ShowModal attributes decide visibility.
        /// Each ShowModalChanged callback writes back to its property, so closing the history modal
        /// goes through the ShowHistory setter and notifies the parent.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // history modal
            builder.OpenComponent<ZENBENORModal>(0);
            builder.AddAttribute(1, "ShowCloseButton", true);
            builder.AddAttribute(2, "HeaderText", "History");
            builder.AddAttribute(3, "ShowModal", this.ShowHistory);
            builder.AddAttribute(4, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => this.ShowHistory = value));
            builder.AddAttribute(5, "ModalContent", (RenderFragment)this.RenderHistoryContent);
            builder.CloseComponent();

            // email modal
            builder.OpenComponent<ZENBENORModal>(6);
            builder.AddAttribute(7, "ShowCloseButton", true);
            builder.AddAttribute(8, "HeaderText", this.Email.EmailSubject);
            builder.AddAttribute(9, "ShowModal", this.ShowEmailModal);
            builder.AddAttribute(10, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => this.ShowEmailModal = value));
            builder.AddAttribute(11, "ModalContent", (RenderFragment)this.RenderEmailContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Sequence numbers are fixed per source position, so every row in the loop reuses 15 to 41
        /// and rows are diffed by position; 46 and 47 sit in the notes cell, and any new call here
        /// needs a number not already used in this method.
        /// </summary>
        private void RenderHistoryContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "historyWrapper");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "history");

            // history type filter
            builder.OpenComponent<ZENBENORDropdown>(4);
            builder.AddAttribute(5, "AddBlankOption", true);
            builder.AddAttribute(6, "Options", this.HistoryTypes);
            builder.AddAttribute(7, "SelectionChanged", EventCallback.Factory.Create(this, this.FilterHistory));
            builder.AddAttribute(8, "Placeholder", "Type");
            builder.AddAttribute(9, "Value", this.SelectedHistoryTypeId);
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => this.SelectedHistoryTypeId = value));
            builder.CloseComponent();

            if (this.Histories.Any())
            {
                builder.OpenElement(11, "table");
                builder.AddAttribute(12, "class", "table");
                builder.AddMarkupContent(13, "<thead><tr><th>Type</th><th>Stamp</th><th>By</th><th>Notes</th><th>Files</th></tr></thead>");

                builder.OpenElement(14, "tbody");
                foreach (var h in this.GetHistories())
                {
                    builder.OpenElement(15, "tr");

                    // type
                    builder.OpenElement(16, "td");
                    builder.OpenElement(17, "spam");
                    builder.AddAttribute(18, "class", h.LogIcon.FAIconName);
                    builder.AddAttribute(19, "style", "color: " + h.LogIcon.HEXColor);
                    builder.CloseElement();
                    builder.CloseElement();

                    // stamp
                    builder.OpenElement(20, "td");
                    // Rows of type 1163 get a tooltip on the stamp; all other rows show the same
                    // formatted stamp without one.
                    if (h.HistoryTypeID == 1163)
                    {
                        builder.OpenElement(21, "span");
                        builder.AddAttribute(22, "title", "Date & time email sent/receieved on Outlook");
                        builder.AddContent(23, Ext.ToDateTimeString(h.Stamp));
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(24, "span");
                        builder.AddContent(25, Ext.ToDateTimeString(h.Stamp));
                        builder.CloseElement();
                    }
                    builder.CloseElement();

                    // by
                    builder.OpenElement(26, "td");
                    builder.OpenComponent<ZENBENORInitialCircle>(27);
                    builder.AddAttribute(28, "FullText", h.By);
                    builder.CloseComponent();
                    builder.CloseElement();

                    // notes
                    builder.OpenElement(29, "td");
                    // Call notes and added notes are the HTML of their editors; who the call was
                    // with, a text message and an email's note are plain text.
                    if (h.HistoryTypeID == 26 || h.HistoryTypeID == 27)
                    {
                        // The separator is part of the text, so a row with an empty CallCommWith
                        // still shows " - " before its notes.
                        builder.AddContent(30, h.CallCommWith + " - ");
                        builder.AddContent(46, new MarkupString(h.ActualNotes));
                    }
                    else if (h.HistoryTypeID == (int)HistoryType.Notes)
                    {
                        builder.AddContent(31, new MarkupString(h.ActualNotes));
                    }
                    else
                    {
                        // Every other type is added as text, so any tags in its notes appear
                        // literally instead of being rendered.
                        builder.AddContent(47, h.ActualNotes);
                    }
                    builder.CloseElement();

                    // files
                    builder.OpenElement(32, "td");
                    // Type 1163 rows get an envelope icon that opens the row's Email in the email
                    // modal, in addition to any file icons.
                    if (h.HistoryTypeID == 1163)
                    {
                        builder.OpenElement(33, "span");
                        builder.AddAttribute(34, "class", "fal fa-envelope-open fileIcon");
                        builder.AddAttribute(35, "title", "View Emial");
                        builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.ViewEmail(h.Email)));
                        builder.CloseElement();
                    }

                    if (h.Files.Any())
                    {
                        // Each lambda captures that iteration's own f, so each icon loads its own
                        // file ID.
                        foreach (var f in h.Files)
                        {
                            builder.OpenElement(37, "span");
                            builder.AddAttribute(38, "class", "fas fa-file fileIcon");
                            builder.AddAttribute(39, "style", "color: orange");
                            builder.AddAttribute(40, "title", f.FileName);
                            builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.LoadFile(f.ID)));
                            builder.CloseElement();
                        }
                    }
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();
            }
            else
            {
                // Depends only on the full list being empty, whatever the filter is set to.
                builder.AddMarkupContent(42, "This booking currently has not history added");
            }

            builder.CloseElement();

            // file viewer
            builder.OpenElement(43, "div");
            builder.OpenComponent<ZENBENORFileViewer>(44);
            builder.AddComponentReferenceCapture(45, value => this._fileViewer = (ZENBENORFileViewer)value);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void RenderEmailContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid emailWrapper");

            builder.AddMarkupContent(2, "<label>To:</label>");
            // Each call gets its own outer sequence and a copy type id; the id selects which of
            // the email's mailing-list entries appear under that label.
            this.RenderRecipients(builder, 3, 1158);

            builder.AddMarkupContent(4, "<label>CC:</label>");
            this.RenderRecipients(builder, 5, 1159);

            builder.AddMarkupContent(6, "<label>BCC:</label>");
            this.RenderRecipients(builder, 7, 1160);

            builder.AddMarkupContent(8, "<label>Subject</label>");
            builder.OpenElement(9, "b");
            builder.AddContent(10, this.Email.EmailSubject);
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "emailBody");
            // The body is the sender's HTML, shown in a sandboxed frame so none of its script runs.
            builder.OpenElement(13, "iframe");
            // An empty sandbox value applies every sandbox restriction, and srcdoc loads the body
            // as a separate document instead of merging it into this page's markup.
            builder.AddAttribute(14, "sandbox", "");
            builder.AddAttribute(15, "srcdoc", this.Email.EmailBody);
            builder.AddAttribute(16, "style", "width: 100%; height: 60vh; border: none;");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// The region gives the inner elements their own sequence numbering, so reusing 0 to 2
        /// across the three calls does not clash with the caller's numbers. Matching addresses are
        /// joined with "; ", for example two entries give "a; b"; with none a minus icon is shown
        /// instead.
        /// </summary>
        private void RenderRecipients(RenderTreeBuilder builder, int sequence, int copyTypeId)
        {
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "label");
            if (this.Email.EmailMailingLists.Any(x => x.CopyTypeId == copyTypeId))
            {
                builder.AddContent(1, string.Join("; ", this.Email.EmailMailingLists.Where(x => x.CopyTypeId == copyTypeId).Select(x => x.EmailAddress)));
            }
            else
            {
                builder.AddMarkupContent(2, "<span class=\"fal fa-minus\"></span>");
            }
            builder.CloseElement();

            builder.CloseRegion();
        }
    }
}
